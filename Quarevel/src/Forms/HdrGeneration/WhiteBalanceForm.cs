/*
 * Converts the photo at the white balance picked in a combo box, whose entries come from
 * WhiteBalanceHelper, with a slider giving the kelvin value for a custom balance.
 * GetTemperatureSelected turns combo and slider into one temperature code, which drives both the
 * label and the preview. The handlers are attached after the incoming temperature is selected, so
 * that selection triggers no preview, and one preview is drawn at the end. OK with a generator and
 * not every exposure group checked builds WhiteBalances for the chosen groups only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ZaltaNix;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.HdrGeneration
{
	/// <summary>
	/// Shows a raw photo converted at the white balance the user picks. Temperatures are given and
	/// returned as the raw options hold them: 0 as shot, -1 automatic, otherwise kelvin. With the
	/// merge's generator, the balance can be applied to the darker, middle or brighter photos only.
	/// </summary>
	public class WhiteBalanceForm : QuarevelForm
	{
		private const int PreviewWidth = 480;
		private const int PreviewHeight = 360;

		private readonly PhotoImage image;
		private readonly HdrGenerator generator;
		private WhiteBalanceInfos whiteBalances;

		private PictureBox picPreview;
		private KComboBox cbxWB;
		private KSlider sldTemperature;
		private Label lblTemperature;
		private Label lblApplyTo;
		private KCheckBox chkUnderExposed;
		private KCheckBox chkNormal;
		private KCheckBox chkOverExposed;
		private KButton btnOK;
		private KButton btnCancel;

		public WhiteBalanceForm(PhotoImage image, int temperature) : this(image, temperature, null)
		{
		}

		public WhiteBalanceForm(PhotoImage image, int temperature, HdrGenerator generator)
		{
			this.image = image;
			this.generator = generator;
			InitializeComponent();

			cbxWB.Items.AddRange(WhiteBalanceHelper.WhiteBalanceTexts);
			SelectTemperature(temperature);
			cbxWB.SelectedIndexChanged += new EventHandler(WhiteBalanceSelectedIndexChanged);
			sldTemperature.SliderValueChanged += new KSlider.SliderValueHandler(TemperatureChanged);
			// While the slider moves only the label follows; the preview is rebuilt on
			// SliderValueChanged.
			sldTemperature.SliderValueChanging += (sender, args) => ShowTemperature();
			UpdatePreview();
		}

		/// <summary>
		/// The balance of each photo when it was applied to some of the merge's photos only; null
		/// when one balance holds for all.
		/// </summary>
		public WhiteBalanceInfos WhiteBalances
		{
			get { return whiteBalances; }
		}

		public int GetTemperatureSelected()
		{
			EWhiteBalance balance = CurrentBalance;
			if (balance == EWhiteBalance.AsShot)
				return 0;
			if (balance == EWhiteBalance.Auto)
				return -1;
			if (balance == EWhiteBalance.Custom)
				return (int)sldTemperature.CurrentValue;
			// Any other preset is returned as its own numeric enum value.
			return (int)balance;
		}

		private EWhiteBalance CurrentBalance
		{
			// With no selection the first entry is used.
			get { return WhiteBalanceHelper.WhiteBalanceValues[Math.Max(0, cbxWB.SelectedIndex)]; }
		}

		private void SelectTemperature(int temperature)
		{
			// 0 selects as shot and -1 automatic; a positive value that matches a listed preset
			// selects that preset, any other value selects custom.
			EWhiteBalance balance = temperature == 0 ? EWhiteBalance.AsShot : temperature == -1 ? EWhiteBalance.Auto : EWhiteBalance.Custom;
			if (temperature > 0 && Array.IndexOf(WhiteBalanceHelper.WhiteBalanceValues, (EWhiteBalance)temperature) >= 0)
				balance = (EWhiteBalance)temperature;
			cbxWB.SelectedIndex = Array.IndexOf(WhiteBalanceHelper.WhiteBalanceValues, balance);
			// Only a positive temperature moves the slider, so as shot and automatic keep its
			// stored custom value.
			if (temperature > 0)
				sldTemperature.CurrentValue = temperature;
			sldTemperature.Enabled = balance == EWhiteBalance.Custom;
			ShowTemperature();
		}

		private void ShowTemperature()
		{
			int temperature = GetTemperatureSelected();
			// As shot and automatic give 0 and -1, which leave the label empty.
			lblTemperature.Text = temperature > 0 ? string.Format("{0} K", temperature) : string.Empty;
		}

		private void UpdatePreview()
		{
			Image previous = picPreview.Image;
			try
			{
				picPreview.Image = image.GetPreview(PreviewWidth, PreviewHeight, GetTemperatureSelected());
			}
			catch (Exception e)
			{
				// A failed conversion is logged and leaves the preview empty instead of closing
				// the dialog.
				MiscUtils.TraceMsg("WhiteBalanceForm: no preview of {0}: {1}", image.FileName, e.Message);
				picPreview.Image = null;
			}
			// The old image is disposed only after the box holds the new one.
			if (previous != null)
				previous.Dispose();
		}

		private void WhiteBalanceSelectedIndexChanged(object sender, EventArgs e)
		{
			EWhiteBalance balance = CurrentBalance;
			sldTemperature.Enabled = balance == EWhiteBalance.Custom;
			// A preset's value is copied onto the slider, so switching to custom afterwards starts
			// from it.
			if ((int)balance > 0)
				sldTemperature.CurrentValue = (int)balance;
			ShowTemperature();
			UpdatePreview();
		}

		private void TemperatureChanged(object sender, SliderArgs args)
		{
			ShowTemperature();
			UpdatePreview();
		}

		private void ApplyToCheckedChanged(object sender, EventArgs e)
		{
			// OK stays disabled while no exposure group is checked.
			btnOK.Enabled = chkUnderExposed.Checked || chkNormal.Checked || chkOverExposed.Checked;
		}

		private void ButtonOKClick(object sender, EventArgs e)
		{
			whiteBalances = null;
			// Without a generator, or with all three groups checked, WhiteBalances stays null and
			// one balance holds for all photos.
			if (generator != null && !(chkUnderExposed.Checked && chkNormal.Checked && chkOverExposed.Checked))
			{
				whiteBalances = new WhiteBalanceInfos(generator);
				whiteBalances.ApplyWhiteBalance(CurrentBalance, GetTemperatureSelected(), chkUnderExposed.Checked, chkNormal.Checked, chkOverExposed.Checked);
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private KCheckBox CreateApplyToCheckBox(string text, int left)
		{
			KCheckBox checkBox = new KCheckBox();
			checkBox.Text = text;
			checkBox.Checked = true;
			checkBox.Bounds = new Rectangle(left, 462, 150, 22);
			checkBox.Visible = generator != null;
			checkBox.CheckedChanged += new EventHandler(ApplyToCheckedChanged);
			return checkBox;
		}

		/// <summary>
		/// With a generator the buttons move down from 430 to 500 to leave room for the apply-to
		/// row at 462.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();

			picPreview = new PictureBox();
			picPreview.Bounds = new Rectangle(12, 12, PreviewWidth, PreviewHeight);
			picPreview.SizeMode = PictureBoxSizeMode.CenterImage;
			picPreview.BackColor = Color.FromArgb(64, 64, 64);

			cbxWB = new KComboBox();
			cbxWB.DropDownStyle = ComboBoxStyle.DropDownList;
			cbxWB.Bounds = new Rectangle(12, 386, 150, 21);

			sldTemperature = new KSlider();
			sldTemperature.Text = LocalText.TextWhiteBalanceFormTemperature;
			sldTemperature.MinValue = 2000;
			sldTemperature.MaxValue = 12000;
			sldTemperature.SmallValue = 100;
			sldTemperature.BigValue = 500;
			sldTemperature.DefaultValue = 5500;
			sldTemperature.CurrentValue = RegistryAccess.DefaultWhiteBalanceCustomTemperature;
			sldTemperature.ShowText = false;
			sldTemperature.Bounds = new Rectangle(176, 380, 230, 32);

			lblTemperature = new Label();
			lblTemperature.Bounds = new Rectangle(412, 388, 80, 18);

			lblApplyTo = new Label();
			lblApplyTo.Text = LocalText.TextWhiteBalanceFormApplyTo;
			lblApplyTo.Bounds = new Rectangle(12, 438, 300, 18);
			lblApplyTo.Visible = generator != null;
			chkUnderExposed = CreateApplyToCheckBox(LocalText.TextWhiteBalanceFormUnderExposed, 12);
			chkNormal = CreateApplyToCheckBox(LocalText.TextWhiteBalanceFormNormal, 172);
			chkOverExposed = CreateApplyToCheckBox(LocalText.TextWhiteBalanceFormOverExposed, 332);

			int buttonsTop = generator != null ? 500 : 430;
			btnCancel = new KButton();
			btnCancel.ControlType = ECustomControlType.CancelButton;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Text = LocalText.TextCancelButtonText;
			btnCancel.Bounds = new Rectangle(392, buttonsTop, 100, 28);

			btnOK = new KButton();
			btnOK.ControlType = ECustomControlType.DefaultButton;
			btnOK.Text = LocalText.TextOkButtonText;
			btnOK.Bounds = new Rectangle(284, buttonsTop, 100, 28);
			btnOK.Click += new EventHandler(ButtonOKClick);

			Controls.AddRange(new Control[] { picPreview, cbxWB, sldTemperature, lblTemperature, lblApplyTo, chkUnderExposed, chkNormal, chkOverExposed, btnOK, btnCancel });

			Text = string.Format("{0} - {1}", LocalText.TextWhiteBalanceFormTitle, image.ShortFileName);
			ClientSize = new Size(PreviewWidth + 24, buttonsTop + 40);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			ResumeLayout(false);
		}
	}
}
