/*
 * Each test gets its own SQLite file and server process, started in the constructor and killed in
 * Dispose. Events are built on that server's connection string. Results are checked by reading
 * table log back through a separate python3 process. The tests cover which events ExecutaEventos
 * runs, that a failing event stops the rest, and that a -V: command line runs its -T: events and
 * ends cleanly when its file is missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ValleFen;
using Xunit;

/// <summary>
/// Runs the report events through SqlClient against the stand-in server of stubs/sqlserver,
/// started on a free port with a fresh SQLite file.
/// </summary>
public class EventsTests : IDisposable
{
    readonly string database = ProgramTests.TempFile(".db");
    readonly string connection;
    readonly Process server;

    public EventsTests()
    {
        // Binding to port 0 lets the system pick a free port; the listener is stopped at once so
        // the server can bind that port itself.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "sqlserver", "tdsserver.py");
        server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port " + port + " --db \"" + database + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
        // Blocks until the server prints its first line, so no test connects before it listens.
        Assert.StartsWith("listening", server.StandardOutput.ReadLine());
        // SqlClient reads the port after the comma in Data Source.
        connection = "Data Source=127.0.0.1," + port + ";User ID=sa;Password=x";
    }

    public void Dispose()
    {
        server.Kill();
        server.Dispose();
    }

    /// <summary>
    /// Builds an event of the given type whose command runs on this test's server.
    /// </summary>
    ProgramLanvinexReport.Eventos Event(string type, string command)
    {
        return new ProgramLanvinexReport.Eventos(type, command, connection, "SQL");
    }

    string[] Log()
    {
        // Prints every v of table log joined by spaces, and splitting on spaces and newlines
        // yields the values. An error such as a missing table prints nothing to standard output,
        // so it also gives an empty array.
        ProcessStartInfo start = new ProcessStartInfo("python3", "-c \"import sqlite3,sys; print(' '.join(r[0] for r in sqlite3.connect(sys.argv[1]).execute('SELECT v FROM log')))\" \"" + database + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process reader = Process.Start(start))
            return reader.StandardOutput.ReadToEnd().Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void RunsOnlyTheEventsOfTheTypeInOrder()
    {
        List<ProgramLanvinexReport.Eventos> events = new List<ProgramLanvinexReport.Eventos>
        {
            Event("A", "CREATE TABLE log (v TEXT)"), Event("A", "INSERT INTO log VALUES ('a1')"),
            Event("D", "INSERT INTO log VALUES ('d1')"), Event("A", "INSERT INTO log VALUES ('a2')")
        };
        // Only the three A events run, in list order, so d1 never reaches the log.
        Assert.True(ProgramLanvinexReport.ExecutaEventos(events, "A"));
        Assert.Equal(new[] { "a1", "a2" }, Log());
    }

    [Fact]
    public void FailingEventStopsTheRest()
    {
        List<ProgramLanvinexReport.Eventos> events = new List<ProgramLanvinexReport.Eventos>
        {
            Event("A", "CREATE TABLE log (v TEXT)"), Event("A", "INSERT INTO missing VALUES (1)"), Event("A", "INSERT INTO log VALUES ('after')")
        };
        // The second command names a table that does not exist, so the call returns false and the
        // third insert never runs, leaving the log empty.
        Assert.False(ProgramLanvinexReport.ExecutaEventos(events, "A"));
        Assert.Empty(Log());
    }

    [Fact]
    public void ViewRunsItsEventsOverTheWholeConnectionAndEndsOnAMissingFile()
    {
        // The two -T:A: arguments become type A events run over the -C: connection, whose Data
        // Source gets a tcp: prefix.
        using (Process view = ProgramTests.Start("-V:", "-A:" + Path.Combine(ProgramTests.Data, "template.frx"), "-C:Connection=SQL;" + connection.Replace("Data Source=", "Data Source=tcp:"),
            "-T:A:CREATE TABLE log (v TEXT)", "-T:A:INSERT INTO log VALUES ('before')"))
        {
            // The preview stays open until the user closes it, so the run is ended once the events ran.
            for (int i = 0; i < 100 && Log().Length == 0; i++)
                Thread.Sleep(300);
            view.Kill();
        }
        // The CREATE TABLE event adds no row, so the insert is the only value.
        Assert.Equal(new[] { "before" }, Log());

        // A fresh temp path that was never created, so the program meets a missing file.
        Process missing = ProgramTests.Start("-V:", "-A:" + ProgramTests.TempFile(".frx"));
        // Answers the message that the file is missing.
        Process.Start(new ProcessStartInfo("xdotool", "search --sync --onlyvisible --name \"LANVINEX Report\" key Return") { UseShellExecute = false }).WaitForExit();
        // Passes only if the program then exits with code 0 and no other error output within a
        // minute.
        ProgramTests.Ended(missing);
    }
}
