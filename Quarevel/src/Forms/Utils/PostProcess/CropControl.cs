/*
 * A Windows Forms panel for cropping: the user picks a crop aspect ratio from a combo box, then
 * applies or undoes the crop. The host calls SetOriginalImageSize to fill the ratio list, then
 * reads CropRatio or listens to CropRatioChanged. The apply button's Click is exposed as
 * ApplyCropClick. Reset raises the same handlers that are registered through UndoCropClick.
 */
using System;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Misc;

namespace Quarevel.Forms.Utils.PostProcess
{
	public class CropControl : UnabstractedLocalizableControl
	{
		#region Properties

		private const int IndexOriginalText = 1;
		/// <summary>
		/// Split on ':' and read by the same index as arrRatioVals, so it needs at least six parts
		/// or SetOriginalImageSize throws.
		/// </summary>
		private string[] arrRatioTexts = LocalText.TextCropRatiosTexts.Split(":".ToCharArray());
		/// <summary>
		/// Height-to-width ratios, so 3f/4 is 3 high per 4 wide. Index 1 is overwritten with the
		/// image's own ratio.
		/// </summary>
		private float[]  arrRatioVals  = new float[] { 0, 0, 1, 2f/3, 3f/4, 9f/16 };

		private System.ComponentModel.IContainer components = null;
		private Label lblDragForCropSelection;
		private Label lblAspectRatio;
		private Label lblThenClickApply;
		private KButton btnApplyCrop;
		private KButton btnUndoCrop;
		private KComboBox cbxRatio;
		private Label lblMlsInfo;

		public System.Drawing.Size OriginalImageSize { get; set; }
		public float OriginalImageRatio
		{
			// A zero width gives Infinity, or NaN when the height is also zero.
			get { return (float)OriginalImageSize.Height / (float)OriginalImageSize.Width; }
		}

		public int CropRatioSelectedIndex { get { return this.cbxRatio.SelectedIndex; }
			set { this.cbxRatio.SelectedIndex = value; }
		}

		public float CropRatio
		{
			get
			{
				int i = this.cbxRatio.SelectedIndex;
				// With no selection (index -1) the ratio is 0.
				if (i >= 0 && i < arrRatioVals.Length)
					return arrRatioVals[i];
				else
					return 0;
			}
		}

		public bool UndoEnabled { get; set; }

		public event EventHandler ApplyCropClick { add { btnApplyCrop.Click += value; } remove { btnApplyCrop.Click -= value; } }
		private event EventHandler undoCropEvent;
		public event EventHandler UndoCropClick { add { undoCropEvent += value; } remove { undoCropEvent -= value; } }
		public event EventHandler CropRatioChanged { add { this.cbxRatio.SelectedIndexChanged += value; } remove { this.cbxRatio.SelectedIndexChanged -= value; } }

		public bool ShowMlsInfo
		{
			get
			{
				return this.lblMlsInfo.Visible;
			}
			set
			{
				this.lblMlsInfo.Visible = value;
				if (value)
				{
					// Moves the bottom edge to the label's bottom, so a negative diff shrinks the
					// control.
					int diff = this.lblMlsInfo.Bottom - this.Height;
					this.Height += diff;
				}
			}
		}
		#endregion

		#region C'tors & D'tors
		public CropControl()
		{
			InitializeComponent();
			this.btnUndoCrop.Visible = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Handlers

		public void SetOriginalImageSize(System.Drawing.Size origSize)
		{
			this.OriginalImageSize = origSize;
			if (this.cbxRatio.Items != null && this.cbxRatio.Items.Count > 0)
				this.cbxRatio.Items.Clear();

			arrRatioVals[1] = OriginalImageRatio;

			// Because this stays true, every index is added, keeping combo indices aligned with
			// arrRatioVals for CropRatio.
			bool customIsAspect = true;

			for (int i = 0; i < arrRatioVals.Length; i++)
			{
				if (i != IndexOriginalText || customIsAspect)
				{
					System.Text.StringBuilder str = new System.Text.StringBuilder(arrRatioTexts[i]);
					// The 3:4 entry gets an " (MLS)" suffix only for landscape images in
					// real-estate mode with the default language.
					if (i == 4 && RegistryAccess.IsRealEstateMode && LocalText.IsDefaultLanguage && origSize.Width > origSize.Height)
						str.Append(" (MLS)");
					this.cbxRatio.Items.Add(str);
				}
			}

			// After Clear the index is -1, so this changes it and fires CropRatioChanged handlers.
			this.cbxRatio.SelectedIndex = 0;
		}

		public void SetControlsEnabilityAndVisibility(bool canCrop, bool canUndo, bool canResizeRectangle)
		{
			this.btnApplyCrop.Enabled = canCrop;
			this.UndoEnabled = canUndo;
		}
		#endregion

		#region Public methods

		protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			// After scaling, stretches the instruction labels to end at the combo box's right
			// edge.
			this.lblDragForCropSelection.Width = this.cbxRatio.Right - this.lblDragForCropSelection.Left;
			this.lblThenClickApply.Width = this.cbxRatio.Right - this.lblThenClickApply.Left;
		}

