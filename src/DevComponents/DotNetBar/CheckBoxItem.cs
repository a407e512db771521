using System.ComponentModel;
using DevComponents.DotNetBar.Design;

namespace DevComponents.DotNetBar
{
    [Designer(typeof(CheckBoxItemDesigner))]
    public class CheckBoxItem : Component
    {
        /// <summary>
        /// Gets or sets whether a click on the item closes the popup that holds it.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoCollapseOnClick { get; set; } = true;
    }
}
