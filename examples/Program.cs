using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;

// A window with a PanelX whose content is larger than the window: the scroll bars and the mouse
// wheel move the numbered rows.
class ExamplePanel : PanelX
{
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        for (int row = 0; row < 30; row++)
            e.Graphics.DrawString("Row " + row, this.Font, Brushes.Black,
                AutoScrollPosition.X + 20 + row * 20, AutoScrollPosition.Y + 20 + row * 40);
    }

    [STAThread]
    static void Main()
    {
        ExamplePanel panel = new ExamplePanel { Dock = DockStyle.Fill, ColorSchemeStyle = eDotNetBarStyle.Office2007, AutoScroll = true };
        Form form = new Form { Text = "PanelX", ClientSize = new Size(400, 300) };
        form.Controls.Add(panel);
        // The bars show once the panel is visible, so the content size is set when the form shows.
        form.Shown += (sender, e) => panel.AutoScrollMinSize = new Size(800, 1200);
        Application.Run(form);
    }
}
