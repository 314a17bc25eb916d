/*
 * Hands the selected images to an external HDR tone-mapping executable and returns the saved
 * result as the edit output. GetEditingActions counts the selected files into filesCount, which
 * GetSettings and ValidateSettings then read to decide whether to offer the output naming choice.
 * UpdateSettings and ValidateSettings store the user's choices in PluginRegistry, and GetSettings
 * reads them back to preselect options next time. GetTasks bundles all files into one task.
 * StartEditingTask checks the extension, locates the executable, builds the output file name,
 * sends a sequence of commands through a QuarevelClient, and waits for the save.
 */
using PhaseOne.Plugin;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WinForms = System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Resources;
using System.Globalization;
using System.Diagnostics;
using System.Threading;

namespace Quarevel.ExportPlugin
{
    public class ObtaZo : IEditingPlugin, IFileHandlingPlugin, IActionSettings, IVariantProcessing
    {
        /// <summary>
        /// Parsed with System.Version and compared to the executable's ProductVersion. It is also
        /// inserted into the user messages.
        /// </summary>
        private const string MinRequestedVersionPMP = "6.2";
        /// <summary>
        /// Compared case-insensitively against the chosen file name, and appended to each candidate
        /// folder.
        /// </summary>
        private const string AppExeNamePMP = "QuarevelPro.exe";
        /// <summary>
        /// Folder under Program Files that is tried when the stored path is missing or invalid.
        /// </summary>
        private const string AppFolderNamePMP = "QuarevelPro6";

        /// <summary>
        /// Display labels for the format options. ValidateSettings and GetPluginSettings compare
        /// the option ids, not these labels.
        /// </summary>
        private const string jpg = "JPEG";
        private const string tiff8 = "TIFF 8-BIT";
        private const string tiff16 = "TIFF 16-BIT";

        private readonly BitmapImage pluginIcon;
        private readonly PluginAction openInQuarevelPro;
        /// <summary>
        /// Folder of the executable found by the last StartEditingTask. It is written back to
        /// PluginRegistry when it changes.
        /// </summary>
        private string quarevelProPath;
        /// <summary>
        /// Sum of the counts passed to GetEditingActions. GetSettings and ValidateSettings only
        /// handle the naming list when this is above 1, so GetEditingActions must have run on this
        /// instance first.
        /// </summary>
        private int filesCount = 0;

        /// <summary>
        /// Created on the first GetLocalString call and reused afterwards.
        /// </summary>
        private ResourceManager textRessourceManager = null;
        private CultureInfo cultureToUse = null;

        /// <summary>
        /// These three items are rebuilt on every GetSettings call.
        /// </summary>
        private ListItem fileNameList;
        private ListItem fileFormatList;
        private TextItem customSuffix;


