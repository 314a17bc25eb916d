namespace Quarevel.Forms
{
    /// <summary>
    /// Which host handed the image to the program, if any.
    /// </summary>
    public enum EPluginImportType
    {
        None = 0,
        Photoshop = 1,
        AdobeLightroom = 2, Lr = AdobeLightroom, Lightroom1_4_or_greater = AdobeLightroom,
        LRBatch = 3,
        LightroomDirectTemp = 4,
        C1Edit = 5,
        PhotoflowSharedMemory = 6,
        PluginBatch = 7,
        Aps = 8,
        LightScribe2 = 9,
        LightScribePS = 10,
    }
}
