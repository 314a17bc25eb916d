// Stands in for the catalogue host: does its part for the export plug-in's editing action on the
// files given on the command line, and prints the paths the plug-in hands back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhaseOne.Plugin;
using Quarevel.ExportPlugin;
using ExportPlugin = Quarevel.ExportPlugin.ObtaZo;

namespace PluginHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string[] originals = args.Select(Path.GetFullPath).ToArray();
            if (originals.Length == 0)
            {
                Console.WriteLine("usage: PluginHost.exe photo1.jpg [photo2.jpg ...]");
                return 2;
            }

            // The host hands the plug-in temporary exports of the photos (a cancel deletes them) and
            // runs it in its own folder, where the plug-in finds its icon.
            string exportFolder = Path.Combine(Path.GetTempPath(), "PluginHost-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(exportFolder);
            string[] files = originals.Select(f => Path.Combine(exportFolder, Path.GetFileName(f))).ToArray();
            for (int i = 0; i < files.Length; i++)
            {
                File.Copy(originals[i], files[i]);
            }
            string hostFolder = AppDomain.CurrentDomain.BaseDirectory;
            Environment.CurrentDirectory = hostFolder;

            ExportPlugin plugin = new ExportPlugin();

            // Host setting: where QuarevelPro.exe is; the plug-in still checks the file it finds there.
            PluginRegistry.QuarevelProPath = Environment.GetEnvironmentVariable("QUAREVELPRO_DIR")
                ?? Path.GetFullPath(Path.Combine(hostFolder, "../../../../../Quarevel/bin/Debug/net48"));

            PluginAction action = plugin.GetEditingActions(new Dictionary<string, int> { { "variants", files.Length } }).First();
            Console.WriteLine("action: " + action.Name + " (" + action.Id + ")");

            Dictionary<string, object> settings = new Dictionary<string, object>();
            foreach (ElementsGroup group in plugin.GetSettings(action, settings))
            {
                Console.WriteLine("settings: " + group.Title);
                foreach (Element element in group.Elements)
                {
                    object value = element is ListItem ? (object)((ListItem)element).Value : ((TextItem)element).Value;
                    settings[element.Key] = value;
                    Console.WriteLine("  " + element.Title + " [" + element.Key + "] = " + value);
                }
            }
            plugin.ValidateSettings(action, settings);
            Console.WriteLine("settings validated");

            try
            {
                foreach (FileHandlingPluginTask task in plugin.GetTasks(action, files))
                {
                    task.Environment[PluginTaskEnvironmentKey.OutputDirectory] = Path.GetDirectoryName(originals[0]);
                    foreach (KeyValuePair<string, object> setting in settings)
                    {
                        task.Settings[setting.Key] = setting.Value;
                    }
                    Console.WriteLine("task " + task.Id + ": " + string.Join(", ", task.Files));
                    PluginActionImageResult result = plugin.StartEditingTask(task, p => Console.WriteLine("progress " + p));
                    foreach (string path in result.ImagePaths)
                    {
                        Console.WriteLine("result: " + (path.Length == 0 ? "(none)" : path));
                    }
                    if (result.ImagePaths.All(path => path.Length == 0))
                    {
                        Console.WriteLine("CANCEL: " + task.Files.Count(File.Exists) + " of the temporary exports left");
                    }
                }
            }
            catch (PluginException e)
            {
                Console.WriteLine("plug-in error: " + e.Message);
                return 1;
            }
            finally
            {
                Directory.Delete(exportFolder, true);
            }
            return 0;
        }
    }
}
