namespace AldeFen.Processing
{
    /// <summary>
    /// A process that reduces its photo to the processor's size (w, h); its output is not
    /// denoised again.
    /// </summary>
    public class PhotoReducer : PhotoProcessor
    {
        protected override void ProcessPhoto()
        {
            OutputPhoto = InputPhoto.GetResizedImage(new System.Drawing.Size(w, h));
        }
    }
}
