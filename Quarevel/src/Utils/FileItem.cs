namespace Quarevel.Utils
{
    /// <summary>
    /// A file in a list or combo box: it keeps the full name and shows the name without its folder.
    /// </summary>
    public class FileItem
    {
        public FileItem(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        public override string ToString()
        {
            return FileUtils.GetFileOnly(FileName);
        }
    }
}
