using System.Drawing;

namespace DevComponents.DotNetBar.TextMarkup
{
    /// <summary>
    /// Base of the markup tree: an element measures itself, is arranged by its parent and renders.
    /// </summary>
    internal abstract class MarkupElement
    {
        public Rectangle Bounds { get; set; }

        /// <summary>
        /// The rectangle that the last Render actually drew.
        /// </summary>
        public Rectangle RenderBounds { get; set; }

        public bool IsSizeValid { get; set; }

        public abstract void Measure(Size availableSize, MarkupDrawContext d);

        public abstract void Render(MarkupDrawContext d);

        protected abstract void ArrangeCore(Rectangle finalRect, MarkupDrawContext d);
    }
}
