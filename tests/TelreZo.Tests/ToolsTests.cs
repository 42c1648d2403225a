/*
 * Exercises the Tools dialog opened from the File tab and the Exit button. Tools queues one answer
 * that runs the test's work on the dialog and then presses Close, followed by answers for any
 * dialogs the work opens, in order. EditSetting and Popup drive the settings grid through its
 * context menu. They pick a row by its item name, move to the Data column, choose Edit, type into
 * the editor's TextBox and end with a popup item. Results are read back from the VALNOTEC3 config
 * through clsMisc, and from the tables through Db.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Misc.Misc;
using Xunit;

namespace TelreZo.Tests
{
    // J15 and J16: the Tools dialog and Exit on the File tab.
    public class ToolsTests
    {
        /// <summary>
        /// The config the settings editor writes; every settings assertion reads this file.
        /// </summary>
        const string ToolsCfg = @"C:\SID\valnotec3\VALNOTEC3.cfg";

        // Opens File -> Tools and does the given work on the dialog, then closes it.
        static Ui Tools(frmrbnMain f, Action<Form> work, params Action<Form>[] nested)
        {
            // The work answer must come first because the Tools dialog is the first form shown.
            // Nested answers follow in the order their dialogs appear.
            Ui ui = new Ui(new Action<Form>[] { d => { work(d); Ui.Press("Close")(d); } }.Concat(nested).ToArray());
            // Main.Button returns once the dialog closes; the Ui is then disposed, but its Seen
            // list stays readable.
            using (ui) Main.Button(f, "File", "Tools");
            return ui;
        }

        // Edits the Data cell of the settings row with this item, then picks the popup item.
        static Action<Form> EditSetting(string sItem, string sValue, string sPopup)
        {
            return d =>
            {
                C1FlexGrid grd = Ui.All(d).OfType<C1FlexGrid>().Single();
                // The search starts at row 1 to skip the header; First throws when no row has this
                // item name.
                grd.Row = Enumerable.Range(1, grd.Rows.Count - 1).First(i => (string)grd[i, 1] == sItem);
                grd.Col = 2;
                Popup(grd, "Edit");
                // Single requires exactly one TextBox inside the grid, the editor that Edit
                // opened.
                Ui.All(grd).OfType<TextBox>().Single().Text = sValue;
                Popup(grd, sPopup);
            };
        }

        static void Popup(C1FlexGrid grd, string sItem)
        {
            grd.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Text == sItem).PerformClick();
        }

        [Fact]
        public void EditSettingsSavesTheConfigFile()
        {
            frmrbnMain f = Main.Open();
            // Edit Settings opens the settings dialog, which the queued EditSetting answer
            // handles.
            Tools(f, Ui.Press("Edit Settings"), EditSetting("ConfigFile", @"C:\JDOE\TelreZo\Other.cfg", "Save and Close"));
            f.Close();

            Assert.Equal(@"C:\JDOE\TelreZo\Other.cfg", clsMisc.Instance.IniReadValue("TelreZo", "ConfigFile", ToolsCfg));
            // The connection string entry is still present after the save, so saving keeps the
            // keys that were not edited.
            Assert.StartsWith("Provider=SQLOLEDB;", clsMisc.Instance.IniReadValue("TelreZo", "VALNOTECConnectionString", ToolsCfg));
        }

        /// <summary>
        /// Cancel and Close after an unsaved edit must ask "Save any changes?". No keeps the old
        /// ConfigFile value, and Yes writes Other.cfg.
        /// </summary>
        [Theory]
        [InlineData("No", @"C:\JDOE\TelreZo\TelreZo.cfg")]
        [InlineData("Yes", @"C:\JDOE\TelreZo\Other.cfg")]
        public void ClosingUnsavedSettingsAsksWhetherToSave(string sAnswer, string sExpected)
        {
            frmrbnMain f = Main.Open();
            Ui ui = Tools(f, Ui.Press("Edit Settings"), EditSetting("ConfigFile", @"C:\JDOE\TelreZo\Other.cfg", "Cancel and Close"), Ui.Press(sAnswer));
            f.Close();

            Assert.Equal(new[] { "Save any changes?" }, ui.Seen);
            Assert.Equal(sExpected, clsMisc.Instance.IniReadValue("TelreZo", "ConfigFile", ToolsCfg));
        }

        [Fact]
        public void EditorKeepsTheHeaderOpensFilesFromASectionAndOffersEditsAfterASave()
        {
            frmrbnMain f = Main.Open();
            Ui ui = Tools(f, Ui.Press("Edit Settings"), d =>
            {
                C1FlexGrid grd = Ui.All(d).OfType<C1FlexGrid>().Single();
                // With no data row chosen, Delete must do nothing and show no message; the one
                // message asserted below checks that.
                Popup(grd, "Delete"); // no data row picked yet
                grd.Row = 1;
                // Opens a file dialog, answered by the first nested "Cancel".
                Popup(grd, "Select File");
                // Saves Other.cfg while the dialog stays open, so the following edit is a fresh
                // unsaved change.
                EditSetting("ConfigFile", @"C:\JDOE\TelreZo\Other.cfg", "Save")(d);
                grd.Row = Enumerable.Range(1, grd.Rows.Count - 1).First(i => (string)grd[i, 1] == "ConfigFile");
                Popup(grd, "Edit");
                Ui.All(grd).OfType<TextBox>().Single().Text = @"C:\JDOE\TelreZo\Third.cfg";
                grd.Row = 1; // a click on another row ends the edit
                // The unsaved Third.cfg edit raises "Save any changes?", answered "Yes" by the
                // second nested answer.
                Popup(grd, "Cancel and Close");
            }, Ui.Press("Cancel"), Ui.Press("Yes"));
            f.Close();

            Assert.Equal(new[] { "Save any changes?" }, ui.Seen);
            Assert.Equal(@"C:\JDOE\TelreZo\Third.cfg", clsMisc.Instance.IniReadValue("TelreZo", "ConfigFile", ToolsCfg));
        }

        [Fact]
        public void RemoveMyobCustomerLinksClearsTheMailAddresses()
        {
            frmrbnMain f = Main.Open();
            Db.Clear("tblMailAddr");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldtxtCustomerName, fldlngMYOBCustomerTableID) VALUES (110000001, 'Smith', 7)");
            // The link on the seeded row, MYOB ID 7, must be reset to 0.
            Tools(f, Ui.Press("Remove MYOB Customer Links"));
            f.Close();

            Assert.Equal(0, Db.Table("SELECT fldlngMYOBCustomerTableID FROM tblMailAddr").Rows[0][0]);
        }

        [Fact]
        public void RemoveMyobJobLinksClearsJobsSentBetweenTheDates()
        {
            frmrbnMain f = Main.Open();
            Db.Clear("tblJOB", "tblTransactions");
            // Only this job's date is expected inside the 1 to 31 March range set below; the
            // second job keeps sales ID 6.
            Db.Exec("INSERT INTO tblJOB (fldlngBranchUniqueID, fldlngMYOBSalesTableID, flddateMYOBSentToDate) VALUES (110000001, 5, '03/10/2026')");
            Db.Exec("INSERT INTO tblJOB (fldlngBranchUniqueID, fldlngMYOBSalesTableID, flddateMYOBSentToDate) VALUES (110000002, 6, '05/10/2026')");
            Db.Exec("INSERT INTO tblTransactions (fldlngAnyUniqueID, fldlngMYOBSalesTableID) VALUES (110000001, 5)");
            Db.Exec("INSERT INTO tblTransactions (fldlngAnyUniqueID, fldlngMYOBSalesTableID) VALUES (110000002, 6)");
            string sLabel = null;
            Tools(f, d =>
            {
                Ui.All(d).OfType<DateTimePicker>().Single(c => c.Name == "dtpStartDate").Value = new DateTime(2026, 3, 1);
                Ui.All(d).OfType<DateTimePicker>().Single(c => c.Name == "dtpEndDate").Value = new DateTime(2026, 3, 31);
                Ui.Press("Remove MYOB Job Links")(d);
                sLabel = Ui.All(d).Single(c => c.Name == "lblStatus").Text;
            });
            f.Close();

            Assert.Equal("COMPLETED", sLabel);
            DataTable dtJobs = Db.Table("SELECT fldlngBranchUniqueID, fldlngMYOBSalesTableID, flddateMYOBSentToDate FROM tblJOB ORDER BY fldlngBranchUniqueID");
            // The job inside the range gets sales ID 0 and a sent-to date of 1 January 1980; the
            // job outside it keeps ID 6.
            Assert.Equal(new object[] { 0, new DateTime(1980, 1, 1), 6 }, new[] { dtJobs.Rows[0][1], dtJobs.Rows[0][2], dtJobs.Rows[1][1] });
            DataTable dtTrans = Db.Table("SELECT fldlngMYOBSalesTableID FROM tblTransactions ORDER BY fldlngAnyUniqueID");
            // The transaction row of the cleared job loses its sales ID too, matched by
            // fldlngAnyUniqueID.
            Assert.Equal(new object[] { 0, 6 }, new[] { dtTrans.Rows[0][0], dtTrans.Rows[1][0] });
        }

        [Fact]
        public void RelinkSetsTheMyobIdsFromCardIdentification()
        {
            frmrbnMain f = Main.Open();
            Myob.NewCompanyFile();
            // CardIdentification '110000001' equals the first mail address's branch ID, so card 21
            // is the one to relink.
            Myob.Exec("INSERT INTO Cards (CardRecordID, CardIdentification, Name) VALUES (21, '110000001', 'Smith')");
            Myob.Exec("INSERT INTO Cards (CardRecordID, CardIdentification, Name) VALUES (22, '*None', 'Jones')");
            Db.Clear("tblMailAddr");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldtxtCustomerName, fldlngMYOBCustomerTableID) VALUES (110000001, 'Smith', 3)");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldtxtCustomerName, fldlngMYOBCustomerTableID) VALUES (110000002, 'Jones', 4)");
            string sLabel = null;
            Tools(f, d => { Ui.Press("Relink VALNOTEC with MYOB")(d); sLabel = Ui.All(d).Single(c => c.Name == "lblStatus").Text; });
            f.Close();

            // The count covers only linked records: card 21 is linked, and the "*None" card is
            // not.
            Assert.Equal("COMPLETED - 1 Records", sLabel);
            DataTable dt = Db.Table("SELECT fldlngMYOBCustomerTableID FROM tblMailAddr ORDER BY fldlngBranchUniqueID");
            // The first address takes card 21's CardRecordID, and the second, with no matching
            // card, drops from 4 to 0.
            Assert.Equal(new object[] { 21, 0 }, new[] { dt.Rows[0][0], dt.Rows[1][0] });
        }

        [Fact]
        public void ExitIsRefusedWhileAProcessRunsAndOtherwiseEnds()
        {
            frmrbnMain f = Main.Open();
            Ui ui;
            // The client dialog of Add Client is open, so a process is running.
            using (ui = new Ui(d => { Run.Call(f, "btnToolsExit_Click", null, EventArgs.Empty); Ui.Press("Cancel")(d); }))
                Main.Menu(f, "CLIENTADD");
            Assert.Equal(new[] { "Please cancel the current process before trying to exit" }, ui.Seen);
            // The refused Exit leaves the main window shown.
            Assert.True(f.Visible);

            f.Close();
            f = Main.Open();
            Main.Button(f, "File", "Exit");
            // With no process running, Exit closes or hides the window within the wait.
            Ui.Wait(() => f.IsDisposed || !f.Visible, 10);
        }
    }
}
