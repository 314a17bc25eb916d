using Quarevel.Misc;

namespace ZaltaNix
{
    /// <summary>
    /// A skinned control: its artwork follows its kind and colour scheme.
    /// </summary>
    public interface IQuarevelControl
    {
        ECustomControlType ControlType { get; set; }
        ECustomControlColorScheme ColorScheme { get; set; }
    }
}
