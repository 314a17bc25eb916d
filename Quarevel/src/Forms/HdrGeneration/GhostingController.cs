using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.HdrGeneration
{
	/// <summary>
	/// The user's part of de-ghosting while the merge waits with its photos loaded: shows the
	/// photos in the de-ghosting screen and hands the choice to the generator, the regions of
	/// selective de-ghosting as a ghost mask file, or the photo automatic de-ghosting keeps.
	/// GhostingSelectionDone is raised once the screen is closed.
	/// </summary>
	public class GhostingController : IDisposable
	{
		private const int PreviewMaxWidth = 800;
		private const int PreviewMaxHeight = 560;

		private HdrGenerator generator;
		private Bitmap[] previews;
		private GhostingSelectionForm selectionForm;

		public event EventHandler GhostingSelectionDone;

		public GhostingController(HdrGenerator generator)
		{
			this.generator = generator;
		}

		/// <summary>True when the user cancelled the merge from the de-ghosting screen.</summary>
		public bool Cancelled { get; private set; }

		/// <summary>
		/// Called on a worker thread while the generator waits: the previews are made from the
		/// generator's loaded photos here, and the screen is shown on owner's thread.
		/// </summary>
		public void StartGhostingSelection(Form owner)
		{
			try
			{
				previews = GetPreviews();
			}
			catch (Exception e)
			{
				MiscUtils.TraceMsg("GhostingController: no previews of the photos: {0}", e);
			}
			owner.BeginInvoke(new MethodInvoker(ShowGhostingSelection));
		}

		private Bitmap[] GetPreviews()
		{
			Size size = new Size(PreviewMaxWidth, PreviewMaxHeight);
			if ((float)generator.w / generator.h > (float)PreviewMaxWidth / PreviewMaxHeight)
				size.Height = Math.Max(1, PreviewMaxWidth * generator.h / generator.w);
			else
				size.Width = Math.Max(1, PreviewMaxHeight * generator.w / generator.h);

			int spp = generator.spp;
			long imageLength = (long)size.Width * size.Height * spp;
			Bitmap[] bitmaps = new Bitmap[generator.NbImages];
			using (PBuffer images = generator.GetPreviewBigBuffer(size, false))
			{
				for (int k = 0; k < bitmaps.Length; k++)
				{
					PhotoImage photo = new PhotoImage(size.Width, size.Height, spp, 8);
					photo.ImageBuffer = MemoryManager.AllocMem(imageLength, false);
					MemoryManager.CopyPBuffer(images, k * imageLength, photo.ImageBuffer, 0, imageLength);
					// The photos are loaded R, G, B; a bitmap holds B, G, R.
					InteropPM.BgrToRgb(size.Width, size.Height, size.Width * spp, spp, 8, photo.ImageBuffer);
					// Mono shows a 24-bit bitmap blank on the screen; its copy is 32-bit.
					using (Bitmap bitmap = photo.GetAsBitmap(true))
						bitmaps[k] = new Bitmap(bitmap);
					photo.Dispose();
				}
			}
			return bitmaps;
		}

		/// <summary>The photos from the darkest up, each named with its EV.</summary>
		private void GetPhotoList(out int[] order, out string[] labels)
		{
			PhotoImage[] photos = generator.InputPhotos;
			order = new int[photos.Length];
			labels = new string[photos.Length];
			List<Dictionary<string, object>> exposures = null;
			try
			{
				exposures = generator.GetOrderedExpsoures();
			}
			catch (Exception e)
			{
				MiscUtils.TraceMsg("GhostingController: no exposure values: {0}", e.Message);
			}
			for (int i = 0; i < photos.Length; i++)
			{
				order[i] = exposures != null ? (int)exposures[i][PhotoProcessor.KeyIndexOrderedEV] : i;
				labels[i] = photos[order[i]].ShortFileName;
				if (exposures != null)
					labels[i] = WhiteBalanceHelper.GetHumanReadableEV((float)exposures[i][PhotoProcessor.KeyDisplayedEV]) + "  " + labels[i];
			}
		}

		private void ShowGhostingSelection()
		{
			bool selective = generator.GhostingType == EGhostingType.Selective;
			if (previews != null)
			{
				int[] order;
				string[] labels;
				GetPhotoList(out order, out labels);
				selectionForm = new GhostingSelectionForm(previews, order, labels, selective, generator.GhostingBasePhotoIndex);
				if (selectionForm.ShowDialog(MainForm.Instance) == DialogResult.OK)
					ApplySelection(selective);
				else
					Cancelled = true;
			}
			else if (selective)
				generator.GhostingType = EGhostingType.None;

			if (GhostingSelectionDone != null)
				GhostingSelectionDone(this, EventArgs.Empty);
		}

		private void ApplySelection(bool selective)
		{
			if (!selective)
			{
				generator.GhostingBasePhotoIndex = selectionForm.ReferencePhotoIndex;
				return;
			}

			if (selectionForm.RegionCount > 0)
			{
				string maskFile = RegistryAccess.GetTemporaryFileName() + "." + GhostingSelectionForm.MaskFileExtension;
				RegistryAccess.AddTemporaryFile(maskFile);
				if (selectionForm.SaveMask(maskFile))
				{
					generator.GhostingMaskFile = maskFile;
					return;
				}
			}
			// Without regions, or without their mask, the merge goes on without de-ghosting.
			generator.GhostingType = EGhostingType.None;
		}

		public void Dispose()
		{
			if (selectionForm != null)
			{
				selectionForm.Dispose();
				selectionForm = null;
			}
			if (previews != null)
			{
				foreach (Bitmap preview in previews)
					preview.Dispose();
				previews = null;
			}
			generator = null;
		}
	}
}
