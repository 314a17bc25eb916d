using System;
using System.Collections.Generic;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using AldeFen.Processing.Settings;
using static Quarevel.Misc.InteropPMStructs;

namespace AldeFen.Processing
{
	/// <summary>
	/// What the processes that render with settings (tone mapper, blender) share: the brush and
	/// lasso selections, the render a preview keeps for the next run, and the watermark.
	/// </summary>
	public abstract class RenderingProcessor : PhotoProcessor
	{
		/// <summary>
		/// The settings differ from those of the last run only in the blending and the selections,
		/// so the render kept in CoreRenderedMap stands.
		/// </summary>
		public bool HasSameParams { get; set; }

		public bool HasSelectiveAdjustment { get; set; }

		/// <summary>
		/// One byte a pixel of the input: 0 outside the selections, k inside the k-th selection of
		/// SelectionParametersList. The caller keeps ownership.
		/// </summary>
		public PBuffer LocalAdjustmentMap { get; set; }

		/// <summary>
		/// The settings of each brush or lasso selection: their colour values are added to the
		/// global ones inside the selection, their blending values replace the global ones.
		/// </summary>
		public List<SharedProcessingSettings> SelectionParametersList { get; set; }

		/// <summary>The render of the previous preview, kept while a brush stroke is drawn.</summary>
		public PBuffer RenderedPreviewImage { get; set; }

		protected override void PostProcess()
		{
			base.PostProcess();
			if (ApplyWatermark)
			{
				OutputPhoto.CreatedFromPSPlugin = CalledFromPSPlugin;
				OutputPhoto.ApplyUnregisteredWatermark();
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			CoreRenderedMap = null;
		}

		/// <summary>
		/// The render with the global settings, before blending and selections: the previous one
		/// when only those changed (a copy the caller owns), else a new one from render, which a
		/// preview keeps for the next run.
		/// </summary>
		protected PBuffer GetCoreRender(dim_param_struct dim, Func<PBuffer> render)
		{
			long length = (long)dim.rowStrideOut * dim.height * (dim.bpsOut >> 3);
			foreach (PBuffer previous in new PBuffer[] { OnlyReplacement ? SavedProcessedBuffer : null,
				IsBrushStrokeDrawing ? RenderedPreviewImage : null, HasSameParams ? CoreRenderedMap : null })
				if (previous != null && previous.Address != IntPtr.Zero && previous.Length == length)
					return MemoryManager.ClonePBuffer(previous);

			PBuffer core = render();
			if (IsPreview)
			{
				CoreRenderedMap = MemoryManager.ClonePBuffer(core);
				SavedProcessedBuffer = MemoryManager.ClonePBuffer(core);
			}
			return core;
		}

		/// <summary>The result of an engine call, which is freed when the call failed: -4 is out of memory.</summary>
		protected static PBuffer Checked(int ret, PBuffer result)
		{
			if (ret < 0)
			{
				result.Dispose();
				if (ret == -4)
					throw new OutOfMemoryException(LocalText.TextMsgOutOfMemory);
				throw new ProcessException(ret);
			}
			return result;
		}
	}
}
