// Stand-in for the native image libraries' XMP support: the processing settings a saved image
// carries (its method and slider values), written as the program's XMP packet into JPEG and TIFF
// files and read back from them, and a method's settings kept in an .xmp file of their own.
using System;
using System.IO;
using System.Text;
using AldeFen.Processing.Settings;

namespace Quarevel.Engine
{
    public static class XmpOperations
    {
        private static readonly byte[] PacketStart = Encoding.ASCII.GetBytes("<?xpacket begin");
        private static readonly byte[] PacketEnd = Encoding.ASCII.GetBytes("<?xpacket end");

        /// <summary>
        /// The packet for a method and its settings; null when no settings were made (method 0,
        /// which an unprocessed photo has).
        /// </summary>
        internal static byte[] Packet(int method, float[] settings)
        {
            if (method <= 0 || settings == null)
                return null;
            return Encoding.UTF8.GetBytes(XmpSettings.GetXmpPacket(method, settings));
        }

        /// <summary>Where a file's packet lies: its offset and length, or (0, 0).</summary>
        internal static void Find(byte[] file, out int offset, out int length)
        {
            offset = IndexOf(file, PacketStart, 0);
            int end = offset < 0 ? -1 : IndexOf(file, PacketEnd, offset);
            int close = end < 0 ? -1 : IndexOf(file, Encoding.ASCII.GetBytes("?>"), end);
            if (close < 0)
            {
                offset = length = 0;
                return;
            }
            length = close + 2 - offset;
        }

        /// <summary>extract_xmp(file, xmpLen, xmpOffset, xmpBuf): the packet into xmpBuf; its method number.</summary>
        public static object extract_xmp(object[] args)
        {
            int length = (int)args[1], offset = (int)args[2];
            byte[] packet = (byte[])args[3];
            using (FileStream stream = File.OpenRead((string)args[0]))
            {
                stream.Position = offset;
                if (stream.Read(packet, 0, length) != length)
                    return -1;
            }
            return Parse(packet, length, null);
        }

        /// <summary>
        /// get_settings_from_xmp(settingsType, xmpLen, xmp, lensInfo, settings): the packet's slider
        /// values into settings (when given); the method number, or -1.
        /// </summary>
        public static object get_settings_from_xmp(object[] args)
        {
            return Parse((byte[])args[2], (int)args[1], (float[])args[4]);
        }

        /// <summary>write_xmp(filePath, method, settings): the settings as an .xmp file; 1 when written, 0 otherwise.</summary>
        public static object write_xmp(object[] args)
        {
            string path = (string)args[0];
            float[] settings = (float[])args[2];
            if (string.IsNullOrEmpty(path) || settings == null)
                return 0;
            File.WriteAllText(path, XmpSettings.GetXmpPacket((int)args[1], settings), new UTF8Encoding(false));
            XmpSettings.RemoveFromCache(path);
            return 1;
        }

        /// <summary>read_xmp(filePath, method, settings): an .xmp file's values into settings (when given); its method number, or -1.</summary>
        public static object read_xmp(object[] args)
        {
            string path = (string)args[0];
            if (!File.Exists(path))
                return -1;
            byte[] packet = File.ReadAllBytes(path);
            return Parse(packet, packet.Length, (float[])args[2]);
        }

        private static int Parse(byte[] packet, int length, float[] settings)
        {
            try
            {
                return XmpSettings.ParseXmpPacket(Encoding.UTF8.GetString(packet, 0, Math.Min(length, packet.Length)), settings);
            }
            catch (System.Xml.XmlException)
            {
                return -1;
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}
