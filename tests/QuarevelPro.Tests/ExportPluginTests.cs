using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PhaseOne.Plugin;
using Quarevel;
using Quarevel.ExportPlugin;
using Quarevel.Forms;
using Quarevel.Forms.HdrGeneration;
using Quarevel.Forms.ToneMapping;
using Quarevel.Forms.Utils.PostProcess;
using Quarevel.Misc;
using Xunit;
using ExportPlugin = Quarevel.ExportPlugin.ObtaZo;

namespace QuarevelPro.Tests
{
    [Collection("MainWindow")]
    public class ExportPluginTests
    {
        [Fact]
        public async Task EditingTaskToneMapsTheBracketedExportsAndHandsBackTheSavedFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "export-plugin-test");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(Path.Combine(dir, "exports"));
            using (new SettingsKeeper(@"Software\Quarevel", @"Software\ObtaZo"))
            {
                // The host's part, as stubs/PluginHost does it: temporary exports of the photos
                // (-2/0/+2 EV, blue on the left, red on the right), the plug-in's settings as it
                // offers them, then the editing task.
                string[] files = new[] { "IMG_1.jpg", "IMG_2.jpg", "IMG_3.jpg" }.Select(name =>
                {
                    string export = Path.Combine(dir, "exports", name);
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Brackets", name), export);
                    return export;
                }).ToArray();
                var plugin = new ExportPlugin();
                PluginRegistry.QuarevelProPath = AppDomain.CurrentDomain.BaseDirectory;
                PluginAction action = plugin.GetEditingActions(new Dictionary<string, int> { { "variants", files.Length } }).First();
                var settings = new Dictionary<string, object>();
                foreach (ElementsGroup group in plugin.GetSettings(action, settings))
                    foreach (Element element in group.Elements)
                        settings[element.Key] = element is ListItem ? (object)((ListItem)element).Value : ((TextItem)element).Value;
                plugin.ValidateSettings(action, settings);
                FileHandlingPluginTask task = plugin.GetTasks(action, files).Single();
                task.Environment[PluginTaskEnvironmentKey.OutputDirectory] = dir;
                foreach (KeyValuePair<string, object> setting in settings)
                    task.Settings[setting.Key] = setting.Value;

                // The program as the plug-in starts it, here in this process, so that the test can
                // do the user's part: OK on the HDR options and on the tone-mapping preview, then
                // close the finishing touch. Its pipe hands commands to this thread, the windows'
                // one, as under Application.Run (Mono's own context posts to the first thread
                // that made one).
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new WindowThread());
                MainForm main = Program.CreateMainForm(new[] { "-fromClient" });
                WindowsFormsSynchronizationContext.AutoInstall = true;
                main.Show();
                Task<PluginActionImageResult> editing = Task.Run(() => plugin.StartEditingTask(task, p => { }));
                using (var user = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    user.Tick += (s, e) =>
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                        {
                            if (form is GenerateHdrForm)
                                ((IButtonControl)form.AcceptButton).PerformClick();
                            else if (form is PreviewForm)
                                UserActions.All(form).OfType<IButtonControl>().Where(b => ((Control)b).Text == LocalText.TextTxtOK && ((Control)b).Enabled).ToList().ForEach(b => b.PerformClick());
                            else if (form is PostProcessAdjustments)
                                form.Close();
                        }
                    };
                    user.Start();
                    UserActions.Until(() => editing.IsCompleted, 60);
                }
                string output = (await editing).ImagePaths.Single();
                Assert.Equal(Path.Combine(dir, "IMG_1_2_3.jpg"), output);
                using (var result = new Bitmap(output))
                {
                    Assert.Equal(new Size(32, 24), result.Size);
                    Color left = result.GetPixel(2, 12), right = result.GetPixel(29, 12);
                    Assert.True(left.B > left.R + 100 && right.R > right.B + 100, left + " " + right);
                }
                if (!main.IsDisposed)
                    main.Close();
            }
        }

        /// <summary>Runs work posted from other threads on the thread that made it, as Application.Run's context does.</summary>
        private sealed class WindowThread : SynchronizationContext
        {
            private readonly Control control = new Control();

            public WindowThread()
            {
                control.CreateControl();
            }

            public override void Post(SendOrPostCallback work, object state)
            {
                control.BeginInvoke(work, state);
            }
        }
    }
}
