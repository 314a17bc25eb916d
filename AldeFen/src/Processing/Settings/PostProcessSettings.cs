/*
 * Stores post-processing values as named XmpSettings entries and turns them into the arrays the
 * native adjuster takes. Each of the eight color values has a hue range, which becomes a 360-entry
 * bell-shaped weight table, built once and cached statically. GetSaturationAdjustments adds weight
 * times value/100 for every hue, so overlapping ranges add up. SetParams reads the values from a
 * fixed-order array, and SetDefault resets them all.
 */
using System;
using System.Drawing;

namespace AldeFen.Processing.Settings
{
    public class PostProcessSettings : XmpSettings
    {
		#region Properties

		public float SharpenAmount
		{
			// Each property is stored under its own name through the indexer; Lut16 alone is a
			// plain auto-property outside that store.
			get { return GetPropertyFloat("SharpenAmount"); }
			set { this["SharpenAmount"] = value; }
		}
		public float SharpenThreshold
		{
			get { return GetPropertyFloat("SharpenThreshold"); }
			set { this["SharpenThreshold"] = value; }
		}
		public float SharpenRadius
		{
			get { return GetPropertyFloat("SharpenRadius"); }
			set { this["SharpenRadius"] = value; }
		}
		public ushort[] Lut16 { get; set; }
		public int Contrast
		{
			get { return GetPropertyInt("Contrast"); }
			set { this["Contrast"] = value; }
		}
		public int Brightness
		{
			get { return GetPropertyInt("Brightness"); }
			set { this["Brightness"] = value; }
		}
		public int Darks
		{
			get { return GetPropertyInt("Darks"); }
			set { this["Darks"] = value; }
		}
		public int Shadows
		{
			get { return GetPropertyInt("Shadows"); }
			set { this["Shadows"] = value; }
		}
		public int Red
		{
			get { return GetPropertyInt("Red"); }
			set { this["Red"] = value; }
		}
		public int Orange
		{
			get { return GetPropertyInt("Orange"); }
			set { this["Orange"] = value; }
		}
		public int Yellow
		{
			get { return GetPropertyInt("Yellow"); }
			set { this["Yellow"] = value; }
		}
		public int Green
		{
			get { return GetPropertyInt("Green"); }
			set { this["Green"] = value; }
		}
		public int Aqua
		{
			get { return GetPropertyInt("Aqua"); }
			set { this["Aqua"] = value; }
		}
		public int Blue
		{
			get { return GetPropertyInt("Blue"); }
			set { this["Blue"] = value; }
		}
		public int Purple
		{
			get { return GetPropertyInt("Purple"); }
			set { this["Purple"] = value; }
		}
		public int Magenta
		{
			get { return GetPropertyInt("Magenta"); }
			set { this["Magenta"] = value; }
		}
		public int VerticalPerspective
		{
			get { return GetPropertyInt("VerticalPerspective"); }
			set { this["VerticalPerspective"] = value; }
		}
		public int HorizontalPerspective
		{
			get { return GetPropertyInt("HorizontalPerspective"); }
			set { this["HorizontalPerspective"] = value; }
		}
		public float Rotation
		{
			get { return GetPropertyFloat("Rotation"); }
			set { this["Rotation"] = value; }
		}
		public override bool AlignImages
		{
			// Always reads false; the setter still passes the value to the base class.
			get { return false; }
			set { base.AlignImages = value; }
		}
		#endregion
		/// <summary>
		/// The order here must match hueMinArr, hueMaxArr, the satAdj array and the color block in
		/// SetParams.
		/// </summary>
		const string ColorStrings = "Red:Orange:Yellow:Green:Aqua:Blue:Purple:Magenta";
		private static string[] colorKeys;
        /// <summary>
        /// Hue bounds in degrees; Red's max of 380 goes past 360 so that its range wraps around 0,
        /// with its centre at 355.
        /// </summary>
        static int[] hueMinArr = { 330, 10, 20, 50, 150, 170, 250, 310 };    // HSL
        static int[] hueMaxArr = { 380, 30, 80, 180, 190, 250, 310, 350};   // HSL
        const int HueLutSize = 360;
        const int HueLutHalf = 180;

        #region Helper properties/methods

        private static string[] ColorKeys
        {
            get
            {
                // Split on first use and then cached for every instance.
                if (colorKeys == null)
                    colorKeys = ColorStrings.Split(":".ToCharArray());
                return colorKeys;
            }
        }

        private int GetColorValueByIndex(int colorIndex)
        {
            // The unboxing cast requires the stored value to be a boxed int.
            return (int)this[ColorKeys[colorIndex]];
        }

        private void SetColorValueByIndex(int colorIndex, int val)
        {
            this[ColorKeys[colorIndex]] = val;
        }

