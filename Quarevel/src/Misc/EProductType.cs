namespace Quarevel.Misc
{
    /// <summary>
    /// Which product is running: the standalone program or one of its plug-ins.
    /// </summary>
    public enum EProductType
    {
        Standalone = 0, eQuarevelPro = Standalone,
        Plugin = 1, Photoshop = Plugin,
        ToneMappingPlugin = 2, ToneMapping = ToneMappingPlugin, eToneMappingPlugin = ToneMappingPlugin,
    }
}
