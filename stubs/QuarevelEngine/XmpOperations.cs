// Stand-in for the settings-file calls of the native image libraries: a method's parameter
// array written to, and read back from, an .xmp file in the packet form the settings classes use.
using System.IO;
using System.Text;
using AldeFen.Processing.Settings;

namespace Quarevel.Engine
{
    public static class XmpOperations
    {
        /// <summary>
        /// write_xmp(filePath, method, settings): writes the file; 1 when written, 0 otherwise.
        /// </summary>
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

        /// <summary>
        /// read_xmp(filePath, method, settings): the method number the file holds (-1 when it holds
        /// none or can't be read); fills settings when given.
        /// </summary>
        public static object read_xmp(object[] args)
        {
            string path = (string)args[0];
            if (!File.Exists(path))
                return -1;
            try
            {
                return XmpSettings.ParseXmpPacket(File.ReadAllText(path), (float[])args[2]);
            }
            catch (System.Exception e) when (e is System.Xml.XmlException || e is System.FormatException)
            {
                return -1;
            }
        }
    }
}