        /// <summary>
        /// The weight is exp(-2(d/w)^2), where d is the circular distance to the range midpoint and
        /// w is half the range width; weights below 0.01 become 0. For Orange (10..30) the centre
        /// is 20 and w is 10: hue 25 gives exp(-0.5), about 0.61; hue 35 gives about 0.011 and is
        /// kept; hue 36 gives about 0.006 and is zeroed.
        /// </summary>
        private static float[] CalculateBaseHueLUT(PointF hueMinMax)
        {
            float hueMin = hueMinMax.X;
            float hueMax = hueMinMax.Y;

            float halfhalfWidth = (hueMax - hueMin) / 2;
            int half = (int)((hueMin + hueMax) / 2);
            if (half >= HueLutSize)
                half -= HueLutSize;
                
            float[] lut = new float[HueLutSize];

            int i = 0,
                dist = 0;

            float v1 = 0, 
                v2 = 0;

            // wrap around
            for (i = 0; i < HueLutSize; i++)
            {
                // Distances over 180 have 360 subtracted, so they go the short way round the
                // circle; e.g. Red's centre 355 against hue 5 gives 350, then -10. The sign is
                // lost when squared.
                dist = i - half;
                if (dist < 0)
                    dist = -dist;
                if (dist > HueLutHalf)
                    dist -= HueLutSize;

                v1 = dist / halfhalfWidth;
                // Sets v1 to 2*v1*v1, the exponent of the bell curve.
                v1 *= v1 * 2;
                
                v2 = (float)Math.Exp(-v1);
                if(v2 < 0.01)
                    v2 = 0;
                lut[i] = v2;
            }

            return lut;
        }

        private static float[][] baseHueWeights;
        private static float[][] BaseHueWeights
        {
            get
            {
                if (baseHueWeights == null)
                {
                    // One table per hue range, computed on first access and then shared by all
                    // instances.
                    baseHueWeights = new float[hueMinArr.Length][];
                    for (int i = 0; i < hueMinArr.Length; i++)
                    {
                        baseHueWeights[i] = CalculateBaseHueLUT(new PointF(hueMinArr[i], hueMaxArr[i]));
                    }
                }
                return baseHueWeights;
            }
        }

        #endregion
        public PostProcessSettings()
        {
        }

        /// <summary>
        /// Expects 18 boxed values in this order: 3 sharpen floats, 8 color ints, contrast,
        /// brightness, darks, shadows, vertical perspective (int), rotation (float), horizontal
        /// perspective (int). Each unboxing cast needs the exact type.
        /// </summary>
        public override void SetParams(object[] ppParams)
        {
            int paramIndex = 0;

            SharpenAmount = (float)ppParams[paramIndex++];
            SharpenRadius = (float)ppParams[paramIndex++];
            SharpenThreshold = (float)ppParams[paramIndex++];

            for (int i = 0; i < ColorKeys.Length; i++)
            {
                SetColorValueByIndex(i,(int)ppParams[paramIndex++]);
            }

            Contrast = (int)ppParams[paramIndex++];
            Brightness = (int)ppParams[paramIndex++];
            Darks = (int)ppParams[paramIndex++];
            Shadows = (int)ppParams[paramIndex++];
            VerticalPerspective = (int)ppParams[paramIndex++];
            Rotation = (float)ppParams[paramIndex++];
            HorizontalPerspective = (int)ppParams[paramIndex++];

        }
        #region Adjustment parameters

        public float[] GetSharpenParams()
        {
            // An amount of 1 or more becomes 1 + amount/100 (e.g. 50 gives 1.5), and anything
            // below 1 gives 0; radius and threshold pass through unchanged.
            return new float[] { SharpenAmount >= 1f ? 1f + (SharpenAmount / 100) : 0f, SharpenRadius, SharpenThreshold };
        }
        
        public float[] GetColorSaturationParams()
        {
            float[] cs = new float[ColorKeys.Length];
            for (int i = 0; i < cs.Length; i++)
            {
                // Returns the raw color values in ColorStrings order, without hue weighting.
                cs[i] = GetColorValueByIndex(i);
            }
            return cs;
        }

        public float[] GetSaturationAdjustments()
        {
            float[] saturationAdjustments = new float[360];

            // When every color value is zero, the all-zero array is returned without building any
            // weight tables.
            if (Red == 0 && Orange == 0 && Yellow == 0 && Green == 0 &&
                Aqua == 0 && Blue == 0 && Purple == 0 && Magenta == 0)
                return saturationAdjustments;

            int[] satAdj = new int[] {Red, Orange, Yellow, Green, Aqua, Blue, Purple, Magenta};

            float weight = 0;
            // Only go through the loop if any hue is different than zero.
            for(int i = 0; i < satAdj.Length; i++)
            {
                int curAdj = satAdj[i];
                if (curAdj != 0)
                {
                    float[] weights = BaseHueWeights[i];

                    for (int j = 0; j < HueLutSize; j++)
                    {

                        weight = weights[j];
                        if (weight > 0)
                            saturationAdjustments[j] += weight * (curAdj / 100.0f);
                    }
                }
            }

            return saturationAdjustments;

        }
        #endregion

        #region Overriden methods

        public override void SetDefault()
        {
            // Every tone and color value goes back to 0; sharpen radius and threshold keep nonzero
            // defaults of 1 and 4.
            Brightness =
                Contrast =
                Darks =
                Shadows =
                Magenta =
                Purple =
                Blue =
                Aqua =
                Green =
                Yellow =
                Orange =
                Red = 0;
            SharpenAmount = 0f;
            SharpenRadius = 1f;
            SharpenThreshold = 4f;
            VerticalPerspective = 0;
            HorizontalPerspective = 0;
            Rotation = 0f;
        }

		#endregion

    }
}
