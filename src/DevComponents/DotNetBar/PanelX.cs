/*
 * PanelX is a UserControl that draws a themed background and scrolls with its own vertical and
 * horizontal scroll bars plus a corner filler control. Scroll state lives in _AutoScrollPosition,
 * whose offsets are zero or negative, and in _AutoScrollMinSize. UpdateScrollBars decides which
 * bars show and sets their ranges, and RepositionScrollBars then lays them out. Bar Scroll events
 * and the AutoScrollPosition setter move the view, either by shifting window pixels with
 * ScrollWindowEx (FastScrolling) or by invalidating. The colour properties feed UpdateColors,
 * which recomputes FColor1–FColor4, drops the cached background bitmap and restyles the bars.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using DevComponents.DotNetBar.ScrollBar;

namespace DevComponents.DotNetBar
{
    public class PanelX : UserControl
    {
        #region Structures

        /// <summary>
        /// Matches the Win32 RECT layout of four ints in declaration order, so it can be passed by
        /// ref to ScrollWindowEx.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public RECT(int left, int top, int right, int bottom) { this.left = left; this.top = top; this.right = right; this.bottom = bottom; }
            public RECT(Rectangle r) { this.left = r.Left; this.top = r.Top; this.right = r.Right; this.bottom = r.Bottom; }
            /// <summary>
            /// Converts width and height to right and bottom edges, e.g. (10, 20, 100, 50) gives
            /// right 110 and bottom 70.
            /// </summary>
            public static RECT FromXYWH(int x, int y, int width, int height) { return new RECT(x, y, x + width, y + height); }

            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Both bars and the corner must be created before the two colour properties are set,
        /// because each setter runs UpdateColors and then UpdateScrollStyle, which writes to
        /// _HScrollBar, _VScrollBar and _ScrollCorner.
        /// </summary>
        public PanelX()
        {
            _VScrollBar = new VScrollBarAdv();
            _VScrollBar.Width = SystemInformation.VerticalScrollBarWidth;
            _VScrollBar.Cursor = Cursors.Default;
            this.Controls.Add(_VScrollBar);
            _VScrollBar.Scroll += new ScrollEventHandler(VScrollBarScroll);
            _VScrollBar.CreateControl();

            _HScrollBar = new HScrollBarAdv();
            _HScrollBar.Height = SystemInformation.HorizontalScrollBarHeight;
            _HScrollBar.Cursor = Cursors.Default;
            this.Controls.Add(_HScrollBar);
            _HScrollBar.Scroll += new ScrollEventHandler(HScrollBarScroll);
            _HScrollBar.CreateControl();

            _ScrollCorner = new Control();
            this.Controls.Add(_ScrollCorner);
            _ScrollCorner.CreateControl();

            this.ColorSchemeStyle = eDotNetBarStyle.Office2003;
            this.Office2007ColorTable = DevComponents.DotNetBar.Rendering.eOffice2007ColorScheme.Blue;

            // ResizeRedraw repaints on every size change, which PaintThemed relies on to rebuild
            // its cache at the new size.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        #endregion

        #region Implementation

        private Rendering.eOffice2007ColorScheme FOffice2007ColorTable;
        private eDotNetBarStyle m_ColorSchemeStyle = eDotNetBarStyle.Office2003;
        private VScrollBarAdv _VScrollBar;
        private HScrollBarAdv _HScrollBar;
        private Control _ScrollCorner;
        private bool _AutoScroll;
        /// <summary>
        /// Holds the scroll offset as negated bar values, e.g. a vertical bar value of 250 is
        /// stored as Y = -250.
        /// </summary>
        private Point _AutoScrollPosition = Point.Empty;
        private Size _AutoScrollMinSize = Size.Empty;
        private Bitmap m_ThemeCachedBitmap;
        /// <summary>
        /// FColor1 and FColor2 are the top gradient, and also the solid fill and corner colour.
        /// FColor3 and FColor4 are the lower gradient. Only the Office2007/2010 branch of
        /// UpdateColors assigns FColor3 and FColor4.
        /// </summary>
        protected Color FColor1, FColor2, FColor3, FColor4;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int ScrollWindowEx(IntPtr hWnd, int nXAmount, int nYAmount, IntPtr rectScrollRegion, ref RECT rectClip, IntPtr hrgnUpdate, ref RECT prcUpdate, int flags);

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public VScrollBarAdv VScrollBar
        {
            get { return _VScrollBar; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HScrollBarAdv HScrollBar
        {
            get { return _HScrollBar; }
        }

        /// <summary>
        /// The setter only reacts to a real change. Turning it off hides both bars and the corner.
        /// </summary>
        [Browsable(true), DefaultValue(false)]
        public bool AutoScroll
        {
            get { return _AutoScroll; }
            set
            {
                if (_AutoScroll != value)
                {
                    _AutoScroll = value;
                    UpdateScrollBars();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size AutoScrollMinSize
        {
            get { return _AutoScrollMinSize; }
            // Every assignment recomputes the bars, even if the size is unchanged.
            set { _AutoScrollMinSize = value; UpdateScrollBars(); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Point AutoScrollPosition
        {
            get { return _AutoScrollPosition; }
            set
            {
                // Clamps the offset into the bar's range. With Maximum 1000, LargeChange 300 and
                // Minimum 0, an X of -900 becomes -max(min(900, 700), 0) = -700. A hidden bar
                // forces the offset on that axis to 0.
                if (!_HScrollBar.Visible) value.X = 0; else value.X = -Math.Max(Math.Min(-value.X, (_HScrollBar.Maximum - _HScrollBar.LargeChange)), _HScrollBar.Minimum);
                if (!_VScrollBar.Visible) value.Y = 0; else value.Y = -Math.Max(Math.Min(-value.Y, (_VScrollBar.Maximum - _VScrollBar.LargeChange)), _VScrollBar.Minimum);
                // When AutoScroll is off, the clamped value is only stored. The bars and the
                // window are not touched.
                if (_AutoScrollPosition != value)
                {
                    _AutoScrollPosition = value;
                    if (_AutoScroll)
                    {
                        int deltax = 0, deltay = 0;
                        if (_VScrollBar.Visible && _VScrollBar.Value != -_AutoScrollPosition.Y)
                        {
                            // The delta is the old bar value minus the new one. Moving from 200 to
                            // 700 gives -500, which ScrollWindowEx uses to shift the existing
                            // pixels up by 500.
                            deltay = _VScrollBar.Value - (-_AutoScrollPosition.Y);
                            _VScrollBar.Value = -_AutoScrollPosition.Y;
                        }
                        if (_HScrollBar.Visible && _HScrollBar.Value != -_AutoScrollPosition.X)
                        {
                            deltax = _HScrollBar.Value - (-_AutoScrollPosition.X);
                            _HScrollBar.Value = -_AutoScrollPosition.X;
                        }
                        // Only the area uncovered by the pixel shift needs repainting in fast
                        // mode. Otherwise the whole control is invalidated.
                        if (this.FastScrolling) ScrollWindow(deltax, deltay);
                        else this.Invalidate();
                    }
                }
            }
        }

        [Browsable(true), DefaultValue(DevComponents.DotNetBar.Rendering.eOffice2007ColorScheme.Blue), Category("Appearance"), Description("Indicates the Office 2007 Renderer global Color Table.")]
        public DevComponents.DotNetBar.Rendering.eOffice2007ColorScheme Office2007ColorTable
        {
            get
            {
                return FOffice2007ColorTable;
            }
            set
            {
                // UpdateColors runs on every assignment, even when the value is unchanged.
                FOffice2007ColorTable = value;
                UpdateColors();
            }
        }

        [Browsable(true), DefaultValue(eDotNetBarStyle.Office2003), Description("Gets or sets color scheme style."), Category("Appearance")]
        public eDotNetBarStyle ColorSchemeStyle
        {
            get
            {
                return m_ColorSchemeStyle;
            }
            set
            {
                m_ColorSchemeStyle = value;
                UpdateColors();
            }
        }

        /// <summary>
        /// Switches both scrolling and painting: the window bits are shifted instead of
        /// invalidated, and OnPaint does a solid fill instead of using the cached themed bitmap.
        /// </summary>
        bool FFastScrolling = false;
        [Browsable(true), DefaultValue(false), Category("Behavior")]
        public bool FastScrolling
        {
            get
            {
                return FFastScrolling;
            }
            set
            {
                FFastScrolling = value;
            }
        }

        /// <summary>
        /// Any style not matched below keeps the AppWorkspace default. Any colour table not listed
        /// keeps the previous FColor3 and FColor4. The cache is disposed first so the next paint
        /// rebuilds it with the new colours.
        /// </summary>
        private void UpdateColors()
        {
            DisposeThemeCachedBitmap();
            FColor1 = SystemColors.AppWorkspace;
            FColor2 = FColor1;
            switch (this.ColorSchemeStyle)
            {
                case eDotNetBarStyle.Office2003:
                    FColor1 = Color.FromArgb(144, 154, 174);
                    FColor2 = FColor1;
                    break;
                case eDotNetBarStyle.Office2007:
                case eDotNetBarStyle.Office2010:
                    switch (Office2007ColorTable)
                    {
                        case Rendering.eOffice2007ColorScheme.Black:
                            FColor1 = Color.FromArgb(80, 80, 80);
                            FColor2 = Color.FromArgb(72, 72, 72);
                            FColor3 = FColor2;
                            FColor4 = Color.FromArgb(10, 10, 10);
                            break;
                        case Rendering.eOffice2007ColorScheme.Blue:
                            FColor1 = Color.FromArgb(164, 194, 234);
                            FColor2 = Color.FromArgb(136, 170, 214);
                            FColor3 = FColor2;
                            FColor4 = Color.FromArgb(87, 127, 177);
                            break;
                        case Rendering.eOffice2007ColorScheme.Silver:
                            FColor1 = Color.FromArgb(200, 201, 202);
                            FColor2 = FColor1;
                            FColor3 = FColor2;
                            FColor4 = Color.FromArgb(156, 160, 167);
                            break;
                        case Rendering.eOffice2007ColorScheme.VistaGlass:
                            FColor1 = Color.FromArgb(80, 80, 80);
                            FColor2 = Color.FromArgb(72, 72, 72);
                            FColor3 = FColor2;
                            FColor4 = Color.FromArgb(10, 10, 10);
                            break;
                    }
                    break;
            }
            // Refresh repaints at once with the new colours. UpdateScrollStyle then passes FColor1
            // to the corner control.
            Refresh();
            UpdateScrollStyle();
        }

        private void UpdateScrollStyle()
        {
            eScrollBarAppearance appearance = eScrollBarAppearance.Default;
            // Only Office2007 gets the ApplicationScroll look. Office2010 shares the Office2007
            // colours but keeps the Default bar appearance.
            if (this.ColorSchemeStyle == eDotNetBarStyle.Office2007)
            {
                appearance = eScrollBarAppearance.ApplicationScroll;
            }

            _HScrollBar.Appearance = appearance;
            _VScrollBar.Appearance = appearance;
            _ScrollCorner.BackColor = FColor1;
        }

        /// <summary>
        /// Copies the pixels into a new bitmap that does not depend on the source. GDI+ needs the
        /// stream behind a stream-loaded Bitmap to stay open for that bitmap's lifetime, and
        /// GetBitmap closes its stream.
        /// </summary>
        private Bitmap CloneBitmap(System.Drawing.Image source)
        {
            Bitmap newImage = new Bitmap(source.Width, source.Height);
            using (Graphics g = Graphics.FromImage(newImage))
            {
                g.DrawImageUnscaled(source, 0, 0);
            }
            return newImage;
        }

        private Bitmap GetBitmap(string resource)
        {
            // The resource name is the given file name prefixed with the DevComponents.DotNetBar
            // namespace. The caller owns and must dispose the returned copy.
            using (System.IO.Stream stream = typeof(PanelX).Assembly.GetManifestResourceStream("DevComponents.DotNetBar." + resource))
            using (Bitmap image = new Bitmap(stream))
            {
                return CloneBitmap(image);
            }
        }

        private void PaintThemed(PaintEventArgs e)
        {
            // The background is rendered once into m_ThemeCachedBitmap and reused until the client
            // size changes or UpdateColors discards it.
            if (m_ThemeCachedBitmap == null || m_ThemeCachedBitmap.Size != this.ClientRectangle.Size)
            {
                DisposeThemeCachedBitmap();
                // Creating the bitmap from e.Graphics gives it the same resolution as the target
                // surface.
                m_ThemeCachedBitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, e.Graphics);
                // Create a graphics object that paints on the cached bitmap
                using (Graphics g = Graphics.FromImage(m_ThemeCachedBitmap))
                {
                    if (this.ColorSchemeStyle == eDotNetBarStyle.Office2007)
                    {
                        // The lower band starts at y = 157 and the upper band is 158 tall, so the
                        // two gradients overlap by one row. On controls 157 pixels tall or less,
                        // the lower band has no height and is skipped.
                        Rectangle r = new Rectangle(0, 157, this.ClientRectangle.Width, this.ClientRectangle.Height - 157);
                        // Background 
                        if (r.Width > 0 && r.Height > 0)
                        {
                            using (LinearGradientBrush b = new LinearGradientBrush(r, FColor3, FColor4, 90))
                            {
                                g.FillRectangle(b, r);
                            }
                        }

                        r = new Rectangle(0, 0, this.ClientRectangle.Width, 158);
                        if (r.Width > 0 && r.Height > 0)
                        {
                            using (LinearGradientBrush b = new LinearGradientBrush(r, FColor1, FColor2, 90))
                            {
                                g.FillRectangle(b, r);
                            }
                        }

                        // Only the Blue and Black tables have an overlay image. Other tables show
                        // just the two gradients.
                        string image = "";
                        switch (Office2007ColorTable)
                        {
                            case DevComponents.DotNetBar.Rendering.eOffice2007ColorScheme.Blue:
                                image = "blue_background.png";
                                break;
                            case DevComponents.DotNetBar.Rendering.eOffice2007ColorScheme.Black:
                                image = "black_background.png";
                                break;
                        }
                        if (image != "")
                            using (Bitmap bmp = GetBitmap(image))
                            {
                                g.DrawImageUnscaled(bmp, 0, 0);
                            }
                    }
                    else
                    {
                        // Every style except Office2007, including Office2010, gets a flat FColor1
                        // fill.
                        using (SolidBrush b = new SolidBrush(FColor1))
                            g.FillRectangle(b, this.ClientRectangle);
                    }
                }
            }
            // Draw cached bitmap
            e.Graphics.DrawImage(m_ThemeCachedBitmap, 0, 0, m_ThemeCachedBitmap.Width, m_ThemeCachedBitmap.Height);
        }

        private void DisposeThemeCachedBitmap()
        {
            if (this.m_ThemeCachedBitmap != null)
            {
                m_ThemeCachedBitmap.Dispose();
                m_ThemeCachedBitmap = null;
            }
        }

        /// <summary>
        /// Each bar appears only when the minimum content size exceeds the client size on its axis.
        /// Maximum is the content size and LargeChange is the visible size, so the largest
        /// reachable offset is content minus client. For example, a 1000 content height in a 400
        /// client gives up to 600.
        /// </summary>
        private void UpdateScrollBars()
        {
            if (!_AutoScroll)
            {
                _VScrollBar.Visible = false;
                _HScrollBar.Visible = false;
                _ScrollCorner.Visible = false;
                return;
            }
            Rectangle clientRect = this.ClientRectangle;
            Size lcs = _AutoScrollMinSize;

            if (lcs.Height > clientRect.Height)
            {
                _VScrollBar.Visible = true;
                if (_VScrollBar.Minimum != 0) _VScrollBar.Minimum = 0;
                // LargeChange is left alone while the client height is 0.
                if (_VScrollBar.LargeChange != clientRect.Height && clientRect.Height > 0)
                    _VScrollBar.LargeChange = clientRect.Height;
                _VScrollBar.SmallChange = 100;
                if (_VScrollBar.Maximum != _AutoScrollMinSize.Height) _VScrollBar.Maximum = _AutoScrollMinSize.Height;
                if (_VScrollBar.Value != -_AutoScrollPosition.Y)
                {
                    // The bar value is the magnitude of the stored offset, capped at Maximum.
                    _VScrollBar.Value = Math.Min(_VScrollBar.Maximum, Math.Abs(_AutoScrollPosition.Y));
                }
            }
            else _VScrollBar.Visible = false;

            if (lcs.Width > clientRect.Width)
            {
                _HScrollBar.Visible = true;
                if (_HScrollBar.Minimum != 0) _HScrollBar.Minimum = 0;
                if (_HScrollBar.LargeChange != clientRect.Width && clientRect.Width > 0)
                    _HScrollBar.LargeChange = clientRect.Width;
                if (_HScrollBar.Maximum != _AutoScrollMinSize.Width) _HScrollBar.Maximum = _AutoScrollMinSize.Width;
                if (_HScrollBar.Value != -_AutoScrollPosition.X)
                {
                    _HScrollBar.Value = Math.Min(_HScrollBar.Maximum, Math.Abs(_AutoScrollPosition.X));
                }
                _HScrollBar.SmallChange = 100;
            }
            else _HScrollBar.Visible = false;

            // Style is applied before layout. RepositionScrollBars reads each bar's Visible flag
            // as set above.
            UpdateScrollStyle();
            RepositionScrollBars();
        }

        private void VScrollBarScroll(object sender, ScrollEventArgs e)
        {
            // The stored offset is the negated new value. The delta is taken before storing it,
            // e.g. old Y = -100 and NewValue 250 give -150, which moves the content up by 150.
            if (_AutoScrollPosition.Y != -e.NewValue)
            {
                int delta = -e.NewValue - _AutoScrollPosition.Y;
                this._AutoScrollPosition.Y = -e.NewValue;
                // OnScroll is raised after the offset is updated and before the repaint, so
                // handlers read the new AutoScrollPosition.
                OnScroll(e);
                if (this.FastScrolling)
                    ScrollWindow(0, delta);
                else this.Invalidate();
            }
        }

        private void HScrollBarScroll(object sender, ScrollEventArgs e)
        {
            // Same as the vertical handler, on the X axis.
            if (_AutoScrollPosition.X != -e.NewValue)
            {
                int delta = -e.NewValue - _AutoScrollPosition.X;
                this._AutoScrollPosition.X = -e.NewValue;
                OnScroll(e);
                if (this.FastScrolling)
                    ScrollWindow(delta, 0);
                else this.Invalidate();
            }
        }

        /// <summary>
        /// The clip rectangle and the update rectangle are both the whole client area. The update
        /// rectangle is filled in by the call and then ignored. A zero scroll-region pointer makes
        /// the whole client area move.
        /// </summary>
        private void ScrollWindow(int xAmount, int yAmount)
        {
            Rectangle clientRect = this.ClientRectangle;
            RECT r = RECT.FromXYWH(clientRect.X, clientRect.Y, clientRect.Width, clientRect.Height);
            RECT cr = RECT.FromXYWH(clientRect.X, clientRect.Y, clientRect.Width, clientRect.Height);
            ScrollWindowEx(this.Handle, xAmount, yAmount, IntPtr.Zero, ref r, IntPtr.Zero, ref cr, 2 | 4);
        }

        /// <summary>
        /// Each bar sits one pixel past the client edge and is shortened by the other bar's size
        /// minus one. In a 300x200 client with 17-pixel bars, the horizontal bar gets (0, 184, 284,
        /// 17), the vertical bar gets (284, 0, 17, 184), and the corner goes at (284, 184).
        /// </summary>
        private void RepositionScrollBars()
        {
            Rectangle clientRect = this.ClientRectangle;

            if (_HScrollBar.Visible)
            {
                int w = clientRect.Width;
                if (_VScrollBar.Visible) w -= _VScrollBar.Width - 1;
                _HScrollBar.Bounds = new Rectangle(clientRect.X, clientRect.Bottom - _HScrollBar.Height + 1, w, _HScrollBar.Height);
            }

            if (_VScrollBar.Visible)
            {
                int h = clientRect.Height;
                if (_HScrollBar.Visible) h -= _HScrollBar.Height - 1;
                _VScrollBar.Bounds = new Rectangle(clientRect.Right - _VScrollBar.Width + 1, clientRect.Y, _VScrollBar.Width, h);
            }

            // _ScrollCorner fills the square left uncovered where the two bars meet. It is shown
            // only when both bars are visible.
            if (_VScrollBar.Visible && _HScrollBar.Visible)
            {
                _ScrollCorner.Visible = true;
                _ScrollCorner.Bounds = new Rectangle(_HScrollBar.Bounds.Right, _VScrollBar.Bounds.Bottom, _VScrollBar.Width, _HScrollBar.Height);
            }
            else _ScrollCorner.Visible = false;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Only the cached bitmap is released here. The bars and the corner are in Controls and are
        /// handled by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeThemeCachedBitmap();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the vertical bar reacts to the wheel. Each notch moves by SmallChange (100)
        /// regardless of the wheel delta's size. A negative delta scrolls down.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (_VScrollBar.Visible)
            {
                int newValue = _VScrollBar.Value + _VScrollBar.SmallChange * (e.Delta < 0 ? 1 : -1);
                if (newValue < _VScrollBar.Minimum)
                    newValue = _VScrollBar.Minimum;
                // The upper limit is Maximum - LargeChange + 1, e.g. 1000 - 400 + 1 = 601. The
                // AutoScrollPosition setter caps at 600 for the same bar.
                if (newValue > _VScrollBar.Maximum - _VScrollBar.LargeChange + 1)
                    newValue = _VScrollBar.Maximum - _VScrollBar.LargeChange + 1;
                _VScrollBar.DoScroll
                    (
                    newValue,
                    e.Delta < 0 ? ScrollEventType.SmallIncrement : ScrollEventType.SmallDecrement
                    );
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// The bars are recomputed first so that assigning AutoScrollPosition to itself re-clamps
        /// the offset against the new ranges. This pulls the view back when enlarging the control
        /// shrinks the scrollable range.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBars();
            AutoScrollPosition = AutoScrollPosition;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle r = this.ClientRectangle;
            // An empty client area returns early. PaintThemed would otherwise try to build a
            // zero-sized Bitmap, which GDI+ rejects.
            if (r.Width == 0 || this.ClientRectangle.Height == 0) return;

            // Fast mode fills the whole client area with FColor1 on each paint and never touches
            // the cached themed bitmap.
            if (this.FastScrolling)
            {
                using (SolidBrush b = new SolidBrush(FColor1))
                {
                    e.Graphics.FillRectangle(b, this.ClientRectangle);
                }
            }
            else PaintThemed(e);
        }
        #endregion
    }
}