        /// <summary>
        /// Loads a bitmap by handing an opened file stream to BitmapImage. File.Open throws if the
        /// path does not exist, so a missing icon fails the constructor.
        /// </summary>
        private BitmapImage getImage(string argPath)
        {
            Stream imageStreamSource = File.Open(argPath, FileMode.Open);
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = imageStreamSource;
            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// Looks up the key in the embedded resource set for cultureToUse and turns literal
        /// backslash-n pairs into real newlines. Any exception yields an empty string. For example,
        /// a missing key makes GetString return null, Replace then throws, and the caller gets an
        /// empty string.
        /// </summary>
        private string GetLocalString(string textKey)
        {
            try
            {
                if (this.textRessourceManager == null)
                {
                    // The resource base name is fixed, so every key is read from one resource set.
                    this.textRessourceManager = new ResourceManager("ObtaZo.PluginDynamicText", this.GetType().Assembly);
                }

                return this.textRessourceManager.GetString(textKey, this.cultureToUse).Replace("\\n", "\n");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Chooses the text culture, initialises PluginRegistry from this assembly, loads the icon,
        /// and builds the single action that both GetOpenWithActions and GetEditingActions return.
        /// </summary>
        public ObtaZo()
        {
            String culture = "en-US";
            // culture is assigned "en-US" just above, so this test is false and the else branch
            // takes the application's current culture.
            if (culture == "fr-FR" || culture == "de-DE" || culture == "ja-JP")
            {
                this.cultureToUse = new CultureInfo(culture);
            }
            else
            {
                this.cultureToUse = WinForms.Application.CurrentCulture;
            }

            // Runs before any PluginRegistry value is read by the methods below.
            PluginRegistry.Initialize(this.GetType().Assembly);

            // The icon is resolved against the process's current directory, not the assembly's
            // folder.
            pluginIcon = getImage(Environment.CurrentDirectory + "/icon.png");
            // The action's label comes from the resources, so an empty string is shown if the key
            // is missing.
            openInQuarevelPro = new PluginAction(GetLocalString("PluginName"), "openInPMPId") { Image = pluginIcon };
        }

        /// <summary>
        /// Puts every selected file into one task with a fresh Guid, so StartEditingTask receives
        /// all the files together.
        /// </summary>
        public IEnumerable<FileHandlingPluginTask> GetTasks(PluginAction argPluginAction, IEnumerable<string> argFiles)
        {
            return new FileHandlingPluginTask[] { new FileHandlingPluginTask(Guid.NewGuid(), argPluginAction, argFiles) };
        }

        /// <summary>
        /// Builds a single settings group: the naming list when more than one file is selected,
        /// then the suffix field, then the format list. Stored PluginRegistry values preselect each
        /// item. For example, OutputFileFormat 2 selects TIFF 16-BIT.
        /// </summary>
        public IEnumerable<ElementsGroup> GetSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues)
        {
            if (filesCount>1)
            {
                fileNameList = new ListItem("file-name", GetLocalString("OutputFileName"), new ListEntry[]
                     {
                        new ListOption("file-name-combined", GetLocalString("OutputFileNameCombined")),
                        new ListOption("file-name-of-first", GetLocalString("OutputFileNameFirstPhoto"))
                    });
                // set selected option
                fileNameList.Value = (ListOption)fileNameList.Entries.ToArray()[PluginRegistry.FileNamingScheme];
            }

            fileFormatList = new ListItem("output-format", GetLocalString("OutputImageFormat"), new ListEntry[]
            {
                new ListOption("output-format-jpeg", jpg),
                new ListOption("output-format-tiff8", tiff8),
                new ListOption("output-format-tiff16", tiff16)
            });

            // set selected option
            fileFormatList.Value = (ListOption)fileFormatList.Entries.ToArray()[PluginRegistry.OutputFileFormat];

            customSuffix = new TextItem("file-name-suffix", GetLocalString("OutputFileNameSuffix"));
            // Prefills the field with the suffix saved by UpdateSettings.
            customSuffix.Value = PluginRegistry.CustomSuffix;

            List<Element> settings = new List<Element>();
            // The naming list was only created above under the same condition, so it is added only
            // then.
            if (filesCount > 1)
            {
                settings.Add(fileNameList);
            }
            settings.Add(customSuffix);            
            settings.Add(fileFormatList);

            return new ElementsGroup[]
            {
                new ElementsGroup("plugin-output-settings", "Quarevel Pro",
                    settings.ToArray())
            };
        }

        /// <summary>
        /// Persists the suffix as soon as it is edited. A non-string value is stored as null. Other
        /// keys are only saved in ValidateSettings. It always returns false.
        /// </summary>
        public bool UpdateSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues, string argUpdatedKey, object argUpdatedValue)
        {
            if (argUpdatedKey == "file-name-suffix")
            {
                PluginRegistry.CustomSuffix = argUpdatedValue as string;
            }
            return false;
        }

        /// <summary>
        /// Maps the chosen option ids back to the numeric indexes that GetSettings uses to
        /// preselect. An unrecognised id leaves the stored value unchanged. It always returns an
        /// empty ValidationResult.
        /// </summary>
        public ValidationResult ValidateSettings(PluginAction argAction, IDictionary<string, object> argSettings)
        {
            if (filesCount > 1)
            {
                // naming scheme
                object fileName;
                if (argSettings.TryGetValue("file-name", out fileName))
                {
                    var fromAdjust = fileName.ToString();
                    // The option value is compared through ToString, so it must render as the
                    // option id.
                    if (fromAdjust == "file-name-combined")
                    {
                        PluginRegistry.FileNamingScheme = 0;
                    }
                    else if (fromAdjust == "file-name-of-first")
                    {
                        PluginRegistry.FileNamingScheme = 1;
                    }
                    else if (fromAdjust == "file-name-custom")
                    {
                        PluginRegistry.FileNamingScheme = 3;
                    }
                }
            }

            // output file format
            object outputFormat;
            if (argSettings.TryGetValue("output-format", out outputFormat))
            {
                var fromAdjust = outputFormat.ToString();
                if (fromAdjust == "output-format-jpeg")
                {
                    PluginRegistry.OutputFileFormat = 0;
                }
                else if (fromAdjust == "output-format-tiff8")
                {
                    PluginRegistry.OutputFileFormat = 1;
                }
                else if (fromAdjust == "output-format-tiff16")
                {
                    PluginRegistry.OutputFileFormat = 2;
                }
            }

            // Set on every validation, whatever options were chosen.
            PluginRegistry.ReimportToC1 = true;
            return new ValidationResult();
        }

        /// <summary>
        /// Returns the same fixed processing defaults for every action: TIFF format, annotations
        /// included, keywords included, and fit scaling.
        /// </summary>
        public IDictionary<string, object> GetProcessingSettingsForAction(PluginAction argAction)
        {
            // Default process settings
            Dictionary<string, object> processSettings = new Dictionary<string, object>()
            {
                {"COSupportedFileFormats", ProcessSettings.COProcessFileFormat.TIFF},
                {"fileFormat", ProcessSettings.COProcessFileFormat.TIFF},
                {"includeAnnotations", true},
                {"includeKeywordsMetadata", ProcessSettings.COProcessMetadataIncludeKeywords.Include},
                {"scaleMethod", ProcessSettings.COProcessScaleMethod.Fit}
            };

            return processSettings;
        }

        /// <summary>
        /// Hides the processing settings for every action, so the user cannot change the defaults
        /// above.
        /// </summary>
        public ProcessingSettingsVisibility GetProcessingSettingsVisibilityForAction(PluginAction argAction)
        {
            return ProcessingSettingsVisibility.Hide;
        }

        /// <summary>
        /// Offers the same single action whatever the info or role.
        /// </summary>
        public IEnumerable<PluginAction> GetOpenWithActions(IDictionary<string, int> argInfo, OpenWithPluginRole argRole)
        {
            return new PluginAction[] { openInQuarevelPro };
        }

        /// <summary>
        /// Returns the common leading part of the two strings, or null when fewer than minSeuilLen
        /// characters match. For example, "IMG_0012" and "IMG_0019" match through len 7, the loop
        /// leaves len at 8, and since 8 &gt; 2 it returns "IMG_001". "AB" and "XY" leave len at 1,
        /// so it returns null.
        /// </summary>
        private string DebutCommun(string fic1, string fic2, int minSeuilLen)
        {
            string commonStart = null;
            int len = 1;
            int maxLen = fic1.Length;
            if (fic2.Length < maxLen)
            {
                maxLen = fic2.Length;
            }

            // len never passes the shorter length, so Substring stays in range. After the loop,
            // len is one past the matched length.
            while (len <= maxLen && fic1.Substring(0, len) == fic2.Substring(0, len))
            {
                len++;
            }

            if (len > minSeuilLen)
            {
                commonStart = fic1.Substring(0, len - 1);
            }
            return commonStart;
        }

        /// <summary>
        /// Builds one name from several. It returns null for a null or empty array, and the name
        /// itself when all entries are equal. Otherwise it joins the differing tails after the
        /// shared prefix, or falls back to "&lt;first&gt;And&lt;n&gt;more".
        /// </summary>
        public string GetCombinedFileName(String [] inputFileNames)
        {
            if (inputFileNames == null)
            {
                return null;
            }
            if (inputFileNames.Length <= 0)
            {
                return null;
            }

            Boolean isSameNames = true;
            for (int elm = 1; elm < inputFileNames.Length; elm++)
            {
                // Any null entry counts as a difference, so the code goes on to the sort.
                if (inputFileNames[elm] == null || inputFileNames[elm - 1] == null || !inputFileNames[elm].Equals(inputFileNames[elm - 1]))
                {
                    isSameNames = false;
                    break;
                }
            }
            if (isSameNames)
            {
                return inputFileNames[0];
            }

            // Sorts the caller's array in place, which decides which name counts as first. Nulls
            // sort to the front and are skipped below.
            Array.Sort(inputFileNames);

            string resultFileName = null;
            string firstFile = null;
            string commonStart = null;
            int maxLen = 0;
            int idx = 0;
            foreach (string prevName in inputFileNames)
            {
                // skip empty files
                if (prevName != null )
                {
                    if (prevName.Length > maxLen)
                    {
                        maxLen = prevName.Length;
                    }
                    // idx counts only non-null names, so firstFile is the first non-null name
                    // after sorting.
                    if (idx == 0)
                    {
                        firstFile = prevName;
                    }
                    else if (idx == 1)
                    {
                        // The second name seeds the prefix, which needs at least two matching
                        // characters.
                        commonStart = DebutCommun(firstFile, prevName, 2);
                    }
                    else if (idx > 1 && commonStart != null)
                    {
                        // Once the prefix is null it stays null, and later names are ignored for
                        // it.
                        commonStart = DebutCommun(commonStart, prevName, 2);
                    }
                    idx++;
                }
            } // for each file names

            idx = 0;
            // Combines only when the longest name exceeds the prefix by fewer than 8 characters.
            // For example, "IMG_0012" and "IMG_0019" give prefix "IMG_001" and maxLen 8, so the
            // result is "IMG_0012_9".
            if (commonStart != null && maxLen - commonStart.Length < 8)
            {
                resultFileName = firstFile;
                foreach (String name in inputFileNames)
                {
                    if (idx > 0)
                    {
                        // Each later name contributes only the part after the shared prefix,
                        // joined with an underscore.
                        resultFileName += "_" + name.Substring(commonStart.Length);
                    }
                    idx++;
                }
            }

            // if we have no common start, let's use the first file
            // or if we have too many files
            if (resultFileName == null || inputFileNames.Length > 7) // show max 7 file number in name
            {
                if (firstFile != null)
                {
                    resultFileName = firstFile + "And" + (inputFileNames.Length - 1).ToString() + "more";
                }
            }

            return resultFileName;
        } // GetCombinedFileName



        /// <summary>
        /// Sums every count in argInfo into filesCount, so values 2 and 1 give 3, then offers the
        /// single action.
        /// </summary>
        public IEnumerable<PluginAction> GetEditingActions(IDictionary<string, int> argInfo)
        {
            filesCount = 0;
            foreach(KeyValuePair<string, int> entry in argInfo)
            {
                // filesCount is reset just above, so repeated calls do not accumulate.
                filesCount += entry.Value;
            }

            return new PluginAction[] { openInQuarevelPro };
        }

        //check if PMP version is 6.2 or higher
        private bool IsValidVersionPMP(string pmpPath)
        {
            bool valid = false;
            if( File.Exists(pmpPath) && Path.GetFileName(pmpPath).ToLower().Equals(AppExeNamePMP.ToLower()))
            {
                var pmpVersion = new Version(FileVersionInfo.GetVersionInfo(pmpPath).ProductVersion);
                var minRequestedVersion = new Version(MinRequestedVersionPMP);
                valid = (pmpVersion.CompareTo(minRequestedVersion) >= 0);
            }
            return valid;
        }

        /// <summary>
        /// Tries the stored folder first, then the Program Files folder. After that it asks the
        /// user to browse until a valid executable is picked. It returns null if the user cancels
        /// the message or closes the file dialog.
        /// </summary>
        private string GetQuarevelClientPath()
        {
            string appPath = null;
            string ppmProcessPath = null;

            //try to get path to client from registry
            ppmProcessPath = PluginRegistry.QuarevelProPath;

            //Is the path valid ?
            appPath = Path.Combine(ppmProcessPath, AppExeNamePMP);

            if (string.IsNullOrEmpty(ppmProcessPath) || !IsValidVersionPMP(appPath))
            {
                // the path is not the expected one --> try to get path to application exe from "Program files"
                ppmProcessPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), AppFolderNamePMP);

                //Is the path valid ?
                appPath = Path.Combine(ppmProcessPath, AppExeNamePMP);

                bool valid = IsValidVersionPMP(appPath);
                if (!valid)
                {
                    //Show Message to user : Quarevel Pro 6.2 is needed
                    DialogResult result;
                    // OK leads on to browsing. Cancel ends the search with null.
                    result = MessageBox.Show(String.Format(GetLocalString("BrowseForPmpMessage"), MinRequestedVersionPMP), GetLocalString("BrowseForPmpTitle"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return null;
                    }

                    while (!valid)
                    {
                        // The file dialog runs on its own STA thread, as WinForms dialogs require.
                        // The lambda writes appPath and result, which are read only after Join
                        // returns.
                        ThreadStart ts = new ThreadStart(() =>
                        {
                            using (OpenFileDialog openFileDialog = new OpenFileDialog())
                            {
                                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                                openFileDialog.Filter = "Executable files (*.exe)|*.exe";
                                openFileDialog.FilterIndex = 0;
                                openFileDialog.RestoreDirectory = false;
                                openFileDialog.Title = "Browse to Quarevel Pro (file QuarevelPro.exe)";

                                if (openFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    appPath = openFileDialog.FileName;
                                }
                                else
                                {
                                    // user has clicked CLOSE button
                                    result = DialogResult.Cancel;
                                }
                            }
                        });
                        Thread t = new Thread(ts);
                        t.SetApartmentState(ApartmentState.STA);
                        t.Start();
                        // Join blocks until the dialog closes, so the checks below see the user's
                        // choice.
                        t.Join();
                        if (result == DialogResult.Cancel)
                        {
                            return null;
                        }
                        // The loop repeats until a valid executable is chosen or the dialog is
                        // closed.
                        valid = IsValidVersionPMP(appPath);
                        if (!valid)
                        {
                            MessageBox.Show(String.Format("The selected file does not seem to be Quarevel Pro version {0} or higher", MinRequestedVersionPMP));
                        }
                    }
                }
            }

            return appPath;
        } // GetQuarevelClientPath



