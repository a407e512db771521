// Stand-in for the report engine's exports: each writes the prepared rows to the target file as
// lines of text, a row's cells joined by a separator; the image export draws those lines.
using System.Drawing;
using System.IO;

namespace FastReport.Export
{
    public abstract class ExportBase
    {
        protected string CellSeparator = "\t";

        /// <summary>
        /// Nothing in this stub reads ShowProgress, while the library uses it to show a progress
        /// window during export.
        /// </summary>
        public bool ShowProgress { get; set; } = true;

        public virtual void Export(Report report, string fileName)
        {
            File.WriteAllLines(fileName, report.Lines(CellSeparator));
        }
    }
}

namespace FastReport.Export.Csv
{
    public class CSVExport : ExportBase
    {
        public CSVExport() { CellSeparator = ";"; }

        public string Separator { get { return CellSeparator; } set { CellSeparator = value; } }
    }
}

namespace FastReport.Export.Image
{
    public enum ImageExportFormat
    {
        Jpeg
    }

    public class ImageExport : ExportBase
    {
        public ImageExportFormat ImageFormat { get; set; }

        public override void Export(Report report, string fileName)
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            using (Bitmap bitmap = new Bitmap(800, (report.Rows.Count + 2) * font.Height))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                int y = font.Height;
                foreach (string line in report.Lines(CellSeparator))
                {
                    g.DrawString(line, font, Brushes.Black, font.Height, y);
                    y += font.Height;
                }
                bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }
    }
}

namespace FastReport.Export.Pdf { public class PDFExport : ExportBase { } }
namespace FastReport.Export.Dbf { public class DBFExport : ExportBase { } }
namespace FastReport.Export.Html { public class HTMLExport : ExportBase { } }
namespace FastReport.Export.Mht { public class MHTExport : ExportBase { } }
namespace FastReport.Export.Odf { public class ODSExport : ExportBase { } }
namespace FastReport.Export.RichText { public class RTFExport : ExportBase { } }
namespace FastReport.Export.Xml { public class XMLExport : ExportBase { } }
namespace FastReport.Export.OoXML
{
    /// <summary>
    /// These, like the other format exports here, write the rows as separated text lines, whereas
    /// the library writes real PowerPoint and Excel files.
    /// </summary>
    public class PowerPoint2007Export : ExportBase { }

    public class Excel2007Export : ExportBase { }
}
