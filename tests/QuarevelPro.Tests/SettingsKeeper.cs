/*
 * Snapshots registry values under current-user keys and restores them on Dispose, so tests can
 * change program settings freely. The constructor walks each root and all of its subkeys and
 * records their values by path. Dispose walks them again, deletes values that were not recorded,
 * and writes back the recorded ones. Subkeys created after the snapshot lose all their values but
 * are themselves left in place. Keys that are missing at either time are skipped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace QuarevelPro.Tests
{
    /// <summary>
    /// Keeps the values stored under a settings key and its subkeys, and puts them back when
    /// disposed: values the test added go, values it changed get what they held.
    /// </summary>
    public sealed class SettingsKeeper : IDisposable
    {
        /// <summary>
        /// Key path → value name → value, as read at construction.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, object>> found = new Dictionary<string, Dictionary<string, object>>();
        private readonly string[] roots;

        public SettingsKeeper(params string[] roots)
        {
            this.roots = roots;
            foreach (string root in roots)
                Visit(root, (path, key) =>
                {
                    var values = new Dictionary<string, object>();
                    foreach (string name in key.GetValueNames())
                        values[name] = key.GetValue(name);
                    found[path] = values;
                });
        }

        public void Dispose()
        {
            foreach (string root in roots)
                Visit(root, (path, key) =>
                {
                    Dictionary<string, object> values;
                    // Values stay null for a key that did not exist when the snapshot was taken.
                    found.TryGetValue(path, out values);
                    foreach (string name in key.GetValueNames())
                        if (values == null || !values.ContainsKey(name))
                            key.DeleteValue(name);
                    if (values != null)
                        foreach (KeyValuePair<string, object> value in values)
                            key.SetValue(value.Key, value.Value);
                });
        }

        private static void Visit(string path, Action<string, RegistryKey> action)
        {
            // Opened writable because Dispose deletes and sets values during the same walk.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true))
            {
                if (key == null)
                    return;
                action(path, key);
                foreach (string name in key.GetSubKeyNames())
                    Visit(path + "\\" + name, action);
            }
        }
    }
}
