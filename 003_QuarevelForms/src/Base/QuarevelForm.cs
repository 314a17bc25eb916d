using System.Windows.Forms;

namespace Quarevel.Forms.Base
{
    /// <summary>
    /// Base of the program's skinned forms: each form recolours itself for a dark or a light
    /// background.
    /// </summary>
    public class QuarevelForm : Form
    {
        public virtual void SetDarkBackgroundScheme()
        {
        }

        public virtual void SetLightBackgroundScheme()
        {
        }
    }
}
