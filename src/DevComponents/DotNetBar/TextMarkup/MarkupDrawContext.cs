/*
 * The constructor sets only the graphics, font, fore color and direction. Offset, clip, prefix,
 * hyperlink and underline fields keep their defaults until a caller assigns them. HyperlinkStyle
 * itself starts with a solid underline.
 */
using System.Drawing;

namespace DevComponents.DotNetBar.TextMarkup
{
    /// <summary>
    /// The drawing state handed down the markup tree while it is measured and rendered.
    /// </summary>
    internal class MarkupDrawContext
    {
        public Graphics Graphics;
        public Font CurrentFont;
        public Color CurrentForeColor;
        public Point Offset;
        public Rectangle ClipRectangle;
        public bool RightToLeft;
        public bool HotKeyPrefixVisible;
        public bool HyperLink;
        /// <summary>
        /// Null unless a caller assigns one, because the constructor never creates it.
        /// </summary>
        public HyperlinkStyle HyperlinkStyle;
        public bool Underline;

        public MarkupDrawContext(Graphics g, Font currentFont, Color currentForeColor, bool rightToLeft)
        {
            this.Graphics = g;
            this.CurrentFont = currentFont;
            this.CurrentForeColor = currentForeColor;
            this.RightToLeft = rightToLeft;
        }
    }

    public class HyperlinkStyle
    {
        public eHyperlinkUnderlineStyle UnderlineStyle { get; set; } = eHyperlinkUnderlineStyle.SolidLine;
    }
}
