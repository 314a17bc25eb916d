using System.Runtime.InteropServices;

namespace Quarevel.Misc
{
    /// <summary>
    /// The structures and array sizes that InteropPM's calls hand to the image engine.
    /// </summary>
    public static class InteropPMStructs
    {
        /// <summary>Image dimensions a tone-mapping or fusion call works on.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct dim_param_struct
        {
            public int width;
            public int height;
            public int rowStrideIn;
            public int rowStrideOut;
            public int spp;
            public int bpsIn;
            public int bpsOut;
            public int nbProc;
        }

        /// <summary>How a call runs: threads, and the temporary files it may swap to.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct optim_param_struct
        {
            public int nbProc;
            public int readFromDisk;
            public int methodType;
            public string sourceFile;
            public string tempFile0;
            public string tempFile1;
            public string tempFile2;
            public string tempFile3;
            public string tempFile4;
            public string tempFile5;
        }

        /// <summary>Array sizes shared with the engine.</summary>
        public enum IDim
        {
            MAXNIM = 32,
            MAXLUM = 65536,
            MAXLUMd = 65536,
            MAXDIY = 256,
            CNT_STATISTICS = 8,
            CNT_MEDIAN_VALUES = 3,
            MAX_NB_LENS_MATCHES = 16,
            LEN_EXIFBUF = 64,
        }

        public enum LpdmDim
        {
            CNT_IMAGE_DIMENSIONS = 4,
        }

        public enum PreviewData
        {
            CntValues = 4,
        }

        public static class ProcessingParam
        {
            public enum NrParams
            {
                NR_PARAMS_NB = 8,
            }
        }
    }
}
