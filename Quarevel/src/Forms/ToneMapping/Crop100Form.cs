/*
 * Shows the loupe: a region of the source photo at 100%, rendered either by its own preview
 * ToneMapper or by the controller's blender. CropTo and CropToFusion copy the settings at once and
 * queue a closure; Render keeps only the newest closure and starts a single background thread,
 * RenderPending, which takes requests until none is left. Results go to the display on the UI
 * thread, and each one replaces and disposes the previous one. Closing the window only hides it;
 * Dispose drops any waiting request and frees the photo and the mapper.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Utils;
using ZaltaNix;

namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// The loupe: a part of the source image at 100%, tone mapped by its own ToneMapper with the
    /// current settings (or fused by the controller's crop blender). Renders run one at a time
    /// on a worker thread; a request made meanwhile replaces any waiting one. Closing only hides
    /// the window.
    /// </summary>
    public class Crop100Form : QuarevelForm
    {
        private readonly PhotoImage source;
        private readonly ToneMapper toneMapper;
        private readonly DisplayableImageControl display;
        private readonly object renderLock = new object();
        /// <summary>
        /// Only the newest request is kept. rendering is true while the worker thread runs, and
        /// both fields are read and written only under renderLock.
        /// </summary>
        private Func<PhotoProcessor> pendingRender;
        private bool rendering;

        public Crop100Form(PhotoImage source)
        {
            this.source = source;
            toneMapper = new ToneMapper(source.DocumentType);
            toneMapper.Name = "Loupe ToneMapper";
            toneMapper.DisposeInput = true;
            toneMapper.DisposeOutput = true;
            toneMapper.IsPreview = true;
            toneMapper.IsLoupe = true;
            toneMapper.LoadImagesRequired = false;

            Text = "100%";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(400, 400);
            display = new DisplayableImageControl();
            display.Dock = DockStyle.Fill;
            display.BackColor = QuarevelConstants.ColorBackDarker;
            Controls.Add(display);
        }

        /// <summary>The mapper that renders the loupe; the controller sets its sources and selections.</summary>
        public ToneMapper ToneMapper
        {
            get { return toneMapper; }
        }

        /// <summary>Tone maps the part pixRect of the source image (in its pixels) with settings.</summary>
        public void CropTo(Rectangle pixRect, XmpSettings settings)
        {
            // The settings are copied on the caller's thread at request time, so later edits
            // cannot change a render that is already queued.
            XmpSettings copy = settings.GetCopy();
            Render(() =>
            {
                // The crop is cut on the worker thread, when the queued request runs.
                toneMapper.InputPhoto = Crop(pixRect);
                toneMapper.CurrentSettings.ApplySettings(copy);
                toneMapper.HasSameParams = false;
                return toneMapper;
            });
        }

        /// <summary>Fuses the crop cropRect with blender, whose input buffers the controller has set.</summary>
        public void CropToFusion(Rectangle cropRect, XmpSettings settings, Blender blender)
        {
            XmpSettings copy = settings.GetCopy();
            Render(() =>
            {
                ((XmpSettings)blender.CurrentSettings).ApplySettings(copy);
                blender.IsPreview = true;
                blender.IsLoupe = true;
                return blender;
            });
        }

        private PhotoImage Crop(Rectangle rect)
        {
            // The rectangle is clipped to the image. For a 4000x3000 source, (3900, 2900, 200,
            // 200) becomes (3900, 2900, 100, 100), and a rectangle lying fully outside becomes
            // empty.
            rect.Intersect(new Rectangle(Point.Empty, source.Size));
            PhotoImage crop = new PhotoImage(rect.Width, rect.Height, source.SamplesPerPixel, source.BitsPerSample);
            if (source.BitsPerSample == 32)
            {
                // A 32-bit pixel is one 4-byte value in rows without padding.
                PBuffer buffer = MemoryManager.AllocOptimal((long)rect.Width * rect.Height * 4);
                InteropPM.extract_crop(1, source.Width, source.Height, 1, source.Width, 32, rect.Width, rect.Height, rect.X, rect.Y, source.ImageBuffer, buffer);
                crop.ImageBuffer = buffer;
            }
            else
            {
                crop.ImageBuffer = InteropWrapper.GetCroppedImage(source, rect);
            }
            // The ICC profile and the file name are carried over to the crop.
            crop.ProfileLen = source.ProfileLen;
            crop.IccProfile = source.IccProfile;
            crop.FileName = source.FileName;
            return crop;
        }

        private void Render(Func<PhotoProcessor> prepare)
        {
            lock (renderLock)
            {
                // A new request overwrites any waiting one. If a worker is already running it
                // picks the request up on its next loop; otherwise exactly one new thread starts.
                pendingRender = prepare;
                if (rendering)
                    return;
                rendering = true;
            }
            new Thread(RenderPending) { IsBackground = true, Name = "Loupe render" }.Start();
        }

        private void RenderPending()
        {
            while (true)
            {
                Func<PhotoProcessor> prepare;
                lock (renderLock)
                {
                    prepare = pendingRender;
                    pendingRender = null;
                    // The worker exits under the lock, so a Render racing with the exit sees
                    // rendering false and starts a new thread; no request is lost.
                    if (prepare == null || IsDisposed)
                    {
                        rendering = false;
                        return;
                    }
                }
                try
                {
                    PhotoProcessor processor = prepare();
                    // Only a successful run that produced output is shown, and the display gets
                    // its own new reference to the photo.
                    if (processor.ExecuteProcess() && processor.OutputPhoto != null)
                        ShowResult(processor.OutputPhoto.GetNewRef());
                }
                catch (Exception ex)
                {
                    // A failure is only traced, and the loop goes on to the next request.
                    MiscUtils.TraceMsg("Loupe render failed: {0}", ex);
                }
            }
        }

        private void ShowResult(PhotoImage result)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                // A result that arrives after the window is gone, or before its handle exists, is
                // disposed instead of shown.
                result.Dispose();
                return;
            }
            BeginInvoke((MethodInvoker)delegate
            {
                PhotoImage old = display.Photo;
                display.Photo = result;
                // The previous photo is disposed only after the display has been switched to the
                // new one.
                if (old != null)
                    old.Dispose();
            });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The close is cancelled and the window hidden, so the form and its mapper are reused
            // the next time it is shown.
            e.Cancel = true;
            Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (renderLock)
                    pendingRender = null;
                if (display.Photo != null)
                    display.Photo.Dispose();
                toneMapper.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