		public void Reset()
		{
			// Passes null event args to the undo handlers.
			if (undoCropEvent != null)
				undoCropEvent(this, null);
		}
		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CropControl));
			this.cbxRatio = new KComboBox();
			this.btnUndoCrop = new KButton();
			this.btnApplyCrop = new KButton();
			this.lblThenClickApply = new Label();
			this.lblAspectRatio = new Label();
			this.lblDragForCropSelection = new Label();
			this.lblMlsInfo = new Label();
			this.SuspendLayout();
			// 
			// cbxRatio
			// 
			this.cbxRatio.BackColor = System.Drawing.Color.Transparent;
			this.cbxRatio.CustomControlSize = ECustomControlSize.Normal;
			this.cbxRatio.DrawMode = DrawMode.OwnerDrawVariable;
			this.cbxRatio.DropDownHeight = 200;
			this.cbxRatio.DropDownItemHeight = 15;
			this.cbxRatio.DropDownStyle = ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbxRatio, "cbxRatio");
			this.cbxRatio.FormattingEnabled = true;
			this.cbxRatio.ItemsCanBeChecked = true;
			this.cbxRatio.Name = "cbxRatio";
			// 
			// btnUndoCrop
			// 
			this.btnUndoCrop.ControlType = ECustomControlType.UndoButton;
			resources.ApplyResources(this.btnUndoCrop, "btnUndoCrop");
			this.btnUndoCrop.Icon = null;
			this.btnUndoCrop.IsExpanded = false;
			this.btnUndoCrop.IsFlatButton = false;
			this.btnUndoCrop.IsPushButton = false;
			this.btnUndoCrop.IsSelectePushButton = true;
			this.btnUndoCrop.IsToggleButton = false;
			this.btnUndoCrop.IsToggled = false;
			this.btnUndoCrop.Name = "btnUndoCrop";
			this.btnUndoCrop.PushButtonFace = null;
			this.btnUndoCrop.UseVisualStyleBackColor = true;
			// 
			// btnApplyCrop
			// 
			this.btnApplyCrop.ControlType = ECustomControlType.ApplyButton;
			resources.ApplyResources(this.btnApplyCrop, "btnApplyCrop");
			this.btnApplyCrop.Icon = null;
			this.btnApplyCrop.IsExpanded = false;
			this.btnApplyCrop.IsFlatButton = false;
			this.btnApplyCrop.IsPushButton = false;
			this.btnApplyCrop.IsSelectePushButton = true;
			this.btnApplyCrop.IsToggleButton = false;
			this.btnApplyCrop.IsToggled = false;
			this.btnApplyCrop.Name = "btnApplyCrop";
			this.btnApplyCrop.PushButtonFace = null;
			this.btnApplyCrop.UseVisualStyleBackColor = true;
			// 
			// lblThenClickApply
			// 
			resources.ApplyResources(this.lblThenClickApply, "lblThenClickApply");
			this.lblThenClickApply.ForeColor = System.Drawing.Color.FromArgb(230, 230, 230);
			this.lblThenClickApply.Name = "lblThenClickApply";
			// 
			// lblAspectRatio
			// 
			resources.ApplyResources(this.lblAspectRatio, "lblAspectRatio");
			this.lblAspectRatio.ForeColor = System.Drawing.Color.FromArgb(230, 230, 230);
			this.lblAspectRatio.Name = "lblAspectRatio";
			// 
			// lblDragForCropSelection
			// 
			resources.ApplyResources(this.lblDragForCropSelection, "lblDragForCropSelection");
			this.lblDragForCropSelection.ForeColor = System.Drawing.Color.FromArgb(230, 230, 230);
			this.lblDragForCropSelection.Name = "lblDragForCropSelection";
			// 
			// lblMlsInfo
			// 
			this.lblMlsInfo.ForeColor = System.Drawing.Color.FromArgb(230, 230, 230);
			resources.ApplyResources(this.lblMlsInfo, "lblMlsInfo");
			this.lblMlsInfo.Name = "lblMlsInfo";
			// 
			// CropControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(96, 96, 96);
			this.Controls.Add(this.lblMlsInfo);
			this.Controls.Add(this.cbxRatio);
			this.Controls.Add(this.btnUndoCrop);
			this.Controls.Add(this.btnApplyCrop);
			this.Controls.Add(this.lblThenClickApply);
			this.Controls.Add(this.lblAspectRatio);
			this.Controls.Add(this.lblDragForCropSelection);
			this.Name = "CropControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
