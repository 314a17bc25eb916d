// Stand-in for the metadata calls of the native image libraries: the name of an ICC profile,
// IPTC keywords, and copying a source photo's metadata into a saved file through exiftool.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Quarevel.Engine
{
    public static class MetadataOperations
    {
        private const int ProfileOther = 1, ProfileSrgb = 9, ProfileProPhoto = 12;

        /// <summary>
        /// get_profile_name(profileLen, profile, name32): the description of an ICC profile into
        /// name32; 9 for an sRGB profile, 12 for ProPhoto, 1 for another, 0 when it has none.
        /// </summary>
        public static object get_profile_name(object[] args)
        {
            int length = (int)args[0];
            byte[] profile = (byte[])args[1], name32 = (byte[])args[2];
            string name = ProfileDescription(profile, Math.Min(length, profile == null ? 0 : profile.Length));
            if (name == null)
                return 0;
            if (name32 != null)
            {
                byte[] bytes = Encoding.ASCII.GetBytes(name);
                Array.Clear(name32, 0, name32.Length);
                Array.Copy(bytes, name32, Math.Min(bytes.Length, name32.Length - 1));
            }
            if (name.IndexOf("sRGB", StringComparison.OrdinalIgnoreCase) >= 0)
                return ProfileSrgb;
            if (name.IndexOf("ProPhoto", StringComparison.OrdinalIgnoreCase) >= 0)
                return ProfileProPhoto;
            return ProfileOther;
        }

        private static string ProfileDescription(byte[] p, int length)
        {
            if (length < 132)
                return null;
            int count = (int)Big32(p, 128);
            for (int i = 0; i < count && 132 + i * 12 + 12 <= length; i++)
            {
                int entry = 132 + i * 12;
                if (Encoding.ASCII.GetString(p, entry, 4) != "desc")
                    continue;
                int offset = (int)Big32(p, entry + 4);
                if (offset + 16 > length)
                    return null;
                string type = Encoding.ASCII.GetString(p, offset, 4);
                if (type == "desc")
                {
                    int n = (int)Math.Min(Big32(p, offset + 8), (uint)(length - offset - 12));
                    return Encoding.ASCII.GetString(p, offset + 12, n).TrimEnd('\0');
                }
                if (type == "mluc" && offset + 28 <= length)
                {
                    int n = (int)Big32(p, offset + 20), start = offset + (int)Big32(p, offset + 24);
                    if (start + n <= length)
                        return Encoding.BigEndianUnicode.GetString(p, start, n).TrimEnd('\0');
                }
                return null;
            }
            return null;
        }

        private static uint Big32(byte[] p, int pos)
        {
            return (uint)((p[pos] << 24) | (p[pos + 1] << 16) | (p[pos + 2] << 8) | p[pos + 3]);
        }

        /// <summary>
        /// wrapMetadata(from, to, exiftoolPath, thumbFile, tempFile, software, embedThumb, removeWB):
        /// copies the metadata of from into to, leaving out what describes the old pixels
        /// (orientation, size, thumbnail) and, with removeWB, the white balance; sets the software
        /// tag and, with embedThumb, the thumbnail. 0 on success.
        /// </summary>
        public static object wrapMetadata(object[] args)
        {
            string from = (string)args[0], to = (string)args[1], exiftool = (string)args[2], thumb = (string)args[3], software = (string)args[5];
            bool embedThumb = (int)args[6] != 0, removeWhiteBalance = (int)args[7] != 0;
            if (string.IsNullOrEmpty(exiftool) || !File.Exists(exiftool))
                exiftool = "exiftool";
            StringBuilder arguments = new StringBuilder("-q -q -m -overwrite_original -TagsFromFile ");
            arguments.AppendFormat("\"{0}\" -all:all --Orientation --ImageWidth --ImageHeight --ExifImageWidth --ExifImageHeight --ThumbnailImage --PreviewImage", from);
            if (removeWhiteBalance)
                arguments.Append(" --WhiteBalance --ColorTemperature --AsShotNeutral --AsShotWhiteXY");
            arguments.AppendFormat(" \"-Software={0}\"", software);
            if (embedThumb && !string.IsNullOrEmpty(thumb) && File.Exists(thumb))
                arguments.AppendFormat(" \"-ThumbnailImage<={0}\"", thumb);
            arguments.AppendFormat(" \"{0}\"", to);
            try
            {
                ProcessStartInfo start = new ProcessStartInfo(exiftool, arguments.ToString()) { UseShellExecute = false, CreateNoWindow = true };
                using (Process process = Process.Start(start))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// add_iptc_keyword(lenIn, iptcIn, lenKeyword, keyword, iptcOut): appends a keyword
        /// (record 2, dataset 25) to an IPTC block, starting an empty block with its record
        /// version; the new length.
        /// </summary>
        public static object add_iptc_keyword(object[] args)
        {
            int lenIn = (int)args[0];
            byte[] iptcIn = (byte[])args[1];
            byte[] keyword = Encoding.GetEncoding(28591).GetBytes((string)args[3]);
            byte[] iptcOut = (byte[])args[4];
            int pos = 0;
            if (lenIn <= 0)
            {
                byte[] version = { 0x1C, 0x02, 0x00, 0x00, 0x02, 0x00, 0x04 };
                if (iptcOut.Length < version.Length + 5 + keyword.Length)
                    return -1;
                version.CopyTo(iptcOut, 0);
                pos = version.Length;
            }
            else
            {
                if (iptcOut.Length < lenIn + 5 + keyword.Length)
                    return -1;
                Array.Copy(iptcIn, iptcOut, lenIn);
                pos = lenIn;
            }
            iptcOut[pos++] = 0x1C;
            iptcOut[pos++] = 0x02;
            iptcOut[pos++] = 25;
            iptcOut[pos++] = (byte)(keyword.Length >> 8);
            iptcOut[pos++] = (byte)keyword.Length;
            keyword.CopyTo(iptcOut, pos);
            return pos + keyword.Length;
        }
    }
}
