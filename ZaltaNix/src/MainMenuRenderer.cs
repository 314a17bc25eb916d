using System.Windows.Forms;

using Quarevel.Misc;

namespace ZaltaNix
{
    /// <summary>
    /// A professional renderer for all menus.
    /// </summary>
    public class MainMenuRenderer : ToolStripProfessionalRenderer
    {
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if (!e.Item.Enabled)
            {
				// Weird - to make the disabled color keep, we first set the "enabled" to true temporarily,
				// before rendering item, then disable it again
				e.Item.Enabled = true;
				e.Item.ForeColor = QuarevelConstants.ColorForeDarkDisabled;
				base.OnRenderItemText(e);
				// Restoring before returning keeps the item disabled for clicks and later renders,
				// since the base call above ran while it was enabled.
				e.Item.Enabled = false;
				return;
            }

            // ForeColor is reassigned on every render, so an item enabled again after being
            // disabled drops the dimmed colour.
            e.Item.ForeColor = QuarevelConstants.ColorForeDark; 

            base.OnRenderItemText(e);
        }

        #region RenderMainItem
        private void RenderMainItem(ToolStripItemRenderEventArgs e)
		{

        }
    	#endregion

    }
}
