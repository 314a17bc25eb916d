using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Quarevel.Misc;

namespace Quarevel.Utils
{
    /// <summary>
    /// Shows a help page in a tool window's browser in the colours of the dark scheme.
    /// </summary>
    public static class SchemeHelper
    {
        /// <summary>
        /// Opens the page at path; once it is loaded, its background and text take the dark
        /// scheme's colours. A missing page leaves the browser blank.
        /// </summary>
        public static void BrowseWithDarkSchemeColor(WebBrowser browser, string path)
        {
            browser.DocumentCompleted -= ApplyDarkScheme;
            browser.DocumentCompleted += ApplyDarkScheme;
            if (File.Exists(path))
                browser.Navigate(path);
            else
                browser.DocumentText = string.Empty;
        }

        private static void ApplyDarkScheme(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlDocument document = ((WebBrowser)sender).Document;
            if (document == null || document.Body == null)
                return;
            document.BackColor = QuarevelConstants.ColorBackDark;
            document.ForeColor = QuarevelConstants.ColorForeLight2;
            document.Body.Style = "background-color:" + ColorTranslator.ToHtml(QuarevelConstants.ColorBackDark) +
                ";color:" + ColorTranslator.ToHtml(QuarevelConstants.ColorForeLight2);
        }
    }
}
