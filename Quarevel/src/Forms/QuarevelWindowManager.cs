using System.Collections.Generic;
using System.Windows.Forms;

namespace Quarevel.Forms
{
    /// <summary>
    /// Keeps the program's floating tool windows with the main window: an attached window is
    /// owned by the main window, so it stays above it and is minimized and restored with it, until
    /// it closes.
    /// </summary>
    public static class QuarevelWindowManager
    {
        private static readonly List<Form> attachedForms = new List<Form>();

        public static void AttachForm(Form form)
        {
            if (form == null || attachedForms.Contains(form))
                return;
            if (form.Owner == null && MainForm.Instance != null && form != MainForm.Instance)
                form.Owner = MainForm.Instance;
            attachedForms.Add(form);
            form.FormClosed += (sender, e) => attachedForms.Remove(form);
        }
    }
}
