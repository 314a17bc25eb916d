/*
 * Drives the automation pipe from both ends in one process. An AutomationClientHandler listens
 * under a pipe name, and a QuarevelClient connects to that same name, sends settings and commands,
 * and waits for the events the handler raises. The first test checks the received properties, the
 * tone-map arguments, a cancel reply and the quit sent on dispose. The second checks that
 * AutoSaveFile writes the image at the bit depth the client set.
 */
using System;
using System.IO;
using System.Threading;
using AldeFen;
using Quarevel.ExportPlugin;
using Quarevel.Forms;
using Quarevel.Forms.Utils;
using Quarevel.Misc;
using Xunit;

namespace QuarevelPro.Tests
{
    public class AutomationPipeTests
    {
        [Fact]
        public void PluginClientDrivesTheProgramsPipe()
        {
            // The client below must pass this same pipe name; the two tests use different names.
            using (var handler = new AutomationClientHandler("QuarevelAutomationTest"))
            {
                string[] toneMapped = null;
                var quit = new ManualResetEventSlim();
                // The handler answers the tone-map command by raising both Save events itself, so
                // the client's later wait for ToneMapping Save finds its event.
                handler.ToneMapRequested += (s, e) =>
                {
                    toneMapped = e.Args;
                    handler.EventOccurred(this, new AutomationEventArgs("HdrGeneration", "Save"));
                    handler.EventOccurred(this, new AutomationEventArgs("ToneMapping", "Save"));
                };
                handler.QuitRequested += (s, e) => quit.Set();
                handler.Start();

                var client = new QuarevelClient("QuarevelAutomationTest", "/nonexistent", "-fromClient");
                client.DoSetCmd("OutputFileName", "/tmp/out put.jpg", true);
                client.DoSetCmd("OutputFileBits", 16, true);
                client.DoSetCmd("IsForC1", true, true);
                // The paths contain spaces, here and in the output name, and the asserts below
                // compare them whole, so the values must cross the pipe unsplit.
                client.DoToneMapCmd(new[] { "/tmp/a 1.jpg", "/tmp/b.jpg" }, true);
                client.DoWaitEventCmd("ToneMapping", "Save", true);

                Assert.Equal("/tmp/out put.jpg", handler.Property("OutputFileName"));
                Assert.Equal(16, handler.IntProperty("OutputFileBits"));
                Assert.True(handler.IsForC1);
                Assert.True(handler.Connected);
                Assert.Equal(new[] { "/tmp/a 1.jpg", "/tmp/b.jpg" }, toneMapped);
                Assert.Equal(toneMapped, handler.SourceFiles);

                // A CANCEL on HdrGeneration makes the next wait for ToneMapping Save throw, with
                // CANCEL as the exception's message.
                handler.EventOccurred(this, new AutomationEventArgs("HdrGeneration", "CANCEL"));
                var cancel = Assert.Throws<CommandException>(() => client.DoWaitEventCmd("ToneMapping", "Save", true));
                Assert.Equal("CANCEL", cancel.Message);

                // With this set, Dispose sends the quit command; QuitRequested sets the event
                // awaited here for up to five seconds.
                client.SetDestructorSendsQuit(true);
                client.Dispose();
                Assert.True(quit.Wait(5000));
            }
        }

        [Fact]
        public void AutoSaveWritesTheFileAtTheBitDepthTheClientAsked()
        {
            string file = Path.Combine(Path.GetTempPath(), "quarevel-test-" + Guid.NewGuid().ToString("N") + ".tif");
            var photo = new PhotoImage(8, 4, 3, 16);
            // The buffer is allocated here at twice RowStride times Height bytes, so the form has
            // pixel data to save.
            photo.ImageBuffer = MemoryManager.AllocMem(photo.RowStride * photo.Height * 2);
            using (var handler = new AutomationClientHandler("QuarevelAutomationSaveTest"))
            using (var form = new DisplayableImageForm(photo, null, null, true, handler))
            {
                handler.Start();
                var client = new QuarevelClient("QuarevelAutomationSaveTest", "/nonexistent", "-fromClient");
                client.DoSetCmd("OutputFileName", file, true);
                client.DoSetCmd("OutputFileBits", 8, true);
                bool afterSave = false;
                try
                {
                    // AutoSaveFile starts before the client waits, and afterSave is expected to be
                    // set by the time the ToneMapping Save wait returns.
                    handler.AutoSaveFile(form, "ToneMapping", () => afterSave = true);
                    client.DoWaitEventCmd("ToneMapping", "Save", true);
                    Assert.True(afterSave);
                    using (var saved = new PhotoImage(file))
                        Assert.Equal(8, saved.BitsPerSample);
                }
                finally
                {
                    // The client is disposed before the file is deleted; the handler and the form
                    // are disposed afterwards by the using blocks.
                    client.Dispose();
                    File.Delete(file);
                }
            }
        }
    }
}
