/*
 * Drives the main form through its ribbon, Edit tab and Auto tab. After the contacts comparison
 * fills the grid, it checks that rows can be ticked, processed and cancelled, and it checks the
 * timer-driven auto mode that sends contacts and then jobs. Each test seeds the VALNOTEC tables
 * through Db, opens the form and makes a new MYOB company file before starting a menu row or
 * button, because the comparison and the auto pass read both sides when they run. Ui holds the
 * answers to the dialogs the form will show, in order, and records the text of each one it sees.
 * Results are read back from the MYOB Cards and Sales tables and from the link columns written
 * into tblMailAddr and tblJOB.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace TelreZo.Tests
{
    // J13 and J14: the Edit tab after the contacts comparison's part 1, and auto mode on the Auto tab.
    public class EditAutoTests
    {
        // Two contacts with jobs since 1/3/2024, Brown (110000011) and Green (110000012), in a new company file;
        // then the contacts comparison's part 1 from its menu row, the date picker answered.
        static frmrbnMain ContactsPart1()
        {
            // Clearing the three tables first keeps rows from other tests out of the comparison.
            // Both contacts point at the one suburb row, and each gets a job invoiced to itself,
            // created on 10/3/2024, which is after the 1/3/2024 the picker is answered with, so
            // both are listed.
            Db.Clear("tblMailAddr", "tblSuburbs", "tblJOB");
            Db.Exec("INSERT INTO tblSuburbs (fldlngBranchUniqueID, fldtxtSuburb) VALUES (110000001, 'BONDI')");
            foreach (object[] c in new[] { new object[] { 110000011, "Brown", "12", "Smith St" }, new object[] { 110000012, "Green", "4", "Hill Rd" } })
            {
                // The four values of each array fill @p0 to @p3 in order, so the contact ID is
                // @p0, and the next insert reuses it as the job's own ID and its invoice-to ID.
                Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldlngSuburb, fldintIndividual, fldtxtCustomerName, fldtxtStreetNumber, fldtxtStreetName) VALUES (@p0, 110000001, 1, @p1, @p2, @p3)", c);
                Db.Exec("INSERT INTO tblJOB (fldlngBranchUniqueID, fldlngInvoiceTo, flddateRecordCreatedDate) VALUES (@p0, @p0, @p1)", c[0], new DateTime(2024, 3, 10));
            }
            // Points TELREZO_OPENED at a new empty temp file before the form opens.
            Environment.SetEnvironmentVariable("TELREZO_OPENED", Path.GetTempFileName());
            frmrbnMain f = Main.Open();
            // The company file is made after the form opens and before the menu row runs, so the
            // comparison finds a Cards table with no rows.
            Myob.NewCompanyFile();
            // Part 1 shows the date picker and then an OK dialog, so the caller's Ui must already
            // hold those two answers in that order.
            Main.Menu(f, "COMPAREEBSCONTACTSTOMYOBCUSTOMERSPART1");
            return f;
        }

        /// <summary>
        /// Reads the check state of column 0 for every data row, starting at 1 to skip the header
        /// row; with two contacts the array has two entries.
        /// </summary>
        static CheckEnum[] Checks(C1FlexGrid grd)
        {
            return Enumerable.Range(1, grd.Rows.Count - 1).Select(i => grd.GetCellCheck(i, 0)).ToArray();
        }

        // Clicks the ribbon tab, then tells whether it shows this button enabled.
        static bool CanClick(frmrbnMain f, string sTab, string sButton)
        {
            // Switching to the tab first means the button looked up is the one that tab shows.
            Main.Tab(f, sTab);
            return Main.CanClick(f, sButton);
        }

        [Fact]
        public void SelectAllAndNoneTickColumnZeroAndProcessSendsOnlyTheTickedRows()
        {
            // The picker gets 1/3/2024, then OK closes the dialog that follows part 1; no other
            // dialog is answered.
            using (new Ui(Ui.PickDate(new DateTime(2024, 3, 1)), Ui.Press("OK")))
            {
                frmrbnMain f = ContactsPart1();
                C1FlexGrid grd = Main.DataGrid(f);
                // Rows.Count includes the header row, so 2 data rows means both contacts were
                // listed.
                Assert.Equal(2, grd.Rows.Count - 1);
                Main.Button(f, "Edit", "Select All");
                Assert.Equal(new[] { CheckEnum.Checked, CheckEnum.Checked }, Checks(grd));
                Main.Button(f, "Edit", "Select None");
                Assert.Equal(new[] { CheckEnum.Unchecked, CheckEnum.Unchecked }, Checks(grd));
                // The test does not rely on row order: it finds the row whose column 1 holds
                // 110000012 and makes it current.
                grd.Row = Enumerable.Range(1, 2).First(i => (string)grd[i, 1] == "110000012");
                grd.Col = 0;
                // Space on column 0 toggles the current row's tick, so after Select None only the
                // 110000012 row is ticked.
                Run.Call(grd, "OnKeyDown", new KeyEventArgs(Keys.Space));
                Main.Button(f, "Edit", "Process Selection");
                // Only the ticked contact reaches Cards, with its branch ID as the card
                // identification.
                Assert.Equal(new[] { "110000012|Green" }, Myob.Table("SELECT CardIdentification, LastName FROM Cards").Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
                // In branch ID order: the unticked 110000011 keeps link 0, and 110000012 links to
                // card record 1, the only card in the new file.
                Assert.Equal(new[] { 0, 1 }, Db.Table("SELECT fldlngMYOBCustomerTableID FROM tblMailAddr ORDER BY fldlngBranchUniqueID").Rows.Cast<DataRow>().Select(r => (int)r[0]));
                f.Close();
            }
        }

        [Fact]
        public void CancelAsksAndOnlyYesClearsTheGridAndRestoresTheTabs()
        {
            // Four answers are used in order: the date, OK after part 1, No to the first Cancel
            // and Yes to the second.
            Ui ui = new Ui(Ui.PickDate(new DateTime(2024, 3, 1)), Ui.Press("OK"), Ui.Press("No"), Ui.Press("Yes"));
            using (ui)
            {
                frmrbnMain f = ContactsPart1();
                Main.Button(f, "Edit", "Cancel");
                // After No, the header and both data rows stay, Process Selection is still on and
                // File's Tools stays off.
                Assert.Equal(3, Main.DataGrid(f).Rows.Count);
                Assert.True(CanClick(f, "Edit", "Process Selection"));
                Assert.False(CanClick(f, "File", "Tools"));
                Main.Button(f, "Edit", "Cancel");
                // After Yes the grid has no rows at all, not even the header, Edit's processing is
                // off again, and the File and Auto buttons can be clicked.
                Assert.Equal(0, Main.DataGrid(f).Rows.Count);
                Assert.False(CanClick(f, "Edit", "Process Selection"));
                Assert.True(CanClick(f, "File", "Tools"));
                Assert.True(CanClick(f, "Auto", "Start VALNOTEC Jobs to MYOB"));
                // Both Cancel presses asked the same question, so each answer went to that prompt.
                Assert.Equal(2, ui.Seen.Count(s => s == "Do you wish to cancel the current process?"));
                // Nothing was processed, so the new company file still has no cards.
                Assert.Equal(0, Myob.Table("SELECT * FROM Cards").Rows.Count);
                f.Close();
            }
        }

        // A completed job for site 110000031, invoiced to Acme (110000021), one TERM service at this price.
        static void Job(int iId, string sInvoice, decimal dPrice)
        {
            // @p3 fills both the job date and the record creation date; the job is completed with
            // its paperwork returned, and its quote value, the transaction debit and the single
            // service line all carry the same price.
            Db.Exec("INSERT INTO tblJOB (fldlngBranchUniqueID, fldlngCustuID, fldlngEmpuID, fldlngInvoiceTo, flddateJobDate, flddateRecordCreatedDate, fldintPaperworkReturned, fldintCompleted, fldcurrQuoteValue, fldtxtInvoiceNumber) VALUES (@p0, 110000031, 110000001, 110000021, @p3, @p3, 1, 1, @p1, @p2)", iId, dPrice, sInvoice, new DateTime(2024, 3, 12));
            // The transaction's own ID is the job ID plus 100, which keeps it apart from the job
            // ID it points at through fldlngAnyUniqueID and fldlngSourceTableID.
            Db.Exec("INSERT INTO tblTransactions (fldlngBranchUniqueID, fldlngAnyUniqueID, fldlngSourceTableID, fldtxtSourceTableName, fldcurrDebit) VALUES (@p0 + 100, @p0, @p0, 'tblJOB', @p1)", iId, dPrice);
            // One unit of treatment 110000051, which maps to the MYOB treatment with code TERM,
            // the item added to MYOB in the test below.
            Db.Exec("INSERT INTO tblJobService (fldlngJobuID, fldlngTreatmentuID, fldtxtUnit, fldcurrPrice) VALUES (@p0, 110000051, '1', @p1)", iId, dPrice);
        }

        static string[] Sales()
        {
            // Each sale becomes "SaleID|CardRecordID|InvoiceNumber|CustomerPONumber" in SaleID
            // order; a null PO number leaves the last part empty.
            return Myob.Table("SELECT SaleID, CardRecordID, InvoiceNumber, CustomerPONumber FROM Sales ORDER BY SaleID").Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        [Fact]
        public void AutoModePassSendsContactsThenJobsWithoutPromptsEverySixtyOneTicks()
        {
            // Seeds a company contact to invoice, a site customer, an employee and the TERM
            // treatment mapping. The contact has no MYOB link yet, so the pass must create its
            // card before the job can become a sale.
            Db.Clear("tblJOB", "tblTransactions", "tblCustomer", "tblMailAddr", "tblSuburbs", "tblEmployee", "tblJobService", "tblTreatment", "tblMYOBTreatment");
            Db.Exec("INSERT INTO tblSuburbs (fldlngBranchUniqueID, fldtxtSuburb) VALUES (110000001, 'BONDI')");
            Db.Exec("INSERT INTO tblEmployee (fldlngBranchUniqueID, fldtxtFirstName, fldtxtLastName) VALUES (110000001, 'ARLO', 'Smith')");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldlngSuburb, fldintCompany, fldtxtCompanyName, fldtxtStreetNumber, fldtxtStreetName) VALUES (110000021, 110000001, 1, 'Acme', '5', 'Main Rd')");
            Db.Exec("INSERT INTO tblCustomer (fldlngBranchUniqueID, fldtxtCustomerName, fldtxtStreetNumber, fldtxtStreetName, fldlngSuburb) VALUES (110000031, 'Jones', '7', 'High St', 110000001)");
            Db.Exec("INSERT INTO tblMYOBTreatment (fldlngBranchUniqueID, fldtxtTreatmentCode) VALUES (110000041, 'TERM')");
            Db.Exec("INSERT INTO tblTreatment (fldlngBranchUniqueID, fldlngMYOBTreatmentTableID) VALUES (110000051, 110000041)");
            Job(110000101, "1100000555", 220);
            // No answers are queued, because auto mode must not show any dialog; ui.Seen checks
            // this.
            Ui ui = new Ui();
            using (ui)
            {
                frmrbnMain f = Main.Open();
                Myob.NewCompanyFile();
                // One card and one sale already in the file put the new card at record 2 and the
                // new sale after SaleID 5.
                Myob.Exec("INSERT INTO Cards (Name, LastName) VALUES ('Other', 'Other')");
                Myob.Exec("INSERT INTO Items (ItemNumber) VALUES ('TERM')");
                Myob.Exec("INSERT INTO Sales (SaleID, CardRecordID, InvoiceNumber) VALUES (5, 1, '00000005')");
                // Starting auto mode sets the status text, disables the menu grid, lets only Stop
                // be clicked and locks File's Tools.
                Main.Button(f, "Auto", "Start VALNOTEC Jobs to MYOB");
                Assert.Equal("Running Auto Mode", Main.Status(f));
                Assert.False(Main.MenuGrid(f).Enabled);
                Assert.False(Main.CanClick(f, "Start VALNOTEC Jobs to MYOB"));
                Assert.True(Main.CanClick(f, "Stop VALNOTEC Jobs To MYOB"));
                Assert.False(CanClick(f, "File", "Tools"));

                // The form's timer is fetched by field name and ticked by hand, so the test
                // decides when each pass runs instead of waiting on real time.
                Timer tim = Run.Field<Timer>(f, "_timTimer");
                Run.Call(tim, "OnTick", EventArgs.Empty);
                // The first tick runs a pass at once. Invoice 1100000555 is stored as 00000555 and
                // the job ID goes into CustomerPONumber. Sale 6 is on card 2, the card added in
                // the same pass, so contacts are sent before jobs.
                Assert.Equal(new[] { "5|1|00000005|", "6|2|00000555|110000101" }, Sales());
                Assert.Equal("110000021|Acme", string.Join("|", Myob.Table("SELECT CardIdentification, LastName FROM Cards WHERE CardRecordID = 2").Rows[0].ItemArray));
                // The link columns now hold card 2 for the contact and sale 6 for the job.
                Assert.Equal(2, Db.Table("SELECT fldlngMYOBCustomerTableID FROM tblMailAddr").Rows[0][0]);
                Assert.Equal(6, Db.Table("SELECT fldlngMYOBSalesTableID FROM tblJOB").Rows[0][0]);
                Assert.Empty(ui.Seen);
                Assert.Equal("Running Auto Mode", Main.Status(f));
                Assert.False(Main.MenuGrid(f).Enabled);
                // During the pass the form keeps its auto mode state.
                Assert.False(CanClick(f, "File", "Tools"));

                // The next pass comes on the 61st tick.
                Job(110000102, "1100000556", 330);
                // A new job is waiting, but the next sixty ticks add no sale.
                for (int i = 0; i < 60; i++) Run.Call(tim, "OnTick", EventArgs.Empty);
                Assert.Equal(2, Sales().Length);
                // The 61st tick after the first pass sends the new job as SaleID 7 on the same
                // card 2; no second card is made for the contact.
                Run.Call(tim, "OnTick", EventArgs.Empty);
                Assert.Equal("7|2|00000556|110000102", Sales().Last());

                // Stopping returns the form to its normal state, still with no dialog seen.
                Main.Button(f, "Auto", "Stop VALNOTEC Jobs To MYOB");
                Assert.Equal("Auto Mode Stopped", Main.Status(f));
                Assert.True(Main.MenuGrid(f).Enabled);
                Assert.True(Main.CanClick(f, "Start VALNOTEC Jobs to MYOB"));
                Assert.False(Main.CanClick(f, "Stop VALNOTEC Jobs To MYOB"));
                Assert.True(CanClick(f, "File", "Tools"));
                Assert.Empty(ui.Seen);
                f.Close();
            }
        }
    }
}
