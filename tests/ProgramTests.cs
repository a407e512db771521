/*
 * Helpers start ValleFen.exe under Mono with quoted arguments and require a clean exit. The tests
 * cover export, designer setup, file associations, printer choice and direct printing. Export and
 * print tests run the program as a process and inspect the files it writes. The designer,
 * association and printer tests call ProgramLanvinexReport methods in the test process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FastReport.Design.StandardDesigner;
using Microsoft.Win32;
using ValleFen;
using Xunit;

public class ProgramTests
{
    // The test runner loads shadow copies, so the program and the data are taken from the output folder.
    internal static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValleFen.exe");
    /// <summary>
    /// Holds template.frx, which the export, view and print tests read.
    /// </summary>
    internal static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    internal static string TempFile(string name)
    {
        // A unique path in the temp folder: a dashless GUID followed by the given suffix, such as
        // ".csv". No file is created.
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
    }

    /// <summary>
    /// Starts ValleFen.exe under Mono as a user would.
    /// </summary>
    internal static Process Start(params string[] args)
    {
        // Every argument is wrapped in double quotes so values with spaces or semicolons stay one
        // argument. Only standard error is redirected, for Ended to read.
        return Process.Start(new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardError = true });
    }

    /// <summary>
    /// Runs ValleFen.exe, and waits for it to end without an error.
    /// </summary>
    internal static void Run(params string[] args)
    {
        Ended(Start(args));
    }

    internal static void Ended(Process started)
    {
        using (Process process = started)
        {
            // Fails if the process has not exited within 60 seconds.
            Assert.True(process.WaitForExit(60000));
            // Mono's Windows Forms at times warns on opening the display that it could not set the X locale modifiers.
            Assert.Equal("", process.StandardError.ReadToEnd().Replace("Could not set X locale modifiers\n", ""));
            // Any remaining error text or a nonzero exit code fails the test.
            Assert.Equal(0, process.ExitCode);
        }
    }

    [Fact]
    public void ExportRewritesTemplateAndWritesTheFormat()
    {
        string template = Path.Combine(Data, "template.frx"), output = TempFile(".frx"), csv = TempFile(".csv"), txt = TempFile(".txt");
        Run("-F:CSV=" + csv, "-M:" + template, "-A:" + output, "-P:CLIENT=42", "-N:NAME=ACME", "-C:Connection=SQL;Data Source=new");
        string report = File.ReadAllText(output);
        // The -C: value replaces the connection string written into the report saved at the -A:
        // path.
        Assert.Contains("Name=\"Connection\" ConnectionString=\"Data Source=new\">", report);
        Assert.Contains("WHERE client = 42", report);
        // The -P:CLIENT=42 value ends up written into the query text, and no command parameter
        // remains.
        Assert.DoesNotContain("CommandParameter", report);
        // One CSV line per band, with that band's cells joined by ";".
        Assert.Equal(new[] { "Orders of ACME;client 42", "order" }, File.ReadAllLines(csv));

        Run("-F:TXT=" + txt, "-M:" + template, "-A:" + output, "-N:NAME=ACME");
        // Without -P:, CLIENT stays as written, and the TXT line shows the two cells run together.
        Assert.Equal(new[] { "Orders of ACMEclient CLIENT", "order" }, File.ReadAllLines(txt));
    }

    [Fact]
    public void DesignerGetsTheProgramsTitleAndIcon()
    {
        using (Office2007DesignerForm form = new Office2007DesignerForm())
        {
            ProgramLanvinexReport.PersonalizaFormDesigner(form);
            Assert.Equal("LANVINEX Report", form.TitleText);
            Assert.Equal("LANVINEX Report", form.Text);
            Assert.True(form.Designer.MdiMode);
            Assert.Equal(16, form.Icon.Width);
        }
    }

    [Fact]
    public void AssociationsRegisterBothExtensionsAndResetRemovesTheFolder()
    {
        // Built with backslashes as a Windows path; the icon file is expected here.
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ValleFen";
        // Starting with the folder removed ensures the icon check proves that AssociaExtensao
        // wrote the file.
        ProgramLanvinexReport.ApagaAmbienteUsuario();
        ProgramLanvinexReport.AssociaExtensao(true, ".cgr", "cgrfile", " -E: -M:", "LANVINEX Report - Design");
        ProgramLanvinexReport.AssociaExtensao(true, ".cgv", "cgvfile", " -V: -A:", "LANVINEX Report - Visualizador");
        Assert.True(File.Exists(folder + @"\lanvinex-ico.ico"));
        foreach (string[] association in new[] { new[] { "cgr", " -E: -M:" }, new[] { "cgv", " -V: -A:" } })
        {
            Assert.Equal(association[0] + "file", Registry.ClassesRoot.OpenSubKey("." + association[0]).GetValue(""));
            RegistryKey alias = Registry.ClassesRoot.OpenSubKey(association[0] + "file");
            Assert.Equal(folder + @"\lanvinex-ico.ico", alias.OpenSubKey("DefaultIcon").GetValue(""));
            // Both open and edit run the program's quoted assembly path, then the mode switches,
            // then the quoted %1. For .cgv that is "<path>" -V: -A:"%1".
            string command = "\"" + typeof(ProgramLanvinexReport).Assembly.Location + "\"" + association[1] + "\"%1\"";
            Assert.Equal(command, alias.OpenSubKey(@"shell\open\command").GetValue(""));
            Assert.Equal(command, alias.OpenSubKey(@"shell\edit\command").GetValue(""));
        }

        ProgramLanvinexReport.ApagaAmbienteUsuario();
        // Reset deletes the whole folder, the icon included.
        Assert.False(Directory.Exists(folder));
    }

    [Fact]
    public void PrinterNameIsTheQueueOrTheDefault()
    {
        Assert.Equal("OFFICE", ProgramLanvinexReport.DefineImpressora("OFFICE"));
        // An empty queue name falls back to the default printer's name from a new PrinterSettings.
        Assert.Equal(new System.Drawing.Printing.PrinterSettings().PrinterName, ProgramLanvinexReport.DefineImpressora(""));
    }

    [Fact]
    public void DirectPrintWritesTheJobIntoTheQueuesFile()
    {
        // The queue of stubs/printer/setup.sh writes each job into this file.
        string output = "/tmp/office-printer.ps";
        // Deleting first ensures that a file found later comes from this run.
        File.Delete(output);
        Run("-ID:office", "-A:" + Path.Combine(Data, "template.frx"));
        // Waits up to about 30 seconds (100 × 300 ms) for the queue to write a non-empty file.
        for (int i = 0; i < 100 && !(File.Exists(output) && new FileInfo(output).Length > 0); i++)
            System.Threading.Thread.Sleep(300);
        // The job reached the queue as PostScript, which starts with %!PS.
        Assert.StartsWith("%!PS", File.ReadAllText(output));
    }
}
