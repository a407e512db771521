// Stand-in for the report designer: a window that lists the objects of the loaded report and
// previews its prepared rows. It edits nothing.
using System.Windows.Forms;
using System.Xml;
using FastReport.Utils;

namespace FastReport.Design
{
    public class Designer : UserControl
    {
        internal ListBox Objects = new ListBox { Dock = DockStyle.Fill };

        public Designer()
        {
            cmdOpen = new FileOpenCommand(this);
            cmdPreview = new PreviewCommand(this);
            Controls.Add(Objects);
        }

        public bool MdiMode { get; set; }

        public Report ActiveReport { get; set; } = new Report();

        public readonly FileOpenCommand cmdOpen;

        public readonly PreviewCommand cmdPreview;
    }

    public class FileOpenCommand
    {
        private readonly Designer designer;

        internal FileOpenCommand(Designer designer) { this.designer = designer; }

        /// <summary>
        /// Loads the file into the active report and lists its named objects, one line each.
        /// </summary>
        public void LoadFile(string fileName)
        {
            designer.ActiveReport.Load(fileName);
            designer.Objects.Items.Clear();
            foreach (XmlElement element in designer.ActiveReport.Document.SelectNodes("//*[@Name]"))
                designer.Objects.Items.Add(element.Name + " " + element.GetAttribute("Name"));
        }
    }

    public class PreviewCommand
    {
        private readonly Designer designer;

        internal PreviewCommand(Designer designer) { this.designer = designer; }

        /// <summary>
        /// Prepares the active report and shows its rows in a modal preview window.
        /// </summary>
        public void Invoke()
        {
            designer.ActiveReport.Prepare();
            using (Form preview = new Form { Text = "Preview", ShowInTaskbar = Config.PreviewSettings.ShowInTaskbar, Width = 640, Height = 480 })
            {
                preview.Controls.Add(new TextBox
                {
                    Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both,
                    Lines = designer.ActiveReport.Lines("\t")
                });
                preview.ShowDialog();
            }
        }
    }
}

namespace FastReport.Design.StandardDesigner
{
    public class Office2007DesignerForm : Form
    {
        public Office2007DesignerForm()
        {
            Width = 800;
            Height = 600;
            Controls.Add(Designer);
        }

        public Designer Designer { get; } = new Designer { Dock = DockStyle.Fill };

        public bool EnableCustomStyle { get; set; }

        public bool EnableGlass { get; set; }

        public string TitleText { get; set; }
    }
}
