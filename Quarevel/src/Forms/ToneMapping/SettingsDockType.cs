/*
 * Three dock choices; None is zero, so it is the default value.
 */
namespace Quarevel.Forms.ToneMapping
{
  public enum SettingsDockType
  {
    None, Left, Right
  }
}
