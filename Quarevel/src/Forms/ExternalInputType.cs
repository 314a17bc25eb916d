namespace Quarevel.Forms
{
    /// <summary>
    /// How files reached a flow from outside its own dialog.
    /// </summary>
    public enum ExternalInputType
    {
        OPEN_WITH_20PLUS = 0,
        DRAGNDROP = 1,
        FILEDROP = 2,
    }
}
