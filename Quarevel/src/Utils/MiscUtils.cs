using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Quarevel.Misc;

namespace Quarevel.Utils
{
    /// <summary>
    /// Small helpers shared by the program: tracing, array dumps, text and path conversions, and
    /// a raw memory copy.
    /// </summary>
    public static class MiscUtils
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        #region Tracing

        /// <summary>
        /// Set by the "TracingEnabled" setting. Traces go to the System.Diagnostics trace
        /// listeners that the program's .config names.
        /// </summary>
        public static readonly bool TracingEnabled = RegistryAccess.GetBool(null, "TracingEnabled", false);

        public static void TraceMsg(string format, params object[] args)
        {
            TraceMsg(false, format, args);
        }

        /// <summary>Traces the message, even with tracing off when force is true.</summary>
        public static void TraceMsg(bool force, string format, params object[] args)
        {
            if (TracingEnabled || force)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,10:F3}] {1}", clock.Elapsed.TotalSeconds, Format(format, args)));
        }

        public static void TracePerf(string format, params object[] args)
        {
            TraceMsg("PERF " + Format(format, args));
        }

        /// <summary>Traces the memory the program uses, and the size in KB the step expects to need.</summary>
        public static void TraceMemory(string step, long expectedKB)
        {
            if (TracingEnabled)
                TraceMsg("MEM {0}: managed={1} KB, working set={2} KB, expected={3} KB", step, GC.GetTotalMemory(false) >> 10, Environment.WorkingSet >> 10, expectedKB);
        }

        public static void TraceMemory(string step)
        {
            TraceMemory(step, 0);
        }

        /// <summary>Traces the memory of the process in detail; a full collection runs first when collect is true.</summary>
        public static void TraceMemoryDump(bool collect, string header)
        {
            if (!TracingEnabled)
                return;
            if (collect)
                MemoryManager.ClearMemAddressSpace();
            using (Process process = Process.GetCurrentProcess())
            {
                TraceMsg("{0}\nmanaged={1} KB, working set={2} KB, private={3} KB, virtual={4} KB, collections={5}/{6}/{7}",
                    header, GC.GetTotalMemory(false) >> 10, process.WorkingSet64 >> 10, process.PrivateMemorySize64 >> 10,
                    process.VirtualMemorySize64 >> 10, GC.CollectionCount(0), GC.CollectionCount(1), GC.CollectionCount(2));
            }
        }

        /// <summary>A trace for the developer's debug output.</summary>
        public static void TraceInDebugForm(string format, params object[] args)
        {
            Debug.WriteLine(Format(format, args));
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }

        public static string DumpArray(Array array)
        {
            return array == null ? "null" : DumpArrayRange(array, 0, array.Length);
        }

        public static string DumpArrayRange(Array array, int start, int count)
        {
            if (array == null)
                return "null";
            StringBuilder text = new StringBuilder("[");
            for (int i = start; i < Math.Min(array.Length, start + count); i++)
                text.Append(i > start ? ", " : "").Append(Convert.ToString(array.GetValue(i), CultureInfo.InvariantCulture));
            return text.Append(']').ToString();
        }

        /// <summary>The bytes of the buffer from start on.</summary>
        public static string DumpArrayRange(byte[] array, int start, int count)
        {
            return DumpArrayRange((Array)array, start, count);
        }

        public static string DumpArrayRange(PBuffer buffer, int start, int count)
        {
            if (buffer == null)
                return "null";
            StringBuilder text = new StringBuilder("[");
            for (long i = start; i < Math.Min(buffer.Length, (long)start + count); i++)
                text.Append(i > start ? ", " : "").Append(buffer[i]);
            return text.Append(']').ToString();
        }

        /// <summary>The UTF-16 code of each character, to see what a path really holds.</summary>
        public static string GetUnicodeString(string text)
        {
            if (text == null)
                return "null";
            StringBuilder codes = new StringBuilder();
            foreach (char c in text)
                codes.AppendFormat("\\u{0:X4}", (int)c);
            return codes.ToString();
        }

        #endregion

        #region Text

        public static bool StringIsSet(string text)
        {
            return !string.IsNullOrEmpty(text) && text.Trim().Length > 0;
        }

        /// <summary>An ASCII text stored in a zero-terminated array of 8-bit characters.</summary>
        public static string GetStringFromArrayOfChar8(byte[] chars)
        {
            if (chars == null)
                return string.Empty;
            int length = Array.IndexOf(chars, (byte)0);
            return Encoding.ASCII.GetString(chars, 0, length < 0 ? chars.Length : length);
        }

        /// <summary>
        /// The parts of a version text ("6.2.1") as numbers, four of them, missing or unreadable
        /// parts being 0.
        /// </summary>
        public static int[] GetVersion(string version)
        {
            int[] parts = new int[4];
            string[] texts = (version ?? string.Empty).Trim().Split('.');
            for (int i = 0; i < parts.Length && i < texts.Length; i++)
                int.TryParse(texts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out parts[i]);
            return parts;
        }

        /// <summary>
        /// An EV spacing as the lists show it ("2", "  2/3", "1 1/3") in EV: a whole part and a
        /// fraction, each optional.
        /// </summary>
        public static float DetermineValueEV(string text)
        {
            float value = 0f;
            foreach (string part in text.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fraction = part.Split('/');
                value += fraction.Length == 2
                    ? float.Parse(fraction[0], CultureInfo.InvariantCulture) / float.Parse(fraction[1], CultureInfo.InvariantCulture)
                    : float.Parse(part, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>The file dialog filter for the given lists of extensions (without dot) and their names.</summary>
        public static string GetFilterString(string[][] extensionLists, string[] names)
        {
            string[] filters = new string[extensionLists.Length];
            for (int i = 0; i < extensionLists.Length; i++)
            {
                string patterns = "*." + string.Join(";*.", extensionLists[i]);
                filters[i] = string.Format("{0} ({1})|{1}", names[i], patterns);
            }
            return string.Join("|", filters);
        }

        /// <summary>The description of a deghosting strength (1 to 100), in five steps.</summary>
        public static string GetDeghostingAmountDescriptionLabel(int strength)
        {
            string[] labels = { LocalText.TextCmbTmVeryLow, LocalText.TextCmbTmLow, LocalText.TextCmbTmMediuum, LocalText.TextCmbTmHigh, LocalText.TextCmbTmVeryHigh };
            return labels[Math.Max(0, Math.Min(labels.Length - 1, strength / 20))];
        }

        /// <summary>True when the user interface language is the program's own, English.</summary>
        public static bool IsDefaultCulture
        {
            get { return CultureInfo.CurrentUICulture.Equals(CultureInfo.InvariantCulture) || CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en"; }
        }

        #endregion

        #region Paths and links

        /// <summary>
        /// Replaces a folder that no longer exists by its nearest existing parent; a path with none
        /// becomes null.
        /// </summary>
        public static void EnsurePathValidity(ref string path)
        {
            try
            {
                while (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                    path = Path.GetDirectoryName(path);
            }
            catch (ArgumentException)
            {
                path = null;
            }
            if (string.IsNullOrEmpty(path))
                path = null;
        }

        /// <summary>A link as the logs show it ("&lt;file://...&gt;") as a plain URL.</summary>
        public static string FormattedUrlToUrl(string formattedUrl)
        {
            return formattedUrl.Trim().TrimStart('<').TrimEnd('>').Trim();
        }

        /// <summary>The local path a file URL names; other text is returned unescaped.</summary>
        public static string UrlToPath(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
                return uri.LocalPath;
            return Uri.UnescapeDataString(url);
        }

        public static void OpenUrlInBrowser(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>The page of the program's help folder for the link.</summary>
        public static string GetHelpPath(EHelpLink link)
        {
            return Path.Combine(Path.Combine(RegistryAccess.MainApplicationPath, "Help"), link + ".html");
        }

        #endregion

        /// <summary>Copies count bytes from source to destination; returns destination.</summary>
        public static IntPtr memcpy(IntPtr destination, IntPtr source, UIntPtr count)
        {
            MemoryManager.Copy(source, destination, (long)count.ToUInt64());
            return destination;
        }
    }
}
