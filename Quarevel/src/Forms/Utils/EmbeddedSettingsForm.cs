/*
 * Reads the processing settings stored in an image's XMP data through a native call and shows them
 * as a two-column list of name and value labels. OnLoad picks a label list and a matching array of
 * formatted settings according to the image's processing method. It then grows the form and clones
 * the designer's first name/value label pair once per row. Any failure along that path is traced,
 * shown in a message box and recorded in cancelForm, which OnVisibleChanged reads to close the
 * form. The GetValuesArray overloads chain down to one splitter, each filling in a default
 * separator.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AldeFen;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using Quarevel.Utils;

namespace Quarevel.Forms.Utils
{
	public partial class EmbeddedSettingsForm : ImageAssociableForm
	{

		/// <summary>
		/// Photo of the image form passed to the constructor; OnLoad reads its XMP data and
		/// processing method.
		/// </summary>
		PhotoImage srcImage;

		/// <summary>
		/// Vertical gap in pixels added between rows of setting labels, on top of the label height.
		/// </summary>
		private const int InterLabelHeight = 10;

		/// <summary>
		/// Set by OnLoad when reading or showing the settings fails; OnVisibleChanged closes the
		/// form when it finds it set.
		/// </summary>
		private volatile bool cancelForm = false;


		public EmbeddedSettingsForm(DisplayableImageForm srcImgForm)
			: base(srcImgForm)
		{
			InitializeComponent();

			this.BackColor = QuarevelConstants.ColorBackLight;

			this.srcImage = srcImgForm.Photo;

			// Appends the photo's short file name to the title taken from the designer resources,
			// giving "title - name".
			this.Text = String.Format("{0} - {1}", this.Text, srcImgForm.Photo.ShortFileName);

		}

		/// <summary>
		/// Split strings stored in XMP data into a list of values that will be displayed
		/// </summary>
		private string[] GetValuesArray(string str2Split, string sep, string visualSep)
		{
			// StringSplitOptions.None keeps empty entries, so "a::b" gives three items and an
			// empty input gives one empty item. Every item then gets visualSep appended, the last
			// one included: "a:b" with "," gives "a," and "b,".
			string[] strArray = str2Split.Split(new string[] { sep }, StringSplitOptions.None);
			for (int i = 0; i < strArray.Length; i++)
			{
				strArray[i] = String.Format("{0}{1}", strArray[i], visualSep);
			}

			return strArray;

		}
		/// <summary>
		/// Split strings stored in XMP data into a list of values that will be displayed
		/// </summary>
		private string[] GetValuesArray(string str2Split, string sep)
		{
			return this.GetValuesArray(str2Split, sep, LocalText.TextEmbeddedSettingsValuesSeparator);
		}

		/// <summary>
		/// Split strings stored in XMP data using ':' separator
		/// </summary>
		private string[] GetValuesArray(string str2Split)
		{
			return GetValuesArray(str2Split, ":");
		}

		#region Event Handlers
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// OnLoad only records its failure, so closing happens here, on the visibility change
			// that follows the load.
			if (cancelForm)
			{
				Close();
			}
		}

		/// <summary>
		/// Reads XMP settings from image and display them
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			try
			{
				base.OnLoad(e);

				// Without XMP data there is nothing to decode; the exception goes to the catch
				// below, which reports it and sets cancelForm.
				if (srcImage.XmpData == null)
				{
					throw new QuarevelException(string.Format("No XMPData info found for image {0}", srcImage.FileName));
				}
				else
				{
					int ret;
					int methodType = srcImage.ProcessingMethod;
					string methodNameText = null;
					string[] labelsArray = null;
					string[] valuesArray = null;

					// The native call fills these 60 floats and the method name bytes; index 51 is
					// the highest index read below.
					float[] settings = new float[60];

					byte[] pethod_bytes = new byte[64];

					ret = InteropPM.GetSettingsFromXmp(srcImage.ProcessingMethod, srcImage.XmpData.Length, srcImage.XmpData, pethod_bytes, settings);

					// A negative return is treated as failure and sent to the catch below with the
					// returned code in the message.
					if (ret < 0)
					{
						throw new QuarevelException(String.Format("retrieve_xmp for {0} failed with error: {1}", srcImage.FileName, ret));
					}

					// Each branch sets the method title, the row labels split from one
					// ':'-separated localized string, and the values in the same order as those
					// labels. Row i pairs labelsArray[i] with valuesArray[i], so any reordering
					// must change both.
					if (methodType == (int)EBlendingType.DETAIL_ENHANCER)
					{
						methodNameText = LocalText.TextEmbeddedSettingsMethodNameDE;
						labelsArray = this.GetValuesArray(LocalText.TextEmbeddedSettingsValuesDE);

						string[] strariTonedTightnessDesctiption = new string[] {
							LocalText.TextCmbTmVeryHigh,
							LocalText.TextCmbTmHigh,
							LocalText.TextCmbTmMediuum,
							LocalText.TextCmbTmLow,
							LocalText.TextCmbTmVeryLow
						};

						string toneDescription = "";
						// A settings[16] of 0 gives 1 and shows a tightness word chosen by
						// settings[5] in 0..4; an index outside that range leaves the word empty.
						// Any other value, such as 1, gives 0 or less and shows settings[17] with
						// one decimal instead.
						int isToneMapped = (1 - (int)settings[16]);
						if (isToneMapped == 1)
						{
							int toneTightness = (int)settings[5];
							if ((toneTightness >= 0) && (toneTightness < strariTonedTightnessDesctiption.Length))
							{
								toneDescription = strariTonedTightnessDesctiption[toneTightness];
							}
						}
						else
						{
							toneDescription = String.Format("{0:f1}", settings[17]);
						}

						valuesArray = new string[] {
							String.Format("{0:f0}",	settings[1]),
							String.Format("{0:f1}",	settings[0]),
							String.Format("{0:f1}",	settings[6]),
							toneDescription,
							String.Format("{0}",	isToneMapped == 1 ? LocalText.TextEmbeddedSettingsYesValue :  LocalText.TextEmbeddedSettingsNoValue),
							String.Format("{0:f1}",	settings[9]),
							String.Format("{0:f3}",	settings[3]),
							String.Format("{0:f3}",	settings[4]),
							String.Format("{0:f0}",	settings[7]),
							String.Format("{0:f1}",	settings[13]),
							String.Format("{0:f1}",	settings[14]),
							String.Format("{0:f1}",	settings[InterLabelHeight]),
							String.Format("{0:f1}",	settings[11]),
							String.Format("{0}",	settings[15] == 1 ? LocalText.TextEmbeddedSettingsYesValue : LocalText.TextEmbeddedSettingsNoValue),
							String.Format("{0:f1}",	settings[2]),
							String.Format("{0:f1}",	settings[12]),
							String.Format("{0:f1}",	settings[8]),
							String.Format("{0}",	settings[51])};

					}
					else if (methodType == (int)EBlendingType.COLOR_TEMPERATURE)
					{
						methodNameText = LocalText.TextEmbeddedSettingsMethodNameTC;
						labelsArray = this.GetValuesArray(LocalText.TextEmbeddedSettingsValuesTC);

						valuesArray = new string[] {
                            String.Format("{0:f1}",	settings[1]),
							String.Format("{0:f1}",	settings[2]),
							String.Format("{0:f1}",	settings[3]),
							String.Format("{0:f1}",	settings[4]),
							String.Format("{0:f1}",	settings[13]),
							String.Format("{0:f1}",	settings[12]),
							String.Format("{0:f1}",	settings[0]),
							String.Format("{0}",	settings[51])};

					}
					else if (methodType == (int)EBlendingType.CONTRAST_OPTIMIZER)
					{
						methodNameText = LocalText.TextEmbeddedSettingsMethodNameContrastOptimizer;
						labelsArray = this.GetValuesArray(LocalText.TextEmbeddedSettingsValuesContrastOptimizer);

						// The exponent is about 3.06 (ln 0.025 / ln 0.3). Settings 3 and 4 are
						// shown as 10 * (s/10)^(1/3.06), so 10 stays 10.0 and 2.5 becomes about
						// 6.4.
						float fSaturationX = (float)(Math.Log(0.025) / Math.Log(0.3));
						valuesArray = new string[] {
							String.Format("{0:f1}",	settings[0]),
							String.Format("{0:f1}",	settings[1]),
							String.Format("{0:f1}",	settings[2]),
							String.Format("{0:f1}",	settings[9]),
							String.Format("{0:f1}",	(float)(10 * Math.Pow(settings[3] / 10.0, 1.0 / fSaturationX))),
                            String.Format("{0:f1}",	(float)(10 * Math.Pow(settings[4] / 10.0, 1.0 / fSaturationX))),
							String.Format("{0}",	settings[15] == 1 ? LocalText.TextEmbeddedSettingsYesValue : LocalText.TextEmbeddedSettingsNoValue),
							String.Format("{0:f1}",	settings[13]),
							String.Format("{0:f1}",	settings[12]),
							String.Format("{0:f1}",	settings[8]),
							String.Format("{0}",	settings[51])
						};

					}
					else if (methodType == (int)EBlendingType.TONE_BALANCER)
					{
						methodNameText = LocalText.TextEmbeddedSettingsMethodNameToneBalancer;
						labelsArray = this.GetValuesArray(LocalText.TextEmbeddedSettingsValuesTB);

						// Same exponent and mapping of settings 3 and 4 as in the contrast branch
						// above.
						float fSaturationX = (float)(Math.Log(0.025) / Math.Log(0.3));
						valuesArray = new string[] {
							String.Format("{0:f1}",	settings[0]),
							String.Format("{0:f1}",	settings[1]),
							String.Format("{0:f1}",	settings[2]),
							String.Format("{0:f1}",	settings[5]),
							String.Format("{0:f1}",	(float)(10 * Math.Pow(settings[3] / 10.0, 1.0 / fSaturationX))),
							String.Format("{0:f1}",	(float)(10 * Math.Pow(settings[4] / 10.0, 1.0 / fSaturationX))),
							String.Format("{0}",	settings[15] == 1 ? LocalText.TextEmbeddedSettingsYesValue : LocalText.TextEmbeddedSettingsNoValue),
							String.Format("{0:f1}",	settings[13]),
							String.Format("{0:f1}",	settings[12]),
							String.Format("{0:f1}",	settings[8]),
							String.Format("{0}",	settings[51])
						};

					}
					else if (methodType == (int)EBlendingType.EXPOSURE_FUSION)
					{
						methodNameText = LocalText.TextEmbeddedSettingsMethodNameAdjust;
						labelsArray = this.GetValuesArray(LocalText.TextEmbeddedSettingsValuesAdjust);

						valuesArray = new string[] {
							String.Format("{0:f1}",	settings[0]),
							String.Format("{0:f1}",	settings[1]),
							String.Format("{0:f1}",	settings[2]),
							String.Format("{0:f1}",	settings[8]),
							String.Format("{0:f1}",	settings[4]),
							String.Format("{0:f1}",	settings[5]),
							String.Format("{0}",	settings[7] == 1 ? LocalText.TextEmbeddedSettingsYesValue : LocalText.TextEmbeddedSettingsNoValue),
							String.Format("{0:f1}",	settings[3]),
							String.Format("{0:f1}",	settings[12]),
							String.Format("{0:f1}",	settings[6]),
							String.Format("{0}",	settings[51])
						};

					}
					else if (methodType == (int)EBlendingType.INTENSIVE)
					{
						methodNameText = LocalText.TextEmbeddedSettingsMethodNameIntensive;
						labelsArray = this.GetValuesArray(LocalText.TextEmbeddedSettingsValuesIntensive);

						valuesArray = new string[] {
							String.Format("{0:f1}",	settings[0]),
							String.Format("{0:f0}",	settings[2]),
							String.Format("{0:f1}",	settings[1]),
							String.Format("{0:f1}",	settings[12]),
							String.Format("{0:f1}",	settings[6]),
							String.Format("{0}",	settings[51])
						};

					}
					else if (methodType == (int)EBlendingType.REALISTIC)
					{
						methodNameText = LocalText.TextEmbeddedSettingsMethodNameRealistic;
						labelsArray = this.GetValuesArray(LocalText.TextEmbeddedSettingsValuesRealistic);

						valuesArray = new string[] {
							String.Format("{0:f1}",	settings[1]),
							String.Format("{0:f1}",	settings[2]),
							String.Format("{0:f1}",	settings[8]),
							String.Format("{0:f1}",	settings[0]),
							String.Format("{0}",	settings[7] == 1 ? LocalText.TextEmbeddedSettingsYesValue : LocalText.TextEmbeddedSettingsNoValue),
							String.Format("{0:f1}",	settings[3]),
							String.Format("{0:f1}",	settings[12]),
							String.Format("{0:f1}",	settings[6]),
							String.Format("{0}",	settings[51])
						};

					}
					else if (methodType == (int)EBlendingType.TONALITY_ADJUSTMENT || methodType == (int)EBlendingType.COLOR_BALANCE)
					{
						// These two methods reuse the last four row labels of the Intensive list,
						// which pair with the four values below. If that list has fewer than four
						// entries, Array.Copy throws and the catch closes the form.
						methodNameText = LocalText.GetMethodName((EBlendingType)methodType);

						string[] testarray = this.GetValuesArray(LocalText.TextEmbeddedSettingsValuesIntensive);
						labelsArray = new string[4]; // take only last 4 entries
						Array.Copy(testarray, testarray.Length - 4, labelsArray, 0, 4);

						valuesArray = new string[] {
							String.Format("{0:f1}",	settings[13]),
							String.Format("{0:f1}",	settings[12]),
							String.Format("{0:f1}",	settings[6]),
							String.Format("{0}",	settings[51])
						};

					}

					// If methodType matched no branch, labelsArray is still null here and the
					// resulting exception goes to the catch. For the same reason, valuesArray must
					// have at least nbOfLabels entries.
					int nbOfLabels = labelsArray.Length;

					int lblInterY = lblSettingName.Height + InterLabelHeight;
					// With labels 13 px high and 8 rows, lblInterY is 13 + 10 = 23 and hOffset is
					// 7 * 23 + 13 = 174, which is added to the form's height.
					int hOffset = ((nbOfLabels - 1) * lblInterY) + (lblSettingName.Height);

					this.Size = new Size(this.Width, this.Height + hOffset);

					// A Label treats & as a mnemonic prefix, so each & in the method name is
					// doubled to show literally.
					lblMethodName.Text = methodNameText.Replace("&", "&&");

					int initY = this.lblSettingName.Top;
					int rightX = this.lblSettingName.Right;
					for (int i = 0; i < nbOfLabels; i++)
					{
						// Row i sits i * lblInterY below the designer's first name label, e.g. row
						// 2 at initY + 46 with the numbers above.
						int Y = initY + (i * lblInterY);

						// Row 0 reuses the designer's labels, and later rows copy their font,
						// size, alignment and AutoSize. TabIndex counts up from the designer
						// label's value.
						Label lblSvgNme = (i == 0) ? this.lblSettingName : new Label();
						lblSvgNme.AutoSize = this.lblSettingName.AutoSize;
						lblSvgNme.Font = this.lblSettingName.Font;
						lblSvgNme.Size = this.lblSettingName.Size;
						lblSvgNme.TabIndex = this.lblSettingName.TabIndex + i;
						lblSvgNme.Text = labelsArray[i];
						lblSvgNme.TextAlign = this.lblSettingName.TextAlign;
						this.Controls.Add(lblSvgNme);
						// Name labels are right-aligned against the designer name label's right
						// edge, while value labels below share the designer value label's X.
						lblSvgNme.Location = new Point(rightX - lblSvgNme.Width, Y);

						Label lblSvgVal = (i == 0) ? this.lblSettingValue : new Label();
						lblSvgVal.AutoSize = this.lblSettingValue.AutoSize;
						lblSvgVal.Font = this.lblSettingValue.Font;
						lblSvgVal.Size = this.lblSettingValue.Size;
						lblSvgVal.TabIndex = this.lblSettingValue.TabIndex + i;
						lblSvgVal.Text = valuesArray[i];
						lblSvgVal.TextAlign = this.lblSettingValue.TextAlign;
						this.Controls.Add(lblSvgVal);
						lblSvgVal.Location = new Point(this.lblSettingValue.Location.X, Y);

					}

				}
			}
			catch (Exception exc)
			{
				// Every failure in this method ends here. It is traced, shown once with the
				// application name and version as caption, and the form is marked to close.
				MiscUtils.TraceMsg("Got exception while trying to retrieve embedded settings : {0}", exc);
				MessageBox.Show("Sorry, there was an error getting embedded settings from this image",
					string.Format("{0} {1}.{2}", LocalText.ApplicationName, LocalText.ApplicationVersionMajor, LocalText.ApplicationVersionMinor));
				cancelForm = true;
			}

		}

		#endregion Event Handlers
	}
}
