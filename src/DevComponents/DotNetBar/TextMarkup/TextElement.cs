/*
 * Measures and draws one run of markup text during a layout pass. Measure sizes the text with the
 * context's current font, stores the size as Bounds at the origin and marks the size valid. Render
 * shifts those bounds by the context offset and skips work outside the clip. It then draws through
 * TextRenderer or GDI+ depending on a shared flag, adds an optional underline and records
 * RenderBounds. Setting Text or TrailingSpace clears IsSizeValid, so Measure must run again.
 */
#region Imports

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.Windows.Forms;

#endregion

namespace DevComponents.DotNetBar.TextMarkup
{
    internal class TextElement : MarkupElement
    {
        private string m_Text = "";
        private bool m_TrailingSpace;
        private bool m_EnablePrefixHandling = true;

        #region Protected/Internal

        #region Measure/Render/Arrange protocol implementation

        public override void Measure(Size availableSize, MarkupDrawContext d)
        {
            StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic);
            stringFormat.FormatFlags = StringFormatFlags.NoWrap;
            // Prefix characters are drawn literally when the context shows hotkeys or prefix
            // handling is off. With Hide, an ampersand marks a hotkey and is not drawn, which also
            // changes the measured width.
            if (d.HotKeyPrefixVisible || !m_EnablePrefixHandling)
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            else
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;

            Size textSize = Size.Empty;
            if (BarUtilities.UseTextRenderer)
            {
                string text = m_Text;
                if(String.IsNullOrEmpty(m_Text))
                    text = "";
                if (m_TrailingSpace)
                    text += " ";

                // This path measures with NoPadding and ignores stringFormat, so the prefix
                // setting above affects only the GDI+ branch.
                textSize = TextRenderer.MeasureText(d.Graphics, text, d.CurrentFont, availableSize, TextFormatFlags.NoPadding);
            }
            else
            {
                // GenericTypographic measurement leaves out trailing spaces, so the trailing
                // space's width is approximated by appending a bar character to the text.
                if (m_TrailingSpace)
                {
                    if (d.CurrentFont.Italic)
                    {
                        // For italic fonts, the text is measured alone and a quarter of a bar's
                        // width, measured with the default format, is added instead.
                        textSize = Size.Ceiling(d.Graphics.MeasureString(m_Text, d.CurrentFont, 0, stringFormat));
                        textSize.Width += (int) (d.Graphics.MeasureString("|", d.CurrentFont).Width/4);
                    }
                    else
                        textSize = Size.Ceiling(d.Graphics.MeasureString(m_Text + "|", d.CurrentFont, 0, stringFormat));
                }
                else
                    textSize = Size.Ceiling(d.Graphics.MeasureString(m_Text, d.CurrentFont, 0, stringFormat));
            }
            stringFormat.Dispose();
            
            // The location stays empty because ArrangeCore does nothing; Render applies the
            // position by adding d.Offset.
            Bounds = new Rectangle(Point.Empty, textSize);
            this.IsSizeValid = true;
        }

        public override void Render(MarkupDrawContext d)
        {
            Rectangle bounds = this.Bounds;
            bounds.Offset(d.Offset);

            // No point rendering if outside of view
            if (!d.ClipRectangle.IsEmpty && !bounds.IntersectsWith(d.ClipRectangle)) return;
            
            StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic);
            stringFormat.FormatFlags = StringFormatFlags.NoWrap;
            if (d.RightToLeft)
                stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            if(d.HotKeyPrefixVisible || !m_EnablePrefixHandling)
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            else
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;

            // Apply cut-off if text extends past the clip rectangle
            if (!d.ClipRectangle.IsEmpty && bounds.Right > d.ClipRectangle.Right)
            {
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                // This narrows the text so its right edge meets the clip edge. For example, X 90
                // with width 40 (Right 130) and clip Right 100 gives width 10. Ellipsis trimming
                // then applies only in the GDI+ branch, since TextRenderer draws at the location
                // alone.
                bounds.Width -= bounds.Right - d.ClipRectangle.Right;
            }

            Graphics g = d.Graphics;
            if (BarUtilities.UseTextRenderer)
            {
                TextRenderer.DrawText(g, m_Text, d.CurrentFont, bounds.Location, d.CurrentForeColor);
            }
            else
            {
                using (SolidBrush solidBrush = new SolidBrush(d.CurrentForeColor))
                    g.DrawString(m_Text, d.CurrentFont, solidBrush, bounds, stringFormat);
            }
            stringFormat.Dispose();

            if ((d.HyperLink && (d.HyperlinkStyle == null || d.HyperlinkStyle.UnderlineStyle != eHyperlinkUnderlineStyle.None)) ||
                d.Underline)
            {
                // Converts the font's cell descent from design units to the font's size unit by
                // scaling with Size over the em height.
                float underLineLevel = d.CurrentFont.FontFamily.GetCellDescent(d.CurrentFont.Style) * d.CurrentFont.Size / d.CurrentFont.FontFamily.GetEmHeight(d.CurrentFont.Style);
                using (Pen pen = new Pen(d.CurrentForeColor, 1))
                {
                    if (d.HyperLink && d.HyperlinkStyle != null && d.HyperlinkStyle.UnderlineStyle == eHyperlinkUnderlineStyle.DashedLine)
                        pen.DashStyle = DashStyle.Dash;
                    // For example, a descent of 3.2 becomes 2.2, so the line is drawn 2.2 units
                    // above the bottom of the bounds.
                    underLineLevel -= 1;
                    SmoothingMode smoothMode = g.SmoothingMode;
                    // The line is drawn with default smoothing, and the caller's mode is restored
                    // afterwards so later drawing is unaffected.
                    g.SmoothingMode = SmoothingMode.Default;
                    g.DrawLine(pen, bounds.X, bounds.Bottom - underLineLevel, bounds.Right, bounds.Bottom - underLineLevel);
                    g.SmoothingMode = smoothMode;
                }
            }

            // RenderBounds holds the offset position and any width trimmed to the clip.
            RenderBounds = bounds;
        }

        protected override void ArrangeCore(Rectangle finalRect, MarkupDrawContext d)
        {
        }

        #endregion

        #endregion

        #region Public

        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
                // Clearing this tells the layout that Bounds is stale until Measure runs again.
                this.IsSizeValid = false;
            }
        }

        /// <summary>
        /// Gets or sets whether to add trailing space to the end of element. 
        /// </summary>
        public bool TrailingSpace
        {
            get { return m_TrailingSpace; }
            set
            {
                m_TrailingSpace = value;
                this.IsSizeValid = false;
            }
        }

        /// <summary>
        /// Gets or sets whether prefix handling is enabled.
        /// </summary>
        public bool EnablePrefixHandling
        {
            get
            {
                return m_EnablePrefixHandling;
            }
            set
            {
                m_EnablePrefixHandling = value;
            }
        }

        #endregion
    }
}
