namespace Quarevel.Misc
{
    /// <summary>
    /// A help page of the program's help folder; its name is the page's file name.
    /// </summary>
    public enum EHelpLink
    {
        Main,
        NewFeaturesSingleResource,
        HelpDialog_Selection_Brush_Color,
        HelpDialog_Selection_Brush_Grayscale,
        HelpDialog_Selection_Lasso_Color,
        HelpDialog_Selection_Lasso_Grayscale,
    }
}
