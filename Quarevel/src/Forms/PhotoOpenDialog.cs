using System.IO;
using System.Windows.Forms;

using Quarevel.Misc;

namespace Quarevel.Forms
{
    /// <summary>
    /// The main window's dialog for choosing photos: several at once, starting in the folder the
    /// user last opened, which it remembers.
    /// </summary>
    public class PhotoOpenDialog
    {
        private const string AllImagesFilter = "Images|*.jpg;*.jpeg;*.tif;*.tiff;*.hdr;*.exr;*.psd;*.png|All files|*.*";

        public string InitialPath { get; set; }

        /// <summary>The filter of the next OpenFiles; the image types when none is set.</summary>
        public string Filter { get; set; }

        public string[] OpenFiles()
        {
            return OpenFiles(null);
        }

        /// <summary>The chosen files, or null when the user cancels.</summary>
        public string[] OpenFiles(IWin32Window owner)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                dialog.Filter = string.IsNullOrEmpty(Filter) ? AllImagesFilter : Filter;
                dialog.InitialDirectory = InitialPath ?? RegistryAccess.LastOpenDirectory;
                Filter = null;
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return null;
                RegistryAccess.LastOpenDirectory = Path.GetDirectoryName(dialog.FileNames[0]);
                return dialog.FileNames;
            }
        }
    }
}
