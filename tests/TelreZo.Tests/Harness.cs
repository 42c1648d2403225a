using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using C1.Win.C1Ribbon;
using Misc.Misc;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TelreZo.Tests
{
    // A run folder laid out as `start` lays it out: every Windows path the program names is one file
    // name in the working directory.
    public static class Run
    {
        public const string Valnotec3Cfg = @"C:\JDOE\valnotec3\VALNOTEC3.cfg";
        public const string TelreZoCfg = @"C:\JDOE\TelreZo\TelreZo.cfg";

        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            string s = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(s, "TelreZo.csproj"))) s = Path.GetDirectoryName(s);
            return s;
        }

        // A new run folder with the config files, made the working directory.
        public static string NewFolder()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "telrezo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            string sConfig = Path.Combine(Root, "config");
            Copy(sConfig, "VALNOTEC3.cfg", sDir, Valnotec3Cfg);
            Copy(sConfig, "VALNOTEC3.cfg", sDir, @"C:\SID\valnotec3\VALNOTEC3.cfg");
            Copy(sConfig, "TelreZo.cfg", sDir, TelreZoCfg);
            Copy(sConfig, "TelreZo.mnu", sDir, @"C:\JDOE\TelreZo\TelreZo.mnu");
            Copy(sConfig, "TelreZoPopup.mnu", sDir, @"C:\JDOE\TelreZo\TelreZoPopup.mnu");
            Copy(sConfig, "TableDefs.txt", sDir, @"C:\SID\valnotec3\TableDefs.txt");
            Copy(sConfig, "Suburbs.csv", sDir, @"C:\SID\valnotec3\Suburbs.csv");
            Environment.CurrentDirectory = sDir;
            foreach (string sCfg in new[] { Valnotec3Cfg, @"C:\SID\valnotec3\VALNOTEC3.cfg" })
                File.WriteAllText(sCfg, File.ReadAllText(sCfg).Replace("PELICAN11", Db.Catalog));
            return sDir;
        }

        static void Copy(string sFrom, string sName, string sDir, string sWindowsName)
        {
            File.Copy(Path.Combine(sFrom, sName), Path.Combine(sDir, sWindowsName));
        }

        // What Program.Main sets up before it opens the main window.
        public static void UseConfig()
        {
            clsMisc.Instance.DefaultIniFile(TelreZoCfg, Valnotec3Cfg);
        }

        public static object Call(object o, string sMethod, params object[] args)
        {
            Type t = o as Type ?? o.GetType();
            return t.GetMethod(sMethod, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(o is Type ? null : o, args);
        }

        public static T Field<T>(object o, string sField)
        {
            return (T)o.GetType().GetField(sField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }
    }

    // VALNOTEC on the SQL Server stand-in, as config/VALNOTEC3.cfg names it.
    public static class Db
    {
        // TELREZO_CATALOG lets several test runs use their own catalogs (its last two digits are the branch).
        public static string Catalog = Environment.GetEnvironmentVariable("TELREZO_CATALOG") ?? "PELICAN11";
        public static string Connection { get { return "Data Source=127.0.0.1,1433;Initial Catalog=" + Catalog + ";User ID=sa;Password=sa"; } }

        public static int Exec(string sSql, params object[] values)
        {
            using (SqlConnection cn = new SqlConnection(Connection))
            using (SqlCommand cmd = new SqlCommand(sSql, cn))
            {
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        public static DataTable Table(string sSql, params object[] values)
        {
            using (SqlConnection cn = new SqlConnection(Connection))
            using (SqlDataAdapter da = new SqlDataAdapter(sSql, cn))
            {
                for (int i = 0; i < values.Length; i++) da.SelectCommand.Parameters.AddWithValue("@p" + i, values[i]);
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        // Runs an INSERT into one table and gives its new rows their branch IDs by the program's rule
        // (clsLordaRen.VALNOTECUpdateBranchUniqueIDUsingMAXRecord: 110000000 + fldlngUniqueID), so that
        // they never share one with a row the job under test adds; returns those IDs in insert order.
        public static int[] Seed(string sSql, params object[] values)
        {
            string sTable = sSql.Split(' ')[2];
            int iMax = Convert.ToInt32(Table("SELECT ISNULL(MAX(fldlngUniqueID), 0) FROM " + sTable).Rows[0][0]);
            Exec(sSql, values);
            Exec("UPDATE " + sTable + " SET fldlngBranchUniqueID = 110000000 + fldlngUniqueID WHERE fldlngUniqueID > @p0", iMax);
            return Table("SELECT fldlngBranchUniqueID FROM " + sTable + " WHERE fldlngUniqueID > @p0 ORDER BY fldlngUniqueID", iMax).Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray();
        }

        // Empties the tables, so that a test sees only the data it makes.
        public static void Clear(params string[] sTables)
        {
            foreach (string sTable in sTables) Exec("DELETE FROM " + sTable);
        }
    }

    // The MYOB company file that TelreZo.cfg names, reached through the MYOB driver stand-in.
    public static class Myob
    {
        public const string File = @"C:\PELRORIX\MYOB\TelreZo.myo";

        // A new, empty company file in the run folder.
        public static void NewCompanyFile()
        {
            if (System.IO.File.Exists(File)) System.IO.File.Delete(File);
            Process p = Process.Start(new ProcessStartInfo("sqlite3", "-bail \"" + File + "\" \".read '" + Path.Combine(Run.Root, "stubs", "MYOB", "company.sql") + "'\"") { UseShellExecute = false });
            p.WaitForExit();
        }

        static OdbcConnection Open()
        {
            OdbcConnection cn = new OdbcConnection("Driver={MYOAU0901};Database=" + File + ";");
            cn.Open();
            return cn;
        }

        public static int Exec(string sSql)
        {
            using (OdbcConnection cn = Open())
            using (OdbcCommand cmd = new OdbcCommand(sSql, cn))
                return cmd.ExecuteNonQuery();
        }

        public static DataTable Table(string sSql)
        {
            using (OdbcConnection cn = Open())
            using (OdbcDataAdapter da = new OdbcDataAdapter(sSql, cn))
            {
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }
    }

    // The main window as a user works it: menu rows, ribbon buttons and tabs, popup items.
    public static class Main
    {
        // A run folder, the config Program.Main sets up, and the main window shown.
        public static frmrbnMain Open()
        {
            Run.NewFolder();
            Run.UseConfig();
            frmrbnMain f = new frmrbnMain();
            f.Show();
            Application.DoEvents();
            return f;
        }

        public static C1FlexGrid MenuGrid(frmrbnMain f) { return Run.Field<C1FlexGrid>(f, "_grdMenu"); }

        public static C1FlexGrid DataGrid(frmrbnMain f) { return Run.Field<C1FlexGrid>(f, "_grdData"); }

        // The status bar text.
        public static string Status(frmrbnMain f)
        {
            RibbonLabel lbl = Run.Field<RibbonLabel>(f, "lblStatusBarText");
            return ((Control)lbl.GetType().GetField("ctl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lbl)).Text;
        }

        static C1Ribbon Ribbon(frmrbnMain f) { return Run.Field<C1Ribbon>(f, "ribbonMain"); }

        // Clicks the menu row that starts this function.
        public static void Menu(frmrbnMain f, string sFunction)
        {
            C1FlexGrid grd = MenuGrid(f);
            int iRow = Enumerable.Range(0, grd.Rows.Count).First(i => sFunction == (string)grd.Rows[i].UserData.GetType().GetProperty("Function").GetValue(grd.Rows[i].UserData));
            grd.Row = iRow;
            Run.Call(grd, "OnClick", EventArgs.Empty);
        }

        // Clicks the ribbon tab with this caption.
        public static void Tab(frmrbnMain f, string sTab)
        {
            C1Ribbon rb = Ribbon(f);
            Rectangle rc = (Rectangle)typeof(RibbonTab).GetField("hit", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rb.Tabs["ribbonTab" + sTab]);
            Run.Call(rb, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, rc.X + 2, rc.Y + 2, 0));
            Application.DoEvents();
        }

        // Clicks the ribbon tab with this caption, then the button with this text on it.
        public static void Button(frmrbnMain f, string sTab, string sButton)
        {
            Tab(f, sTab);
            Ui.All(Ribbon(f)).OfType<Button>().First(b => b.Text == sButton).PerformClick();
        }

        // Whether the ribbon shows this button, enabled.
        public static bool CanClick(frmrbnMain f, string sButton)
        {
            Button b = Ui.All(Ribbon(f)).OfType<Button>().FirstOrDefault(x => x.Text == sButton);
            return b != null && b.Visible && b.Enabled && b.Parent.Enabled;
        }

        // Right-clicks the data row, then picks the popup item.
        public static void Popup(frmrbnMain f, int iRow, string sItem)
        {
            DataGrid(f).Row = iRow;
            Run.Field<ContextMenu>(f, "_mnuPopup").MenuItems.Cast<MenuItem>().First(m => m.Text.Replace("&", "") == sItem).PerformClick();
        }
    }

    // Answers the program's modal prompts as a user would, in the order given; a message box with
    // no answer left gets OK. Every message box text shown is kept in Seen.
    public sealed class Ui : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        readonly Queue<Action<Form>> _answers;
        readonly HashSet<Form> _done = new HashSet<Form>();
        readonly Timer _timer = new Timer { Interval = 150 };

        public Ui(params Action<Form>[] answers)
        {
            _answers = new Queue<Action<Form>>(answers);
            _timer.Tick += Tick;
            _timer.Start();
        }

        void Tick(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Modal || !f.Visible || _done.Contains(f)) continue;
                _done.Add(f);
                if (IsMessageBox(f)) Seen.Add(Run.Field<string>(f, "msgbox_text"));
                Action<Form> answer = _answers.Count > 0 ? _answers.Dequeue() : IsMessageBox(f) ? Press("OK") : null;
                // Answered from the message loop, not inside Tick, so that the answer may open
                // further prompts that this timer answers in turn.
                if (answer != null) f.BeginInvoke(answer, f);
                return;
            }
        }

        static bool IsMessageBox(Form f)
        {
            return f.GetType().Name == "MessageBoxForm";
        }

        // Presses the button with this text, on a message box or on one of the program's forms.
        public static Action<Form> Press(string sText)
        {
            return f =>
            {
                IEnumerable<Button> buttons = IsMessageBox(f) ? Run.Field<Button[]>(f, "buttons").Where(b => b != null) : All(f).OfType<Button>();
                buttons.First(b => b.Text.Replace("&", "") == sText).PerformClick();
            };
        }

        // Picks the date on the date picker, then presses OK.
        public static Action<Form> PickDate(DateTime dt)
        {
            return f => { All(f).OfType<MonthCalendar>().First().SetDate(dt); Press("OK")(f); };
        }

        // Types into the text box of an input box, then presses OK.
        public static Action<Form> Type(string sText)
        {
            return f =>
            {
                All(f).OfType<TextBox>().First().Text = sText;
                Press("OK")(f);
            };
        }

        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child)) yield return grandChild;
            }
        }

        // Runs the message loop until the condition holds.
        public static void Wait(Func<bool> until, int iSeconds = 60)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds);
            while (!until())
            {
                if (DateTime.Now > dtEnd) throw new TimeoutException("Timed out waiting");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
