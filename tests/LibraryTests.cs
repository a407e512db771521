/*
 * Tests of DotNetBar pieces: PanelX scroll bars and wheel handling, the design-time defaults a
 * CheckBoxItem gets on a design surface, and TextElement measuring, clipping and hot-key prefix
 * drawing. Everything is checked directly on controls, designers and bitmaps created in the test,
 * with no form shown.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.TextMarkup;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void PanelShowsBarsOnlyForLargerContentAndClampsPosition()
    {
        using (PanelX panel = new PanelX { Size = new Size(200, 300), AutoScroll = true })
        {
            // Content 150 wide fits the 200-wide panel, but 1000 high exceeds 300, so only the
            // vertical bar is expected.
            panel.AutoScrollMinSize = new Size(150, 1000);
            Assert.True(panel.VScrollBar.Visible);
            Assert.False(panel.HScrollBar.Visible);
            panel.AutoScrollPosition = new Point(-50, -900);
            // AutoScrollPosition is the negated scroll offset. A request for 900 is clamped to the
            // largest value, content height minus LargeChange; with LargeChange 300 that gives (0,
            // -700). X stays 0 as there is no horizontal bar.
            Assert.Equal(new Point(0, -(1000 - panel.VScrollBar.LargeChange)), panel.AutoScrollPosition);
            Assert.Equal(1000 - panel.VScrollBar.LargeChange, panel.VScrollBar.Value);
        }
    }

    class WheelPanel : PanelX
    {
        /// <summary>
        /// Exposes the protected OnMouseWheel; a delta of -120 is one notch down.
        /// </summary>
        public void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta)); }
    }

    [Fact]
    public void WheelNotchMovesBySmallChange()
    {
        using (WheelPanel panel = new WheelPanel { Size = new Size(200, 300), AutoScroll = true })
        {
            panel.AutoScrollMinSize = new Size(100, 1000);
            panel.Wheel(-120);
            // One notch down scrolls by SmallChange: the position's Y is its negative and the
            // bar's Value equals it. The opposite notch returns to the top.
            Assert.Equal(new Point(0, -panel.VScrollBar.SmallChange), panel.AutoScrollPosition);
            Assert.Equal(panel.VScrollBar.SmallChange, panel.VScrollBar.Value);
            panel.Wheel(120);
            Assert.Equal(Point.Empty, panel.AutoScrollPosition);
        }
    }

    [Fact]
    public void CheckBoxItemOnDesignSurfaceGetsDesignTimeDefaults()
    {
        using (DesignSurface surface = new DesignSurface(typeof(UserControl)))
        {
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            CheckBoxItem item = (CheckBoxItem)host.CreateComponent(typeof(CheckBoxItem));
            // Right after creation the item still holds its property default of true.
            Assert.True(item.AutoCollapseOnClick);
            ((IComponentInitializer)host.GetDesigner(item)).InitializeNewComponent(null);
            // The designer's new-component initialization is expected to switch the value to false
            // and to offer no verbs.
            Assert.False(item.AutoCollapseOnClick);
            Assert.Empty(host.GetDesigner(item).Verbs);
        }
    }

    [Fact]
    public void TextElementMeasuresTrailingSpaceAndCutsAtClip()
    {
        using (Bitmap bitmap = new Bitmap(300, 50))
        using (Graphics g = Graphics.FromImage(bitmap))
        using (Font font = new Font(FontFamily.GenericSansSerif, 12))
        {
            MarkupDrawContext d = new MarkupDrawContext(g, font, Color.Black, false);
            TextElement element = new TextElement { Text = "Hello world" };
            element.Measure(new Size(300, 50), d);
            int width = element.Bounds.Width;
            element.TrailingSpace = true;
            // Changing TrailingSpace must invalidate the size, and the next Measure counts the
            // space, so the width grows.
            Assert.False(element.IsSizeValid);
            element.Measure(new Size(300, 50), d);
            Assert.True(element.Bounds.Width > width);

            d.Offset = new Point(10, 5);
            d.ClipRectangle = new Rectangle(0, 0, 40, 50);
            element.Render(d);
            // With offset (10, 5) and a clip 40 wide, drawing starts at (10, 5) and is cut at x
            // 40. That leaves width 30 and the measured height.
            Assert.Equal(new Rectangle(10, 5, 30, element.Bounds.Height), element.RenderBounds);
        }
    }

    static Bitmap RenderPrefixed(bool prefixHandling, bool prefixVisible)
    {
        // The bitmap is returned undisposed, so the caller owns and disposes it.
        Bitmap bitmap = new Bitmap(100, 30);
        using (Graphics g = Graphics.FromImage(bitmap))
        using (Font font = new Font(FontFamily.GenericSansSerif, 12))
        {
            MarkupDrawContext d = new MarkupDrawContext(g, font, Color.Black, false) { HotKeyPrefixVisible = prefixVisible };
            TextElement element = new TextElement { Text = "&File", EnablePrefixHandling = prefixHandling };
            element.Measure(new Size(100, 30), d);
            element.Render(d);
        }
        return bitmap;
    }

    [Fact]
    public void TextElementWithoutPrefixHandlingDrawsThePrefixAsItMeasuresIt()
    {
        // Compares every pixel of a render with prefix handling on and the prefix visible against
        // one with handling off and the prefix hidden; any difference fails.
        using (Bitmap shown = RenderPrefixed(true, true))
        using (Bitmap unhandled = RenderPrefixed(false, false))
            for (int x = 0; x < shown.Width; x++)
                for (int y = 0; y < shown.Height; y++)
                    Assert.Equal(shown.GetPixel(x, y), unhandled.GetPixel(x, y));
    }
}
