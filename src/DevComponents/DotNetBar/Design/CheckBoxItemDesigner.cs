/*
 * Design-time support for checkbox items: offers no designer verbs and switches
 * AutoCollapseOnClick off when design-time defaults are applied.
 */
namespace DevComponents.DotNetBar.Design
{
    using System.ComponentModel.Design;
    using System.Windows.Forms;

    public class CheckBoxItemDesigner : BaseItemDesigner
    {
        /// <summary>
        /// Builds a new empty collection on each call, so no verbs are shown.
        /// </summary>
        public override DesignerVerbCollection Verbs =>
            new DesignerVerbCollection();

        protected override void SetDesignTimeDefaults()
        {
            // The as-cast gives null for other component types, which are left unchanged.
            CheckBoxItem component = base.Component as CheckBoxItem;
            if (component != null)
            {
                component.AutoCollapseOnClick = false;
            }
        }
    }
}
