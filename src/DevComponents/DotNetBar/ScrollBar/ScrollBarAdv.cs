using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eScrollBarAppearance
    {
        Default,
        ApplicationScroll
    }
}

namespace DevComponents.DotNetBar.ScrollBar
{
    public class VScrollBarAdv : VScrollBar
    {
        public eScrollBarAppearance Appearance { get; set; }

        /// <summary>
        /// Raises Scroll with the current and the new value, then moves the bar to the new value.
        /// </summary>
        public void DoScroll(int newValue, ScrollEventType type)
        {
            OnScroll(new ScrollEventArgs(type, this.Value, newValue, ScrollOrientation.VerticalScroll));
            this.Value = newValue;
        }
    }

    public class HScrollBarAdv : HScrollBar
    {
        public eScrollBarAppearance Appearance { get; set; }
    }
}
