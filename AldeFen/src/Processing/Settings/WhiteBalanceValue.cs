/*
 * Stores a white balance choice and temperature for each photo of an exposure set, so that one
 * balance can be applied to all under-, normal- or over-exposed shots at once. WhiteBalanceInfos
 * is built from the float array a PhotoProcessor returns from GetDelta. It fills sortedIndex
 * through InteropPM.fClassementCroissant, uses the entry at the middle position as the reference,
 * and gives each photo its EV relative to that reference, an exposure side, its rank and a default
 * WhiteBalanceValue. WhiteBalanceValue keeps its own temperature only for Custom and otherwise
 * reports the preset's enum number. ApplyWhiteBalance later calls SetBalance on the value of each
 * photo whose side is selected.
 */
using System;
using System.Collections.Generic;
using Quarevel.Misc;

namespace AldeFen.Processing.Settings
{
    public class WhiteBalanceValue
    {
        /// <summary>
        /// AsCamera is the starting preset, so the parameterless constructor and this default
        /// agree.
        /// </summary>
        private EWhiteBalance internalWB = EWhiteBalance.AsCamera;
        /// <summary>
        /// Read only while the preset is Custom; for every other preset the Temperature getter
        /// ignores it.
        /// </summary>
        private int internalTemp;
        public EWhiteBalance WhiteBalance
        {
            get { return internalWB; }
            set
            {
                // The preset is stored before Temperature is touched, because the Temperature
                // setter checks it; choosing Custom resets the temperature to 6500 each time, even
                // if the preset was already Custom.
                internalWB = value;
                if (value == EWhiteBalance.Custom)
                    Temperature = 6500;
            }
        }

        public int Temperature
        {
            // For a non-Custom preset the enum's integer value is returned as the temperature, so
            // Temperature always equals (int)WhiteBalance unless the preset is Custom.
            get { return WhiteBalance != EWhiteBalance.Custom ? (int) WhiteBalance : internalTemp; }
            set
            {
                // Outside Custom the given value is discarded and the preset number is copied
                // instead, so a temperature only sticks if WhiteBalance was set to Custom first.
                if (WhiteBalance != EWhiteBalance.Custom)
                    internalTemp = (int) WhiteBalance;
                else
                    internalTemp = value;
            }
        }

        public WhiteBalanceValue(EWhiteBalance wb, int temp)
        {
            SetBalance(wb, temp);
        }

        public WhiteBalanceValue(EWhiteBalance wb)
        {
            SetBalance(wb);
        }

        public WhiteBalanceValue() : this(EWhiteBalance.AsCamera)
        {
            
        }

        /// <summary>
        /// With Custom, the WhiteBalance setter first writes 6500 and newTemp then replaces it;
        /// with any other preset, newTemp is ignored.
        /// </summary>
        public void SetBalance(EWhiteBalance newWB, int newTemp)
        {
            WhiteBalance = newWB;
            if (newWB == EWhiteBalance.Custom)
                Temperature = newTemp;
        }

        /// <summary>
        /// Equivalent to passing 6500, so choosing Custom this way gives a temperature of 6500.
        /// </summary>
        public void SetBalance(EWhiteBalance newWB)
        {
            SetBalance(newWB, 6500);
        }

        public override string ToString()
        {
            // WhiteBalanceValues and WhiteBalanceTexts are parallel arrays matched by index, so a
            // length mismatch throws before any lookup.
            if(WhiteBalanceHelper.WhiteBalanceValues.Length != WhiteBalanceHelper.WhiteBalanceTexts.Length)
                throw new Exception("Assertion failure White Balance texts and values");
            for (int i = 0; i < WhiteBalanceHelper.WhiteBalanceTexts.Length; i++)
            {
                if (WhiteBalance == WhiteBalanceHelper.WhiteBalanceValues[i])
                    return WhiteBalanceHelper.WhiteBalanceTexts[i];
            }
            // When no value matches the preset, the first text is returned.
            return WhiteBalanceHelper.WhiteBalanceTexts[0];
        }

        /// <summary>
        /// Two values with the same non-Custom preset are equal whatever their stored temperatures;
        /// the temperature is compared only when both are Custom.
        /// </summary>
        public override bool Equals(object obj)
        {
            var wb = obj as WhiteBalanceValue;
            return wb != null && WhiteBalance == wb.WhiteBalance
                && (WhiteBalance != EWhiteBalance.Custom || Temperature == wb.Temperature);
        }
    }

    public class WhiteBalanceInfoPerPhoto
    {
        private int index;
        private EEXposureSide side;
        private float valueEV;
        private WhiteBalanceValue wb;

