/*
 * Starts the program the way it really runs, by calling Program.Main through reflection. The tests
 * check start-up's handling of the config files, the culture, the menu file and the programmer's
 * backup. StartProgram starts a WinForms timer before calling Main. The timer ticks during Main's
 * message loop, so a tick can find the main window once it is visible, run the test's inspection
 * and close it, which lets Main return. Each test first makes a new folder, then alters config
 * files or culture before the start, so setup must come before StartProgram.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Misc.Misc;
using Xunit;

namespace TelreZo.Tests
{
    // J1: the start, through Program.Main as the program runs it.
    public class StartTests
    {
        // Runs Program.Main; once the main window is up, hands it to inspect and closes it.
        static Ui StartProgram(Action<frmrbnMain> inspect, params Action<Form>[] answers)
        {
            // Ticks keep coming every 200 ms until the timer is disposed, so this flag makes the
            // inspection and Close run once only.
            bool bSeen = false;
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 200 })
            using (Ui ui = new Ui(answers))
            {
                t.Tick += (s, e) =>
                {
                    frmrbnMain f = Application.OpenForms.OfType<frmrbnMain>().FirstOrDefault();
                    // The tick waits until the window exists and is visible. If Main stops before
                    // showing it, inspect never runs.
                    if (f == null || !f.Visible || bSeen) return;
                    bSeen = true;
                    inspect(f);
                    f.Close();
                };
                t.Start();
                // Blocks until Main returns, which happens only after the window is closed or
                // start-up stops.
                Run.Call(typeof(frmrbnMain).Assembly.GetType("TelreZo.Program"), "Main");
                // The Ui is disposed on the way out; callers only read its Seen list afterwards.
                return ui;
            }
        }

        /// <summary>
        /// MenuRight 0 must place the menu grid in grdLeft and 1 in grdRight. The check compares
        /// field instances, not positions.
        /// </summary>
        [Theory]
        [InlineData("0", "grdLeft")]
        [InlineData("1", "grdRight")]
        public void MainWindowShowsTheMenuTreeAndPopupOnTheConfiguredSide(string sMenuRight, string sMenuGrid)
        {
            Run.NewFolder();
            clsMisc.Instance.IniWriteValue("Settings", "MenuRight", sMenuRight, Run.TelreZoCfg);
            string[] sCaptions = null, sPopup = null;
            bool bMenuOnSide = false;
            Ui ui = StartProgram(f =>
            {
                C1FlexGrid grdMenu = Run.Field<C1FlexGrid>(f, "_grdMenu");
                bMenuOnSide = grdMenu == Run.Field<C1FlexGrid>(f, sMenuGrid);
                // Column 0 of every menu row, including row 0, is collected as its caption.
                sCaptions = Enumerable.Range(0, grdMenu.Rows.Count).Select(i => (string)grdMenu[i, 0]).ToArray();
                sPopup = Run.Field<ContextMenu>(f, "_mnuPopup").MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
            });

            // A normal start must show no message at all.
            Assert.Empty(ui.Seen);
            Assert.True(bMenuOnSide);
            string[] sMenuFile = File.ReadAllLines(Path.Combine(Run.Root, "config", "TelreZo.mnu"));
            // One grid row per line of TelreZo.mnu, each captioned with the line's fourth ';'
            // field; for "2;16;0;Notes;;FUNCTION" that is "Notes".
            Assert.Equal(sMenuFile.Select(l => l.Split(';')[3]).ToArray(), sCaptions);
            Assert.Equal(new[] { "&Add", "&Edit", "&Delete" }, sPopup);
        }

        [Fact]
        public void MenuRowWithoutAFunctionAndAnEmptyMenuRunNothing()
        {
            const string sMenu = @"C:\JDOE\TelreZo\TelreZo.mnu";
            Run.NewFolder();
            // The fifth field of this row is empty, so its command name is "".
            File.AppendAllText(sMenu, "2;16;0;Notes;;FUNCTION\r\n");
            Run.UseConfig();
            using (Ui ui = new Ui())
            {
                frmrbnMain f = new frmrbnMain();
                f.Show();
                // An empty command gives "Unknown command - " with nothing after the dash.
                Main.Menu(f, "");
                Assert.Equal(new[] { "Unknown command - " }, ui.Seen);
                f.Close();
            }

            // The user cancels the dialog that asks for a missing menu file, then clicks the empty menu.
            File.Delete(sMenu);
            using (Ui ui = new Ui(Ui.Press("Cancel")))
            {
                frmrbnMain f = new frmrbnMain();
                f.Show();
                // OnClick is raised directly on the menu grid to click a menu that failed to load.
                Run.Call(Main.MenuGrid(f), "OnClick", EventArgs.Empty);
                Assert.Equal(new[] { "Error loading menu menu '" + sMenu + "'" }, ui.Seen);
                f.Close();
            }
        }

        [Fact]
        public void OtherCultureStopsWithItsMessage()
        {
            Run.NewFolder();
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            // Changed only for this thread, and put back in finally so later tests on the thread
            // keep their culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // The inspection does nothing; start-up is expected to stop before the window
                // shows.
                Ui ui = StartProgram(f => { });
                Assert.Equal(new[] { "The computer setting for this PC are set to en-US This MUST be set to Australia before the program can continue." }, ui.Seen);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = ci;
            }
        }

        [Fact]
        public void MissingValnotec3ConfigStops()
        {
            Run.NewFolder();
            // With this file gone, start-up must stop before the main window appears, which
            // bStarted checks.
            File.Delete(Run.Valnotec3Cfg);
            bool bStarted = false;
            Ui ui = StartProgram(f => bStarted = true);
            Assert.False(bStarted);
            Assert.Equal(new[] { @"Failed to find file - C:\JDOE\valnotec3\VALNOTEC3.cfg Program aborting!" }, ui.Seen);
        }

        [Fact]
        public void MissingTelreZoConfigFallsBackToTheOneBesideTheProgramAndRecordsIt()
        {
            string sDir = Run.NewFolder();
            // Points the ConfigFile entry at a file that does not exist, so start-up must fall
            // back.
            clsMisc.Instance.IniWriteValue("TelreZo", "ConfigFile", @"C:\JDOE\TelreZo\Gone.cfg", Run.Valnotec3Cfg);
            // Under Mono the program's folder cut gives "", so "beside the program" is "\TelreZo.cfg".
            File.Move(Run.TelreZoCfg, @"\TelreZo.cfg");
            bool bStarted = false;
            Ui ui = StartProgram(f => bStarted = true);

            string sFallback = Path.Combine(sDir, @"\TelreZo.cfg");
            Assert.True(bStarted);
            Assert.Empty(ui.Seen);
            // Both the default ini file in use and the ConfigFile entry must now name the
            // fallback, so the next start finds it directly.
            Assert.Equal(sFallback, clsMisc.Instance.DefaultIniFile());
            Assert.Equal(sFallback, clsMisc.Instance.IniReadValue("TelreZo", "ConfigFile", Run.Valnotec3Cfg));
        }

        [Fact]
        public void ProgrammerConfigZipsTheSourceFolder()
        {
            string sDir = Run.NewFolder();
            // The config file is renamed and the ConfigFile entry points at the new name, which
            // makes the program take its programmer path.
            File.Move(Run.TelreZoCfg, @"C:\JDOE\TelreZo\ProgrammerTelreZo.cfg");
            clsMisc.Instance.IniWriteValue("TelreZo", "ConfigFile", @"C:\JDOE\TelreZo\ProgrammerTelreZo.cfg", Run.Valnotec3Cfg);
            string sSource = @"C:\PROJECTS\TelreZo\(TelreZo)\";
            Directory.CreateDirectory(sSource);
            // Five text files and skip.bin are written. Only skip.bin must be left out of the zip.
            foreach (string sName in new[] { "TelreZo.csproj", "Program.cs", "frmrbnMain.resx", "notes.txt", "app.config", "skip.bin" })
                File.WriteAllText(Path.Combine(sSource, sName), sName);

            // The programmer's copy runs as its own program, whose version names the zip.
            Process p = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Run.Root, "bin", "Debug", "net48", "TelreZo.exe") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = sDir
            });
            try
            {
                string sPrefix = @"C:\PROJECTBACKUPS\TelreZo\SOURCEBACKUP\";
                // The zip is searched for in the working folder given to the program.
                Ui.Wait(() => Directory.GetFiles(sDir, sPrefix + "*_Source.zip").Length > 0, 90);
                // The pause gives the other process time to finish writing the archive before it
                // is opened.
                Thread.Sleep(2000);
                string sZip = Directory.GetFiles(sDir, sPrefix + "*_Source.zip").Single();
                // The name must be twelve digits followed by _02_00_0000_0000_Source.zip.
                Assert.Matches(@"\\\d{12}_02_00_0000_0000_Source\.zip$", sZip);
                using (ZipArchive zip = ZipFile.OpenRead(sZip))
                {
                    // Ordinal ordering puts upper-case names before lower-case ones, which fixes
                    // the expected order.
                    Assert.Equal(new[] { "Program.cs", "TelreZo.csproj", "app.config", "frmrbnMain.resx", "notes.txt" },
                        zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal).ToArray());
                }
            }
            finally
            {
                // In finally, so the separate process is stopped even when an assertion fails.
                p.Kill();
                p.WaitForExit();
            }
        }
    }
}
