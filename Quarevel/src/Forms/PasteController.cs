/*
 * Watches a native window's messages and announces each paste before normal handling.
 */
using System.Windows.Forms;

namespace Quarevel.Forms
{
    class PasteController : NativeWindow
    {
        protected override void WndProc(ref Message m)
        {
            // 0x0302 is the Win32 WM_PASTE message.
            if (m.Msg == 0x0302)
            { 
                MessageBox.Show("Got paste event!");
            }
            base.WndProc(ref m);
        }
    }
}
