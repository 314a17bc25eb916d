/*
 * Reads camera metadata out of a flat int array by fixed positions. Pairs of ints become ratios
 * for exposure, aperture and focal length, and single ints give ISO and the XMP offset and length.
 * Runs of ints are unpacked into bytes for the capture time, model text and lens data. The finder
 * above uses Log2ExposureValue to keep one image per exposure step and Timestamp to group shots by
 * time.
 */
using System;
using System.Text;

namespace AldeFen
{
    public class ExifInfo
    {
        /// <summary>
        /// Zero-tick sentinel returned whenever the capture time is absent or can't be parsed;
        /// callers test equality with it.
        /// </summary>
        public static readonly DateTime MissingDateTime = new DateTime(0);


        /// <summary>
        /// Each field runs from its start index up to the next one, so model spans ints 23 to 38
        /// (64 bytes) and time spans ints 39 to 43 (20 bytes).
        /// </summary>
        private const int IndexModel    = 23;
        public const int IndexTime      = 39;
        public const int IndexLens      = 44;

        private int[] buffer;

        public ExifInfo(int[] buffer)
        {
            this.buffer = buffer;
        }

        public double Exposure
        {
            get
            {
                return (double)buffer[0] / (double)buffer[1];
            }
        }

        public double ExposureValue
        {
            get
            {
                int ISO = this.ISO;
                // An ISO of 0 counts as 100. Example: exposure 0.01, ISO 100 and aperture 4 give
                // 0.01 * 100 / 16 = 0.0625, whose log2 is -4; halving the exposure lowers the log
                // by exactly 1.
                if (ISO == 0)
                    ISO = 100;

                return Exposure * ISO / (Aperture * Aperture);
            }
        }

        public double Log2ExposureValue
        {
            get
            {
                return Math.Log(ExposureValue, 2);
            }
        }

        public double Aperture
        {
            get
            {
                // A zero denominator yields 0, which the finder's Aperture > 0 check then rejects.
                return (buffer[3] == 0) ? 0 : (double)buffer[2] / (double)buffer[3];
            }
        }

        public int ISO
        {
            get
            {
                return buffer[5];
            }
        }

        public double FocalLength
        {
            get
            {
                return (buffer[11] == 0) ? 0 : (double)buffer[10] / (double)buffer[11];
            }
        }

        public int EmbeddedXmpOffset
        {
            get
            {
                return buffer[21];
            }
        }

        public int EmbeddedXmpLength
        {
            get
            {
                return buffer[22];
            }
        }        

        public DateTime Timestamp
        {
            get
            {
                byte[] tmp = new byte[20];

                for (int x = IndexTime; x < IndexLens; x++)
                {
                    // Each int adds its four bytes in BitConverter's platform byte order. Only the
                    // first 19 of the 20 bytes are decoded, matching the parse pattern's length.
                    Array.Copy(BitConverter.GetBytes(buffer[x]), 0, tmp, (x - IndexTime) * 4, 4);
                }

                // optimization, since day is non-zero, if we see a \0 for the first byte we know that date is not set
                // and we don't need to copy the rest of the buffer
                if (tmp[0] == 0)
                {
                    return MissingDateTime;
                }

                /// Check if timestamp is invalid
                string date = System.Text.Encoding.ASCII.GetString(tmp, 0, 19);

                if (date.Trim() == "")
                {
                    return MissingDateTime;
                }

                /// Parse Timestamp
                try
                {
                    return DateTime.ParseExact(date,
                                                "yyyy:MM:dd HH:mm:ss",
                                                System.Globalization.CultureInfo.InvariantCulture,
                                                System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                }
                catch (FormatException)
                {
                    // Text that doesn't match the pattern maps to the sentinel instead of
                    // throwing.
                    return MissingDateTime;
                }
            }
        }

        public string Model
        {
            get
            {
                byte[] tmp = new byte[64];

                for (int x = IndexModel; x < IndexTime; x++)
                {
                    Array.Copy(BitConverter.GetBytes(buffer[x]), 0, tmp, (x - IndexModel) * 4, 4);
                }

                // Text ends at the first zero byte; if there is none, all 64 bytes are decoded.
                int i = Array.IndexOf(tmp, (byte)0);
                if (i == -1)
                    i = tmp.Length;

                string model = System.Text.Encoding.ASCII.GetString(tmp, 0, i);

                return model;
            }
        }

        public byte[] LensInfo
        {
            get
            {
                if (buffer != null)
                {
                    byte[] tmp = new byte[64];

                    // Copies ints 44 to 59 into 64 bytes. A zero first byte yields null; otherwise
                    // the raw bytes come back undecoded.
                    for (int x = IndexLens; x < 60; x++)
                    {
                        Array.Copy(BitConverter.GetBytes(buffer[x]), 0, tmp, (x - IndexLens) * 4, 4);
                    }

                    /// if first byte = 0, there is no lens info
                    if (tmp[0] == 0)
                        return null;
                    else
                        return tmp;
                }
                else
                {
                    return null;
                }
            }
        }
        
        public override string ToString()
        {
            // Placeholders are out of argument order: {5} is Log2ExposureValue, while {3} and {4}
            // are model and timestamp.
            return string.Format("Exposure={0:F4} Aperture={1:F2} ISO={2:D} Log2Exposure={5:F4} Model={3} TimeStamp={4}",
                Exposure, Aperture, ISO, Model, Timestamp, Log2ExposureValue);
        }
    }
}
