// Stands in for the catalogue host's plug-in API (PhaseOne.Plugin), only what the export plug-in uses.

namespace PhaseOne.Plugin
{
    public static class ProcessSettings
    {
        public enum COProcessFileFormat
        {
            TIFF,
        }

        public enum COProcessMetadataIncludeKeywords
        {
            Include,
        }

        public enum COProcessScaleMethod
        {
            Fit,
        }
    }
}
