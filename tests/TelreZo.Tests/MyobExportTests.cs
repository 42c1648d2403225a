/*
 * Runs the contacts and jobs comparisons end to end from their menu rows. Each test seeds VALNOTEC
 * rows, fills a fresh MYOB company file, answers the date picker and dialogs, ticks rows and
 * processes them. It then checks the resulting cards, sales and sale lines, the link IDs written
 * back to tblMailAddr, tblJOB and tblTransactions, and the notes and error files. The last Ui
 * handler runs while the final dialog is open and copies the grid at that moment, which is how the
 * tests see which rows stayed after processing. Processing must not throw, and the error file must
 * be among the paths recorded in the file that Opened sets up. The developer short-term test
 * checks that its grid depends on a Yes or No answer.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

namespace TelreZo.Tests
{
    // J9, J11, J17: VALNOTEC contacts and jobs sent to MYOB, and the developer test, started from their menu rows.
    public class MyobExportTests
    {
        [Fact]
        public void ContactsFromTheStartDateBecomeOrUpdateMyobCardsAndAreLinked()
        {
            Db.Clear("tblMailAddr", "tblSuburbs", "tblJOB");
            // The single suburb row carries a postcode, state and country, so the card's address
            // fields can be checked.
            Db.Exec("INSERT INTO tblSuburbs (fldlngBranchUniqueID, fldtxtSuburb, fldintPostCode, fldtxtState, fldtxtCountry) VALUES (110000001, 'BONDI', 2026, 'NSW', 'AUSTRALIA')");
            Contact(110000011, "fldintIndividual, fldtxtCustomerName, fldtxtOtherName, fldtxtStreetNumber, fldtxtStreetName, fldtxtPhone", "1, 'Brown', 'Alice', '12', 'Smith St', '9000 0001'", new DateTime(2024, 3, 10));
            Contact(110000012, "fldintCompany, fldtxtCompanyName, fldtxtStreetNumber, fldtxtStreetName", "1, 'Acme Pty Ltd', '5', 'Main Rd'", new DateTime(2024, 3, 11));
            // This contact's job was created before 1/3/2024, so it is left out of the grid.
            Contact(110000013, "fldintIndividual, fldtxtCustomerName", "1, 'Old'", new DateTime(2024, 2, 1));
            Contact(110000014, "fldintIndividual, fldtxtCustomerName", "1, 'Green'", new DateTime(2024, 3, 12));
            // White is card 2 in MYOB, but card 3 (linked to contact 110000016) holds White's ID: card 3 gets its own ID back.
            Contact(110000015, "fldintIndividual, fldtxtCustomerName, fldtxtStreetNumber, fldtxtStreetName", "1, 'White', '3', 'Low St'", new DateTime(2024, 3, 12));
            // Already linked to card 3, so it does not appear in the grid.
            Contact(110000016, "fldintIndividual, fldtxtCustomerName, fldlngMYOBCustomerTableID", "1, 'Stale', 3", new DateTime(2024, 3, 12));
            string sOpened = Opened();
            object[] left = null;
            frmrbnMain f = null;
            // The third handler answers the dialog after processing, but first copies column 1 of
            // the grid as it stands at that moment.
            using (new Ui(Ui.PickDate(new DateTime(2024, 3, 1)), Ui.Press("OK"), fm => { left = Ids(Main.DataGrid(f)); Ui.Press("OK")(fm); }))
            {
                f = Main.Open();
                Myob.NewCompanyFile();
                // Card 1 matches the company by name and address, so it is updated rather than
                // added.
                Myob.Exec("INSERT INTO Cards (Name, LastName) VALUES ('Acme Pty Ltd', 'Acme Pty Ltd')");
                Myob.Exec("INSERT INTO Cards (Name, LastName, IsIndividual) VALUES ('White', 'White', 'Y')");
                Myob.Exec("INSERT INTO Cards (CardIdentification, Name, LastName, IsIndividual) VALUES ('110000015', 'Stale', 'Stale', 'Y')");
                Myob.Exec("INSERT INTO Address (CardRecordID, Street, StreetLine1, City) VALUES (1, '5 Main Rd', '5 Main Rd', 'BONDI'), (2, '3 Low St', '3 Low St', 'BONDI')");
                Main.Menu(f, "COMPAREEBSCONTACTSTOMYOBCUSTOMERSPART1");
                C1FlexGrid grd = Main.DataGrid(f);
                // 110000013 is out by date and 110000016 by its existing link; sorting avoids
                // relying on row order.
                Assert.Equal(new object[] { "110000011", "110000012", "110000014", "110000015" }, Ids(grd).OrderBy(o => o).ToArray());
                Main.Button(f, "Edit", "Select All");
                // The grid row is one more than the position in Ids, because row 0 is the header.
                grd.Row = Array.IndexOf(Ids(grd), "110000014") + 1;
                grd.Col = 0;
                // Unticks 110000014, the only row not ticked after Select All.
                Run.Call(grd, "OnKeyDown", new KeyEventArgs(Keys.Space));
                // Any exception is captured here and asserted null at the end, after the checks
                // that show what was written.
                Exception ex = Record.Exception(() => Main.Button(f, "Edit", "Process Selection"));
                // Still in the grid after processing: the unticked 110000014 and 110000015, whose
                // added card could not be found.
                Assert.Equal(new object[] { "110000014", "110000015" }, left.OrderBy(o => o).ToArray());
                // Card 1 gets the company's ID, and card 2 keeps *None while card 3 carries
                // 110000016, the contact linked to it. The new card 4 takes its contact's street,
                // suburb, state, postcode and phone.
                Assert.Equal(new[] { "1|110000012|Acme Pty Ltd||N|5 Main Rd|BONDI|||", "2|*None|White||Y|3 Low St|BONDI|||", "3|110000016|Stale||Y|||||",
                    "4|110000011|Brown|Alice|Y|12 Smith St|BONDI|NSW|2026|9000 0001" },
                    Myob.Table("SELECT CardRecordID, CardIdentification, LastName, FirstName, IsIndividual, StreetLine1, City, State, Postcode, Phone1 FROM Cards LEFT JOIN Address USING (CardRecordID) ORDER BY CardRecordID")
                    .Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
                // The contact whose ID sat on another card is written to the error file.
                Assert.Contains("Failed to find newly added MYOB Card; VALNOTEC Customer 110000015 not updated", File.ReadAllText(@"C:\PELRORIX\TelreZo\CCompareVALNOTECContactsToMYOBCustomersERRORS.txt"));
                string sNotes = File.ReadAllText(@"C:\PELRORIX\TelreZo\CCompareVALNOTECContactsToMYOBCustomersNotes.txt");
                // The notes file records each contact that was added or updated.
                Assert.Contains("Adding - Individual, Brown, 12 Smith St", sNotes);
                Assert.Contains("Already exists, updating - Company, Acme Pty Ltd, 5 Main Rd", sNotes);
                DataTable dtLinks = Db.Table("SELECT fldlngBranchUniqueID, fldlngMYOBCustomerTableID FROM tblMailAddr ORDER BY fldlngBranchUniqueID");
                // In branch ID order: 110000011 links to the new card 4 and 110000012 to card 1;
                // 13, 14 and 15 stay 0, and 16 keeps card 3.
                Assert.Equal(new[] { 4, 1, 0, 0, 0, 3 }, dtLinks.Rows.Cast<DataRow>().Select(r => (int)r[1]).ToArray());
                Assert.Null(ex);
                // The error file path was written to the file set up by Opened.
                Assert.Contains("CCompareVALNOTECContactsToMYOBCustomersERRORS.txt", File.ReadAllText(sOpened));
                f.Close();
            }
        }

        [Fact]
        public void JobsFromTheStartDateBecomeMyobSalesUnlessTotalsDisagreeOrTheInvoiceExists()
        {
            // Seeds one invoice-to company already linked to card 1, a site customer, an employee
            // and two treatments mapped to TERM and PEST.
            Db.Clear("tblJOB", "tblTransactions", "tblCustomer", "tblMailAddr", "tblSuburbs", "tblEmployee", "tblJobService", "tblTreatment", "tblMYOBTreatment");
            Db.Exec("INSERT INTO tblSuburbs (fldlngBranchUniqueID, fldtxtSuburb) VALUES (110000001, 'BONDI')");
            Db.Exec("INSERT INTO tblEmployee (fldlngBranchUniqueID, fldtxtFirstName, fldtxtLastName) VALUES (110000001, 'ARLO', 'Smith')");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName, fldlngMYOBCustomerTableID) VALUES (110000021, 1, 'Acme', 1)");
            Db.Exec("INSERT INTO tblCustomer (fldlngBranchUniqueID, fldtxtCustomerName, fldtxtStreetNumber, fldtxtStreetName, fldlngSuburb) VALUES (110000031, 'Jones', '7', 'High St', 110000001)");
            Db.Exec("INSERT INTO tblMYOBTreatment (fldlngBranchUniqueID, fldtxtTreatmentCode) VALUES (110000041, 'TERM'), (110000042, 'PEST')");
            Db.Exec("INSERT INTO tblTreatment (fldlngBranchUniqueID, fldlngMYOBTreatmentTableID) VALUES (110000051, 110000041), (110000052, 110000042)");
            // Debit 330 equals 220 for TERM plus 2 × 55 for PEST, and the job has no invoice
            // number.
            Job(110000101, new DateTime(2024, 3, 12), "", 330, 220, 55);
            // Debit 200 against lines that add up to 110, so the totals disagree.
            Job(110000102, new DateTime(2024, 3, 13), "1100000888", 200, 110, 0);
            // Its invoice number matches sale 00000777, which is already in MYOB.
            Job(110000103, new DateTime(2024, 3, 14), "1100000777", 220, 220, 0);
            // Dated before 1/3/2024, so it is not listed.
            Job(110000104, new DateTime(2024, 2, 1), "", 220, 220, 0);
            string sOpened = Opened();
            object[] left = null;
            Color[] colours = null;
            frmrbnMain f = null;
            using (new Ui(Ui.PickDate(new DateTime(2024, 3, 1)), Ui.Press("OK"), fm =>
            {
                C1FlexGrid g = Main.DataGrid(f);
                left = Ids(g);
                // Also records each data row's back colour, so the marking of the total mismatch
                // can be checked.
                colours = Enumerable.Range(1, g.Rows.Count - 1).Select(i => g.Rows[i].StyleNew.BackColor).ToArray();
                Ui.Press("OK")(fm);
            }))
            {
                f = Main.Open();
                Myob.NewCompanyFile();
                Myob.Exec("INSERT INTO Cards (Name, LastName) VALUES ('Acme', 'Acme')");
                Myob.Exec("INSERT INTO Items (ItemNumber) VALUES ('TERM'), ('PEST')");
                // The new sale is expected as 6, one past the highest existing SaleID.
                Myob.Exec("INSERT INTO Sales (SaleID, CardRecordID, InvoiceNumber) VALUES (2, 1, '2'), (5, 1, '00000777')");
                Main.Menu(f, "COMPAREEBSJOBSTOMYOBSALESPART1");
                C1FlexGrid grd = Main.DataGrid(f);
                Assert.Equal(new object[] { "110000101", "110000102", "110000103" }, Ids(grd).OrderBy(o => o).ToArray());
                Main.Button(f, "Edit", "Select All");
                Exception ex = Record.Exception(() => Main.Button(f, "Edit", "Process Selection"));
                // Still in the grid after processing: the two jobs that were refused.
                Assert.Equal(new object[] { "110000102", "110000103" }, left.OrderBy(o => o).ToArray());
                // The row whose totals disagree is painted LemonChiffon.
                Assert.Equal(Color.LemonChiffon, colours[Array.IndexOf(left, "110000102")]);
                // The job without an invoice number becomes sale 6 with invoice number 5. Its job
                // ID goes in as the PO number, with the job date, a balance of 330 and a memo of
                // the site address, employee and service codes.
                Assert.Equal(new[] { "2|2|||0|0|", "5|00000777|||0|0|", "6|5|110000101|12/03/2024 12:00:00 AM|330|0|Jones 7 High St BONDI; ARLO Smith; TERM,PEST" },
                    Myob.Table("SELECT SaleID, InvoiceNumber, CustomerPONumber, InvoiceDate, OutstandingBalance, TotalPaid, Memo FROM Sales ORDER BY SaleID")
                    .Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
                // Line prices are tax-inclusive and include 10% GST. TERM at 220 splits into 200
                // plus GST 20. PEST at 55 a unit for 2 units gives 50 a unit before tax, 110 in
                // all and GST 10.
                Assert.Equal(new[] { "TERM|1|200|220|200|220|GST|20", "PEST|2|50|55|100|110|GST|10" },
                    Myob.Table("SELECT ItemNumber, Quantity, TaxExclusiveUnitPrice, TaxInclusiveUnitPrice, TaxExclusiveTotal, TaxInclusiveTotal, TaxCode, GSTAmount FROM ItemSaleLinesAll JOIN Items USING (ItemID) WHERE SaleID = 6 ORDER BY ItemSaleLineID")
                    .Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
                // Only the job that was sent, first in branch order, links to sale 6, and the same
                // link is written to its transaction.
                Assert.Equal(new[] { 6, 0, 0, 0 }, Db.Table("SELECT fldlngMYOBSalesTableID FROM tblJOB ORDER BY fldlngBranchUniqueID").Rows.Cast<DataRow>().Select(r => (int)r[0]));
                Assert.Equal(new[] { 6, 0, 0, 0 }, Db.Table("SELECT fldlngMYOBSalesTableID FROM tblTransactions ORDER BY fldlngAnyUniqueID").Rows.Cast<DataRow>().Select(r => (int)r[0]));
                string sErrors = File.ReadAllText(@"C:\PELRORIX\TelreZo\CompareVALNOTECJobsToMYOBSalesERRORS.txt");
                // Both refusals are logged, with the invoice number cut to its last eight digits:
                // 1100000888 becomes 00000888.
                Assert.Contains("Invoice totals error - InvoiceNumber = 00000888", sErrors);
                Assert.Contains("InvoiceNumber = 00000777 already exists", sErrors);
                Assert.Null(ex);
                Assert.Contains("CompareVALNOTECJobsToMYOBSalesERRORS.txt", File.ReadAllText(sOpened));
                f.Close();
            }
        }

        // A completed job for customer 110000031, invoiced to 110000021, with its debit and a TERM and a PEST line
        // (PEST twice) at these prices (0: none).
        static void Job(int iId, DateTime dtDate, string sInvoice, decimal dDebit, decimal dTerm, decimal dPest)
        {
            // The debit is written both as the job's quote value and as the transaction debit.
            Db.Exec("INSERT INTO tblJOB (fldlngBranchUniqueID, fldlngCustuID, fldlngEmpuID, fldlngInvoiceTo, flddateJobDate, fldintPaperworkReturned, fldintCompleted, fldcurrQuoteValue, fldtxtInvoiceNumber) VALUES (@p0, 110000031, 110000001, 110000021, @p1, 1, 1, @p2, @p3)", iId, dtDate, dDebit, sInvoice);
            Db.Exec("INSERT INTO tblTransactions (fldlngBranchUniqueID, fldlngAnyUniqueID, fldlngSourceTableID, fldtxtSourceTableName, fldcurrDebit) VALUES (@p0 + 100, @p0, @p0, 'tblJOB', @p1)", iId, dDebit);
            Db.Exec("INSERT INTO tblJobService (fldlngJobuID, fldlngTreatmentuID, fldtxtUnit, fldcurrPrice) VALUES (@p0, 110000051, '1', @p1)", iId, dTerm);
            // The PEST line has 2 units, so its line total is twice dPest.
            if (dPest > 0) Db.Exec("INSERT INTO tblJobService (fldlngJobuID, fldlngTreatmentuID, fldtxtUnit, fldcurrPrice) VALUES (@p0, 110000052, '2', @p1)", iId, dPest);
        }

        static void Contact(int iId, string sColumns, string sValues, DateTime dtJobCreated)
        {
            // sColumns and sValues are pasted into the SQL text and must have matching counts;
            // only the ID is passed as a parameter.
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldlngSuburb, " + sColumns + ") VALUES (@p0, 110000001, " + sValues + ")", iId);
            // The job invoiced to the contact, created on this date, decides whether the contact
            // falls after the picker's start date.
            Db.Exec("INSERT INTO tblJOB (fldlngBranchUniqueID, fldlngInvoiceTo, flddateRecordCreatedDate) VALUES (@p0, @p0, @p1)", iId, dtJobCreated);
        }

        // Column 1 of the data rows.
        static object[] Ids(C1FlexGrid grd)
        {
            // Starts at row 1 to skip the header row.
            return Enumerable.Range(1, grd.Rows.Count - 1).Select(i => grd[i, 1]).ToArray();
        }

        // Answers the date picker: picks the date on its calendar, then OK.
        // A new file that the desktop opener stand-in writes each opened path to.
        static string Opened()
        {
            // Each call makes a new empty file and points TELREZO_OPENED at it.
            string s = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("TELREZO_OPENED", s);
            return s;
        }

        [Theory]
        [InlineData("Yes", "3")]
        [InlineData("No", null)]
        public void ShortTermTestShowsTheFirstSaleIdOnlyAfterYes(string sAnswer, string sExpected)
        {
            // The single queued answer goes to the question this test's menu row asks.
            using (new Ui(Ui.Press(sAnswer)))
            {
                frmrbnMain f = Main.Open();
                Myob.NewCompanyFile();
                Myob.Exec("INSERT INTO Cards (Name, LastName) VALUES ('Acme', 'Acme')");
                // Inserted out of order, so 3 is the lowest SaleID even though 7 was inserted
                // first.
                Myob.Exec("INSERT INTO Sales (SaleID, CardRecordID, InvoiceNumber) VALUES (7, 1, '00000007')");
                Myob.Exec("INSERT INTO Sales (SaleID, CardRecordID, InvoiceNumber) VALUES (3, 1, '00000003')");
                Main.Menu(f, "DEVELOPERONLYSHORTTERMTESTING");
                C1FlexGrid grd = Main.DataGrid(f);
                // After No the grid holds only its header row; after Yes it holds one data row
                // whose column 0 is the lowest SaleID, 3.
                Assert.Equal(sExpected == null ? 1 : 2, grd.Rows.Count);
                if (sExpected != null) Assert.Equal(sExpected, grd[1, 0].ToString());
                f.Close();
            }
        }
    }
}
