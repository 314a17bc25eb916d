/*
 * Keeps the export plug-in's settings as named values under one current-user registry key,
 * returning a default when the key or value is absent. Initialize replaces the key path with one
 * built from the plug-in assembly's name, so it must run before any property is used; until then
 * the fixed default path is read and written. Every property goes through Read, which only opens
 * the key and never creates it, or Write, which creates the key if needed.
 */
using System;
using System.Reflection;
using Microsoft.Win32;

namespace Quarevel.ExportPlugin
{
    /// <summary>
    /// The plug-in's settings, kept in the registry under HKEY_CURRENT_USER\Software\{plug-in assembly name}.
    /// </summary>
    public static class PluginRegistry
    {
        private static string keyPath = @"Software\ObtaZo";

        public static void Initialize(Assembly pluginAssembly)
        {
            keyPath = @"Software\" + pluginAssembly.GetName().Name;
        }

        /// <summary>0: combined from the photos' names, 1: name of the first photo.</summary>
        public static int FileNamingScheme
        {
            // Convert.ToInt32 turns whatever object the registry returns, or the boxed default 0,
            // into the number.
            get { return Convert.ToInt32(Read("FileNamingScheme", 0)); }
            set { Write("FileNamingScheme", value); }
        }

        /// <summary>0: JPEG, 1: 8-bit TIFF, 2: 16-bit TIFF.</summary>
        public static int OutputFileFormat
        {
            get { return Convert.ToInt32(Read("OutputFileFormat", 0)); }
            set { Write("OutputFileFormat", value); }
        }

        public static string CustomSuffix
        {
            get { return Convert.ToString(Read("CustomSuffix", string.Empty)); }
            // Null is stored as an empty string because RegistryKey.SetValue does not accept a
            // null value.
            set { Write("CustomSuffix", value ?? string.Empty); }
        }

        /// <summary>The folder holding QuarevelPro.exe; empty until it has been found.</summary>
        public static string QuarevelProPath
        {
            get { return Convert.ToString(Read("QuarevelProPath", string.Empty)); }
            set { Write("QuarevelProPath", value ?? string.Empty); }
        }

        public static bool ReimportToC1
        {
            // The flag is stored as the integer 0 or 1, and any nonzero stored value reads back as
            // true.
            get { return Convert.ToInt32(Read("ReimportToC1", 0)) != 0; }
            set { Write("ReimportToC1", value ? 1 : 0); }
        }

        private static object Read(string name, object defaultValue)
        {
            // OpenSubKey returns null when the key does not exist yet, so reading before any write
            // yields the defaults without creating the key.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                return key == null ? defaultValue : key.GetValue(name, defaultValue);
            }
        }

        private static void Write(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
