/*
 * Three image layouts; Centered is zero, so it is the enum's default value.
 */
namespace Quarevel.Forms.CustomizedTitleBars
{
  public enum ImageSizeMode
  {
    Centered, Stretched, Tiled
  }
}
