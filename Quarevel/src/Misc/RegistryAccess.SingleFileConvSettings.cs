using System;

namespace Quarevel.Misc
{
    public static partial class RegistryAccess
    {
        /// <summary>
        /// The choices of the single-file conversion window, kept from one run to the next.
        /// </summary>
        public static class SingleFileConvSettings
        {
            private const string Section = "SingleFileConversion";

            public static string SourcePath { get { return GetString(Section, "SourcePath", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)); } set { SetString(Section, "SourcePath", value); } }
            public static string DestinationPath { get { return GetString(Section, "DestinationPath", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)); } set { SetString(Section, "DestinationPath", value); } }

            /// <summary>Index of the output format of tone mapping, plus one.</summary>
            public static int ToneMapOutputFormat { get { return GetInt(Section, "ToneMapOutputFormat", 1); } set { SetInt(Section, "ToneMapOutputFormat", value); } }

            /// <summary>Index of the output format of raw conversion, plus one.</summary>
            public static int ConvertRAWOutputFormat { get { return GetInt(Section, "ConvertRAWOutputFormat", 1); } set { SetInt(Section, "ConvertRAWOutputFormat", value); } }
            public static int JpegQuality { get { return GetInt(Section, "JpegQuality", 95); } set { SetInt(Section, "JpegQuality", value); } }
        }
    }
}
