using System;
using System.IO;
using Quarevel.Misc;

namespace Quarevel.Utils
{
    /// <summary>
    /// File name helpers, which take both '\' and '/' as folder separators, and the removal of
    /// temporary files.
    /// </summary>
    public static class FileUtils
    {
        private static readonly char[] Separators = { '\\', '/' };

        /// <summary>Extensions of the image files the program reads and writes, lower case.</summary>
        private static readonly string[] ImageExtensions =
        {
            "jpg", "jpeg", "jpe", "tif", "tiff", "png", "bmp", "psd", "hdr", "exr", "pfm", "dng",
            "cr2", "cr3", "crw", "nef", "nrw", "arw", "srf", "sr2", "orf", "rw2", "raf", "pef", "srw", "x3f", "mrw", "kdc", "dcr", "3fr", "erf", "mef", "mos", "raw", "rwl", "iiq",
        };

        /// <summary>The folder the program copies imported photos to; its files are removed after use.</summary>
        private static string ImportTempFolder { get { return Path.Combine(RegistryAccess.TemporaryDirectory, "Import"); } }

        #region Names

        public static string GetFileOnly(string fileName)
        {
            if (fileName == null)
                return null;
            return fileName.Substring(fileName.LastIndexOfAny(Separators) + 1);
        }

        /// <summary>The folder part of the name, without its last separator; empty for a bare name.</summary>
        public static string GetFilePath(string fileName)
        {
            if (fileName == null)
                return null;
            int index = fileName.LastIndexOfAny(Separators);
            return index < 0 ? string.Empty : fileName.Substring(0, index);
        }

        /// <summary>The last folder's name of a folder path, e.g. "b" for "C:\a\b\".</summary>
        public static string GetImmediateFolderName(string folder)
        {
            return GetFileOnly(folder.TrimEnd(Separators));
        }

        public static string GetFileWithoutExt(string fileName)
        {
            return GetFileWithoutExt(fileName, false);
        }

        /// <summary>The name without its extension, with its folder when keepPath is true.</summary>
        public static string GetFileWithoutExt(string fileName, bool keepPath)
        {
            int extension = ExtensionIndex(fileName);
            string name = extension < 0 ? fileName : fileName.Substring(0, extension);
            return keepPath ? name : GetFileOnly(name);
        }

        /// <summary>As GetFileWithoutExt, but only an image file's extension is removed.</summary>
        public static string GetFileWithoutImageExt(string fileName, bool keepPath)
        {
            if (fileName == null)
                return null;
            string name = HasImageExtension(fileName) ? fileName.Substring(0, ExtensionIndex(fileName)) : fileName;
            return keepPath ? name : GetFileOnly(name);
        }

        /// <summary>Puts the suffix before the image extension: "a.jpg" and "_x" give "a_x.jpg".</summary>
        public static string AddSuffixToImage(string fileName, string suffix)
        {
            return HasImageExtension(fileName) ? fileName.Insert(ExtensionIndex(fileName), suffix) : fileName + suffix;
        }

        private static int ExtensionIndex(string fileName)
        {
            int dot = fileName.LastIndexOf('.');
            return dot > fileName.LastIndexOfAny(Separators) + 1 ? dot : -1;
        }

        private static bool HasImageExtension(string fileName)
        {
            int extension = ExtensionIndex(fileName);
            return extension >= 0 && Array.IndexOf(ImageExtensions, fileName.Substring(extension + 1).ToLowerInvariant()) >= 0;
        }

        #endregion

        #region Folders and removal

        /// <summary>True for an existing folder with neither files nor subfolders.</summary>
        public static bool DirectoryIsEmpty(string folder)
        {
            return Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length == 0;
        }

        public static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
        }

        /// <summary>Removes a temporary file or folder; one still in use is left for later.</summary>
        public static void CleanTempFile(string path)
        {
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else if (File.Exists(path))
                    File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>Removes the temporary files, and takes those gone off the registered list when unregister is true.</summary>
        public static void CleanTempFiles(string[] paths, bool unregister)
        {
            foreach (string path in paths)
            {
                CleanTempFile(path);
                if (unregister && !File.Exists(path) && !Directory.Exists(path))
                    RegistryAccess.RemoveTemporaryFile(path);
            }
        }

        /// <summary>
        /// Removes those of the source files that were imported into the program's import folder,
        /// then the folder once empty; other files are left alone.
        /// </summary>
        public static void CleanImportTempFolder(string[] sourceFiles)
        {
            string importFolder = Path.GetFullPath(ImportTempFolder);
            if (sourceFiles == null || !Directory.Exists(importFolder))
                return;
            foreach (string file in sourceFiles)
            {
                if (!string.IsNullOrEmpty(file) && Path.GetFullPath(file).StartsWith(importFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    CleanTempFile(file);
            }
            if (DirectoryIsEmpty(importFolder))
                CleanTempFile(importFolder);
        }

        #endregion
    }
}
