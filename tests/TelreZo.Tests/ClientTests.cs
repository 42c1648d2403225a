/*
 * Tests drive the main form's company and individual client lists and the client dialog against
 * tblMailAddr and tblSuburbs. Each test clears the tables, inserts rows with fldlngBranchUniqueID
 * values from 110000001 up, opens the main form, runs a menu or popup command, and then checks the
 * grid cells, the texts in ui.Seen and the stored rows. Dialog answers are lambdas passed to new
 * Ui(...), which type into named controls through Fill and Suburb and press OK, Delete or Cancel.
 * Lists are run again after each add, edit or delete to show the saved state.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace TelreZo.Tests
{
    // J2-J6: the client lists and the client dialog.
    public class ClientTests
    {
        [Fact]
        public void CompanyListShowsUndeletedCompaniesByName()
        {
            // Two live companies, one deleted company and one individual: only the two live
            // companies may be listed, giving a header row plus two.
            Db.Clear("tblMailAddr");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName, fldtxtTradingName, fldtxtPhone) VALUES (110000001, 1, 'Zeta Pty Ltd', 'Zeta', '9000 0001')");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName) VALUES (110000002, 1, 'Acme Pty Ltd')");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName, fldintDeleted) VALUES (110000003, 1, 'Gone Pty Ltd', 1)");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintIndividual, fldtxtCustomerName) VALUES (110000004, 1, 'Smith')");
            using (new Ui())
            {
                frmrbnMain f = Main.Open();
                Main.Menu(f, "LISTCLIENTSCOMPANY");
                C1FlexGrid grd = Main.DataGrid(f);
                Assert.Equal(3, grd.Rows.Count);
                Assert.Equal("Company Name", grd[0, 1]);
                // Rows are sorted by company name, so Acme precedes Zeta, and column 0 holds the
                // branch ID.
                Assert.Equal(new object[] { 110000002, "Acme Pty Ltd", 110000001, "Zeta Pty Ltd" }, new[] { grd[1, 0], grd[1, 1], grd[2, 0], grd[2, 1] });
                // Column 0, the branch ID, is kept but hidden.
                Assert.False(Run.Field<bool>(grd.Cols[0], "vis"));
                Main.Tab(f, "File");
                // Tools on the File tab stays clickable while a list is shown.
                Assert.True(Main.CanClick(f, "Tools"));
                f.Close();
            }
        }

        [Fact]
        public void IndividualListShowsUndeletedIndividualsByName()
        {
            // Mirror of the company case: two live individuals, one deleted, and one company that
            // must not appear.
            Db.Clear("tblMailAddr");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintIndividual, fldtxtCustomerName, fldtxtTitle) VALUES (110000001, 1, 'Young', 'Mr')");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintIndividual, fldtxtCustomerName) VALUES (110000002, 1, 'Brown')");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintIndividual, fldtxtCustomerName, fldintDeleted) VALUES (110000003, 1, 'Gone', 1)");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName) VALUES (110000004, 1, 'Acme Pty Ltd')");
            using (new Ui())
            {
                frmrbnMain f = Main.Open();
                Main.Menu(f, "LISTCLIENTSINDIVIDUALS");
                C1FlexGrid grd = Main.DataGrid(f);
                // Brown sorts before Young, and the title "Mr" shows in column 4 of Young's row.
                Assert.Equal(new object[] { "Customer Name", "Brown", "Young", "Mr" }, new[] { grd[0, 1], grd[1, 1], grd[2, 1], grd[2, 4] });
                Assert.Equal(3, grd.Rows.Count);
                Assert.False(Run.Field<bool>(grd.Cols[0], "vis"));
                f.Close();
            }
        }

        [Fact]
        public void AddFromMenuRefusesAnEmptyNameThenSavesTheCompany()
        {
            Db.Clear("tblMailAddr");
            int iSuburb = NewSuburb();
            // The first OK is pressed with an empty name and must be refused with one message,
            // leaving the dialog open so the same lambda can fill it and press OK again.
            using (Ui ui = new Ui(f => { Ui.Press("OK")(f); Fill(f, "txtCompanyName", "Acme Pty Ltd", "txtPhone", "9000 0001", "txtStreetName", "Hay St"); Suburb(f, "SUBIACO"); Ui.Press("OK")(f); }))
            {
                frmrbnMain f = Main.Open();
                Main.Menu(f, "CLIENTADD");
                Assert.Equal(new[] { "Please enter the company name." }, ui.Seen);
                Main.Menu(f, "LISTCLIENTSCOMPANY");
                C1FlexGrid grd = Main.DataGrid(f);
                // Two rows means the header plus Acme; column 3 holds the phone number.
                Assert.Equal(new object[] { 2, "Acme Pty Ltd", "9000 0001" }, new[] { grd.Rows.Count, grd[1, 1], grd[1, 3] });
                f.Close();
            }
            // Adding 110000000 to fldlngUniqueID must equal the branch ID, e.g. UniqueID 1 gives
            // 110000001, and fldlngSuburb holds the suburb's branch ID 110000007 returned by
            // NewSuburb.
            object[] r = Db.Table("SELECT fldlngUniqueID + 110000000, fldlngBranchUniqueID, fldintCompany, fldintIndividual, fldlngSuburb, fldtxtStreetName FROM tblMailAddr").Rows.Cast<DataRow>().Single().ItemArray;
            Assert.Equal(new object[] { r[0], r[0], 1, 0, iSuburb, "Hay St" }, r);
        }

        [Fact]
        public void PopupAddOnTheIndividualListSavesAnIndividual()
        {
            Db.Clear("tblMailAddr");
            string sTitle = null;
            using (new Ui(f => { sTitle = f.Text; Fill(f, "txtCustomerName", "Brown", "txtTitle", "Ms"); Ui.Press("OK")(f); }))
            {
                frmrbnMain f = Main.Open();
                Main.Menu(f, "LISTCLIENTSINDIVIDUALS");
                // Row 0 is the header row, so Add works even on an empty list.
                Main.Popup(f, 0, "Add");
                Main.Menu(f, "LISTCLIENTSINDIVIDUALS");
                C1FlexGrid grd = Main.DataGrid(f);
                Assert.Equal(new object[] { 2, "Brown", "Ms" }, new[] { grd.Rows.Count, grd[1, 1], grd[1, 4] });
                f.Close();
            }
            Assert.Equal("New Individual Client", sTitle);
            // The Add on the individual list stores fldintCompany 0 and fldintIndividual 1.
            Assert.Equal(new object[] { 0, 1 }, Db.Table("SELECT fldintCompany, fldintIndividual FROM tblMailAddr").Rows[0].ItemArray);
        }

        [Fact]
        public void DoubleClickEditsTheListedClient()
        {
            Db.Clear("tblMailAddr");
            int iSuburb = NewSuburb();
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName, fldtxtPhone) VALUES (110000001, 1, 'Acme Pty Ltd', '9000 0001')");
            // Only Beta has a suburb, so the dialog's cboSuburb text shows which row was opened.
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName, fldtxtPhone, fldlngSuburb) VALUES (110000002, 1, 'Beta Pty Ltd', '9000 0002', @p0)", iSuburb);
            string[] shown = null;
            using (new Ui(f =>
            {
                shown = new[] { f.Text, Text(f, "txtCompanyName"), Text(f, "txtPhone"), Text(f, "cboSuburb") };
                Fill(f, "txtCompanyName", "Omega Pty Ltd", "txtPhone", "9000 0003");
                Ui.Press("OK")(f);
            }))
            {
                frmrbnMain f = Main.Open();
                // An edit with no client listed fails; the list after it still runs.
                Record.Exception(() => Main.Popup(f, -1, "Edit"));
                Main.Menu(f, "LISTCLIENTSCOMPANY");
                C1FlexGrid grd = Main.DataGrid(f);
                // With Acme and Beta sorted by name, row 2 is Beta; after the rename Omega still
                // sorts second.
                grd.Row = 2;
                // OnDoubleClick is a protected method, so it is invoked by name on the grid.
                Run.Call(grd, "OnDoubleClick", EventArgs.Empty);
                Main.Menu(f, "LISTCLIENTSCOMPANY");
                Assert.Equal(new object[] { 3, "Acme Pty Ltd", "Omega Pty Ltd", "9000 0003" }, new[] { grd.Rows.Count, grd[1, 1], grd[2, 1], grd[2, 3] });
                f.Close();
            }
            Assert.Equal(new[] { "Edit Company Client", "Beta Pty Ltd", "9000 0002", "SUBIACO" }, shown);
            // Still two rows, so the edit updated Beta in place and inserted nothing.
            Assert.Equal(2, Db.Table("SELECT * FROM tblMailAddr").Rows.Count);
        }

        [Theory]
        [InlineData("YES", "Duplicate", null)]
        [InlineData("yes", "Duplicate", null)]
        [InlineData("YES", " ", "No explanation was given. Request failed to process")]
        public void DeleteNeedsYesAndAReason(string sConfirm, string sReason, string sRefusal)
        {
            Db.Clear("tblMailAddr", "tblActionLog");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName) VALUES (110000001, 1, 'Acme Pty Ltd')");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName) VALUES (110000002, 1, 'Beta Pty Ltd')");
            // Only the exact upper-case "YES" with a non-blank reason deletes; "yes" is turned
            // down without a message, and a blank reason gives the refusal text.
            bool bDeleted = sConfirm == "YES" && sRefusal == null;
            // After Delete the dialog is still visible only when the delete was refused, and
            // Cancel then closes it; sConfirm and sReason are supplied, in that order, as typed
            // answers.
            using (Ui ui = new Ui(f => { Ui.Press("Delete")(f); if (f.Visible) Ui.Press("Cancel")(f); }, Ui.Type(sConfirm), Ui.Type(sReason)))
            {
                frmrbnMain f = Main.Open();
                Main.Menu(f, "LISTCLIENTSCOMPANY");
                Main.Popup(f, 2, "Delete");
                Main.Menu(f, "LISTCLIENTSCOMPANY");
                C1FlexGrid grd = Main.DataGrid(f);
                Assert.Equal(bDeleted ? 2 : 3, grd.Rows.Count);
                Assert.Equal("Acme Pty Ltd", grd[1, 1]);
                Assert.Equal(sRefusal == null ? new string[0] : new[] { sRefusal }, ui.Seen);
                f.Close();
            }
            // The delete is soft: Beta's row stays, with fldintDeleted set to 1.
            Assert.Equal(bDeleted ? 1 : 0, Db.Table("SELECT fldintDeleted FROM tblMailAddr WHERE fldlngBranchUniqueID = 110000002").Rows[0][0]);
            string[] log = Db.Table("SELECT fldtxtInternalDescription FROM tblActionLog").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
            // The log entry holds the branch ID, today's date as dd/MM/yyyy, a CRLF and the
            // reason; no entry is written when the delete is refused.
            Assert.Equal(bDeleted ? new[] { "???? Deleted Mailing ID - 110000002 on " + DateTime.Now.ToString("dd/MM/yyyy") + "\r\nReason - Duplicate" } : new string[0], log);
        }

        /// <summary>
        /// Clears tblSuburbs, adds SUBIACO and PERTH, and returns SUBIACO's branch ID for tests to
        /// store in fldlngSuburb.
        /// </summary>
        static int NewSuburb()
        {
            Db.Clear("tblSuburbs");
            Db.Exec("INSERT INTO tblSuburbs (fldlngBranchUniqueID, fldtxtSuburb, fldintPostCode) VALUES (110000007, 'SUBIACO', 6008)");
            Db.Exec("INSERT INTO tblSuburbs (fldlngBranchUniqueID, fldtxtSuburb, fldintPostCode) VALUES (110000008, 'PERTH', 6000)");
            return 110000007;
        }

        // Types into the client dialog's text boxes, named as in frmClient.Designer.cs.
        static void Fill(Form f, params string[] namesAndValues)
        {
            // Arguments are name/value pairs; an odd count throws at i + 1, and First throws when
            // no control has the name.
            for (int i = 0; i < namesAndValues.Length; i += 2)
                Ui.All(f).First(c => c.Name == namesAndValues[i]).Text = namesAndValues[i + 1];
        }

        /// <summary>
        /// Reads the text of the first control with this name, throwing when there is none.
        /// </summary>
        static string Text(Form f, string sName) { return Ui.All(f).First(c => c.Name == sName).Text; }

        static void Suburb(Form f, string sSuburb)
        {
            ComboBox cbo = Ui.All(f).OfType<ComboBox>().First(c => c.Name == "cboSuburb");
            // FindStringExact returns -1 for an unknown suburb, which clears the selection instead
            // of throwing.
            cbo.SelectedIndex = cbo.FindStringExact(sSuburb);
        }

        // Answers a prompt after the timer tick returns, so that the prompts it opens get answered too.
    }
}
