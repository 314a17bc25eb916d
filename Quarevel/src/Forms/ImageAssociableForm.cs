namespace Quarevel.Forms
{
    /// <summary>
    /// A tool window that shows something of one image window (its info, its embedded settings).
    /// </summary>
    public class ImageAssociableForm : QuarevelForm
    {
        protected DisplayableImageForm associatedForm;

        public ImageAssociableForm()
        {
        }

        public ImageAssociableForm(DisplayableImageForm associatedForm)
        {
            this.associatedForm = associatedForm;
        }
    }
}
