/*
 * Hosts a WebBrowser that fills the window to show help pages, with dropping, its context menu and
 * its shortcuts turned off. Every constructor chains to the parameterless one so those settings
 * apply. ShowHelp shows the form, optionally owned by another form, navigates to the URL and
 * brings the form to the front.
 */
using System.Drawing;
using System.Windows.Forms;

using ZaltaNix;
using Quarevel.Misc;

using Quarevel.Utils;

namespace Quarevel.Forms.Utils
{
	public partial class HelpBrowserForm : QuarevelForm
	{
		public HelpBrowserForm()
		{
			InitializeComponent();
			this.browser.AllowWebBrowserDrop = false;
			this.browser.IsWebBrowserContextMenuEnabled = false;
			this.browser.WebBrowserShortcutsEnabled = false;
			this.browser.ObjectForScripting = this;
		}

		public HelpBrowserForm(string title)
			: this()
		{
			this.Text = title;
		}

		public HelpBrowserForm(string title, System.Drawing.Size initSize)
			: this(title)
		{
			// Size.Empty keeps the designer's 808 x 550 client size.
			if (initSize != Size.Empty)
			{
				this.browser.Size = this.ClientSize = initSize;
			}
		}

		public void ShowHelp(string url)
		{
			base.Show();
			this.browser.Navigate(url);
			this.BringToFront();
		}

		public void ShowHelp(System.Windows.Forms.Form f, string url)
		{
			this.Show(f);
			this.browser.Navigate(url);
			this.BringToFront();
		}
	}
}
