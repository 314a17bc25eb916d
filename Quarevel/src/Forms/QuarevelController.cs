namespace Quarevel.Forms
{
    /// <summary>
    /// Base of the controllers that run one flow of the program (tone mapping, finishing touch)
    /// over an image window and its tool windows.
    /// </summary>
    public abstract class QuarevelController
    {
    }
}
