// Stand-in for the report engine: it reads the report file and lays out the texts of its bands,
// one row per band. It queries no data source and evaluates no expression.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Xml;

namespace FastReport
{
    public class Report : IDisposable
    {
        public PrintSettings PrintSettings { get; } = new PrintSettings();

        /// <summary>
        /// The prepared report: one row a band, in file order, with the Text of each of its text objects.
        /// </summary>
        internal List<string[]> Rows { get; } = new List<string[]>();

        internal XmlDocument Document { get; } = new XmlDocument();

        public void Load(string fileName)
        {
            Document.Load(fileName);
        }

        public void Prepare()
        {
            Rows.Clear();
            foreach (XmlElement band in Document.SelectNodes("/Report/ReportPage/*"))
            {
                List<string> cells = new List<string>();
                foreach (XmlElement text in band.SelectNodes("TextObject"))
                    cells.Add(text.GetAttribute("Text"));
                Rows.Add(cells.ToArray());
            }
        }

        public void Export(Export.ExportBase export, string fileName)
        {
            export.Export(this, fileName);
        }

        internal string[] Lines(string separator)
        {
            return Rows.Select(row => String.Join(separator, row)).ToArray();
        }

        /// <summary>
        /// Prepares the report and prints its rows as lines of text on PrintSettings.Printer, or on
        /// the default printer when that is empty.
        /// </summary>
        public void Print()
        {
            Prepare();
            using (PrintDocument printDocument = new PrintDocument())
            {
                if (!String.IsNullOrEmpty(PrintSettings.Printer))
                    printDocument.PrinterSettings.PrinterName = PrintSettings.Printer;
                if (PrintSettings.ShowDialog)
                {
                    using (System.Windows.Forms.PrintDialog dialog = new System.Windows.Forms.PrintDialog { Document = printDocument })
                        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                }
                else printDocument.PrintController = new StandardPrintController();
                string[] lines = Lines(" ");
                int next = 0;
                printDocument.PrintPage += (sender, e) =>
                {
                    using (Font font = new Font(FontFamily.GenericSansSerif, 10))
                    {
                        float y = e.MarginBounds.Top;
                        for (; next < lines.Length && y + font.Height <= e.MarginBounds.Bottom; next++, y += font.Height)
                            e.Graphics.DrawString(lines[next], font, Brushes.Black, e.MarginBounds.Left, y);
                    }
                    e.HasMorePages = next < lines.Length;
                };
                printDocument.Print();
            }
        }

        public void Dispose()
        {
        }
    }

    public class PrintSettings
    {
        public string Printer { get; set; } = "";

        public bool ShowDialog { get; set; } = true;
    }

    public class PreviewSettings
    {
        public bool ShowInTaskbar { get; set; }
    }

    public class ReportSettings
    {
        public bool ShowProgress { get; set; } = true;
    }
}

namespace FastReport.Utils
{
    public static class Config
    {
        public static PreviewSettings PreviewSettings { get; } = new PreviewSettings();

        public static ReportSettings ReportSettings { get; } = new ReportSettings();
    }
}