        public int IndexOrderByIncreasingEV
        {
            get { return index; }
            set { index = value; }
        }

        public EEXposureSide ExposureSide
        {
            get { return side; }
            set { side = value; }
        }

        public float ValueEV
        {
            get { return valueEV; }
            set { valueEV = value; }
        }

        public WhiteBalanceValue WhiteBalance
        {
            get { return wb; }
            set { wb = value; }
        }

        public override string ToString()
        {
            return WhiteBalanceHelper.GetHumanReadableEV(ValueEV);
        }

        /// <summary>
        /// Builds three cells: the EV text, the WhiteBalanceValue object itself, and its
        /// temperature, which is left as an empty string for AsCamera and Undefined.
        /// </summary>
        public object[] GetAsDataRow()
        {
            object temp = WhiteBalance.Temperature;
            if (WhiteBalance.WhiteBalance == EWhiteBalance.AsCamera || WhiteBalance.WhiteBalance == EWhiteBalance.Undefined)
                temp = "";
            return new[]{
                WhiteBalanceHelper.GetHumanReadableEV(ValueEV),
                WhiteBalance,
                temp
            };
        }
    }

    public class WhiteBalanceInfos
    {
        public List<WhiteBalanceInfoPerPhoto> photosWB;

        public int Count
        {
            get { return photosWB.Count; }
        }

        /// <summary>
        /// Looks up by rank in increasing EV, not by list position, with a linear scan; returns
        /// null when no photo has that rank.
        /// </summary>
        public WhiteBalanceInfoPerPhoto this[int orderedIndex]
        {
            get
            {
                foreach (var info in photosWB)
                {
                    if (info.IndexOrderByIncreasingEV == orderedIndex)
                        return info;
                }
                return null;
            }
        }

        /// <summary>
        /// Looks up by list position, which follows the order of the delta array; returns null when
        /// the index is out of range.
        /// </summary>
        public WhiteBalanceInfoPerPhoto GetWhiteBalanceForPhoto(int photoIndex)
        {
            if (photoIndex >= 0 && photoIndex < photosWB.Count)
                return photosWB[photoIndex];
            return null;
        }

        public WhiteBalanceInfos(PhotoProcessor srcProcessor)
        {
            float[] delta = srcProcessor.GetDelta();
            int nbFiles = delta.Length;
            int[] sortedIndex = new int[nbFiles];
            InteropPM.fClassementCroissant(nbFiles, delta, sortedIndex);
            // The middle position nbFiles/2 picks index 1 of 3 files and index 2 of 4 files. At
            // least one entry is needed, because sortedIndex[0] would be read even when nbFiles is
            // 0.
            int idRef = sortedIndex[nbFiles/2];
            float refVal = delta[idRef];
            photosWB = new List<WhiteBalanceInfoPerPhoto>(nbFiles);
            for (int i = 0; i < nbFiles; i++)
            {
                // Base-2 log of the ratio to the reference: a delta of 4 against a reference of 1
                // gives +2 EV, and 0.5 gives -1 EV. The reference photo, and any photo with an
                // equal delta, gets 0 and is marked Normal.
                float relativeEV = (float)(Math.Log(delta[i]/refVal, 2));
                EEXposureSide side = EEXposureSide.Normal;
                if (relativeEV < 0)
                    side = EEXposureSide.UnderExposed;
                else if (relativeEV > 0)
                    side = EEXposureSide.OverExposed;
                WhiteBalanceInfoPerPhoto wb = new WhiteBalanceInfoPerPhoto()
                                                  {
                                                      ValueEV = relativeEV,
                                                      ExposureSide = side,
                                                      IndexOrderByIncreasingEV = Array.IndexOf(sortedIndex, i),
                                                      WhiteBalance = new WhiteBalanceValue()
                                                  };
                photosWB.Add(wb);
            }
        }

        /// <summary>
        /// newTemp is kept only when newWB is Custom. Each selected photo's own WhiteBalanceValue
        /// is changed in place, and photos on sides that are not selected keep their values.
        /// </summary>
        public void ApplyWhiteBalance(EWhiteBalance newWB, int newTemp, bool applyToUnder, bool applyToNormal, bool applyToOver)
        {
            foreach (var wb in photosWB)
            {
                if ((applyToUnder && wb.ExposureSide == EEXposureSide.UnderExposed)
                    || (applyToNormal && wb.ExposureSide == EEXposureSide.Normal)
                    || (applyToOver && wb.ExposureSide == EEXposureSide.OverExposed))
                {
                    wb.WhiteBalance.SetBalance(newWB, newTemp);
                }
            }
        }
    }
}