        /// <summary>
        /// Only the first file's extension is checked, and the comparison is case-sensitive, so
        /// ".JPG" is rejected. Each step sends set commands, starts tone mapping on the input
        /// files, and waits for the save. It returns the computed output path, or a single empty
        /// path on cancel or when no executable is found.
        /// </summary>
        public PluginActionImageResult StartEditingTask(FileHandlingPluginTask argPluginTask, ReportProgress argProgress)
        {
            // Check extension
            string ext = Path.GetExtension(argPluginTask.Files.First());
            if (ext != ".jpg" && ext != ".tif" && ext != ".dng" && ext != ".psd")
            {
                throw new PluginException(String.Format("Quarevel Pro doesn't support files with {0} extension", ext));
            }

            // Path to pmp
            string exePath = GetQuarevelClientPath();
            if (string.IsNullOrEmpty(exePath))
            {
                // No executable was found or the user cancelled, so an empty path is returned
                // instead of an exception.
                return new PluginActionImageResult(new string[] { "" });
            }
            quarevelProPath = Path.GetDirectoryName(exePath);
            // Stores the found folder so that the next run finds it without searching.
            if (quarevelProPath != PluginRegistry.QuarevelProPath)
            {
                PluginRegistry.QuarevelProPath = quarevelProPath;
            }

            // create pipe communication
            QuarevelClient iPMPClient;

            // strings to send to Quarevel via Pipe
            // To differentiate these messages from ones sent by PM Batch,
            // the command for C1 contains "-fromClient"
            iPMPClient = new QuarevelClient("QuarevelAutomation", quarevelProPath, "-fromClient");

            //Path to directory where transformed images are saved
            string outputDirectory = argPluginTask.Environment[PluginTaskEnvironmentKey.OutputDirectory];

            // always Save
            bool saveMode = true;
            String finalOutputFileName;
            int outputBitDepth;

            // Get processing Plugin option
            GetPluginSettings(argPluginTask, outputDirectory, out finalOutputFileName, out outputBitDepth);

            List<String> toDelete = new List<String>();
            bool userCanceled = false;

            try
            {
                if (saveMode)
                {
                    // set save options
                    iPMPClient.DoSetCmd("OutputFileName", finalOutputFileName, true);
                    iPMPClient.DoSetCmd("OutputFileBits", outputBitDepth, true);
                    iPMPClient.DoSetCmd("OutputJpegQuality", 100, true);
                    iPMPClient.DoSetCmd("CloseOnSave", "true", true);
                }

                // if we have very few files, we could add each one in the list to delete
                foreach( String file in argPluginTask.Files)
                {
                    toDelete.Add(file);
                }

                // send set(s) of parameters ended with tonemap command
                iPMPClient.DoSetCmd("IsForC1", true, true);
                // tonemap
                iPMPClient.DoSetCmd("InteractiveHDRGeneration", true, true);
                iPMPClient.DoSetCmd("ViewHDRImage", false, true);
                iPMPClient.DoSetCmd("HideMainForm", true, true);
                iPMPClient.SetDestructorSendsQuit(true);
                iPMPClient.DoToneMapCmd(toDelete, true);

                string waitStateName = "ToneMapping";
                if (saveMode)
                {
                    // Blocks until the save completes. A CommandException with the exact message
                    // "CANCEL" marks a user cancel.
                    iPMPClient.DoWaitEventCmd(waitStateName, "Save", true);
                }
            }
            catch (HandleException ex)
            {
                // Communication error
                throw new PhaseOne.Plugin.PluginException(string.Format("Error communicating with Quarevel: {0}", ex.Message));
            }
            catch (CommandException ex)
            {
                // Only the exact text "CANCEL" is treated as a cancel. Any other command error
                // becomes a PluginException.
                if  (ex.Message == "CANCEL")
                {
                    userCanceled = true;
                }
                else
                {
                    throw new PhaseOne.Plugin.PluginException(string.Format("FAIL: {0}", ex.Message));
                }
            }
            // On success, it returns the path computed before the run. This method does not check
            // that the file exists.
            if (saveMode && ! userCanceled)
            {
                string[] outputImageFilePaths;
                outputImageFilePaths = new[] { finalOutputFileName };

                iPMPClient.Dispose();

                return new PluginActionImageResult(outputImageFilePaths);

            }

            // remove temporary files on cancel
            try
            {
                // On cancel, it deletes the input files listed in toDelete. Any error during
                // deletion is ignored so that the cancel still returns normally.
                if (saveMode)
                {
                    foreach (String file in toDelete)
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                }
            }
            catch (Exception )
            {
                // do nothing
            }

            iPMPClient.Dispose();

            // A single empty path signals that no image was produced.
            return new PluginActionImageResult(new string[] { "" });
        }

        /// <summary>
        /// Builds the full output path. The default is the first input's base name in
        /// outputDirectory. A combined or custom name may replace it, then the suffix is added,
        /// then the extension. A numeric counter is inserted if the file already exists.
        /// </summary>
        private void GetPluginSettings(FileHandlingPluginTask argPluginTask, String outputDirectory, 
            out string outputFileName, out int bitDepth )
        {
            string[] files = argPluginTask.Files.ToArray();
            for (int elm = 0; elm < files.Length; elm++)
            {
                // Turns each input into outputDirectory plus its base name, so a combined name is
                // also a full path in that folder.
                files[elm] = Path.Combine(outputDirectory, Path.GetFileNameWithoutExtension(files[elm]));
            }

            outputFileName = Path.Combine(outputDirectory, Path.GetFileNameWithoutExtension(files[0]));
            object fileName;
            string toAdjust;
            if (argPluginTask.Settings.TryGetValue("file-name", out fileName))
            {
                toAdjust = fileName.ToString();
                if (toAdjust == "file-name-combined")
                {
                    // we only retrieve the base file name (for sorted files which have a common start enough)
                    outputFileName = GetCombinedFileName(files);
                }
                else if (toAdjust == "file-name-custom")
                {
                    object customFile;
                    // A custom name is used only when its text is present and not empty. Otherwise
                    // the default name stays.
                    if (argPluginTask.Settings.TryGetValue("file-name-custom-text", out customFile))
                    {
                        String customName = customFile.ToString();
                        if (customName.Length > 0)
                        {
                            outputFileName = Path.Combine(outputDirectory, customName);
                        }
                    }
                }
            }

            object customSuffix;
            if (argPluginTask.Settings.TryGetValue("file-name-suffix", out customSuffix))
            {                    
                 // The suffix goes before the extension. For example, "IMG_0012" with "_hdr"
                 // becomes "IMG_0012_hdr".
                 outputFileName += customSuffix.ToString();
            }

            // JPEG at 8 bits is the default when no format or an unknown format is given.
            bitDepth = 8;
            string outFileExt = ".jpg";
            object outputFormat;
            if (argPluginTask.Settings.TryGetValue("output-format", out outputFormat))
            {
                toAdjust = outputFormat.ToString();
                if (toAdjust == "output-format-tiff8")
                {
                    outFileExt = ".tif";
                    bitDepth = 8;
                }
                else if (toAdjust == "output-format-tiff16")
                {
                    outFileExt = ".tif";
                    bitDepth = 16;
                }
            }

            // Picks the first free counter. For example, if IMG_0012.tif and IMG_0012_1.tif exist,
            // the result is IMG_0012_2.tif.
            if (File.Exists(outputFileName + outFileExt))
            {
                int count = 1;
                string userResultFile;
                while (File.Exists( userResultFile = String.Format("{0}_{1}{2}", outputFileName, count, outFileExt)))
                {
                    count = count + 1;
                }
                outputFileName = userResultFile;
            }
            else
            {
                outputFileName = outputFileName + outFileExt;
            }
        }
    }
}
