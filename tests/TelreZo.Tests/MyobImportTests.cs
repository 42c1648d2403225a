/*
 * Drives the MYOB import jobs end to end through the main window. Each test clears and seeds the
 * VALNOTEC tables through Db, opens the main window on a new MYOB company file filled by
 * Myob.Exec, and runs a menu command. It then checks the grid that command fills, presses Edit-tab
 * buttons and checks the rows written afterwards. A Ui instance answers each dialog with its Press
 * list in the order the prompts appear and collects the messages shown in Seen, so a changed
 * prompt order breaks these tests. The three customer tests share Customers, SeedValnotec and
 * AssertCustomersImported, so the MYOB grid, the saved CSV and the compare path must all reach the
 * same end state.
 */
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using C1.Win.C1FlexGrid;
using Xunit;

namespace TelreZo.Tests
{
    // J7, J8, J10, J12: the MYOB import jobs, from the menu row through the Edit tab.
    public class MyobImportTests
    {
        // The main window on a new company file holding these MYOB rows.
        static frmrbnMain Open(params string[] sMyobSql)
        {
            frmrbnMain f = Main.Open();
            // A new company file per call keeps MYOB rows from an earlier test out of this one's
            // grid.
            Myob.NewCompanyFile();
            // The statements run in the order given, so a later insert can refer to IDs that an
            // earlier one set; with no arguments the company file is left empty.
            foreach (string s in sMyobSql) Myob.Exec(s);
            return f;
        }

        /// <summary>
        /// MYOB holds three items and VALNOTEC already has SPRAY. The grid lists all three, and
        /// only SPRAY is tinted. BAIT is then unchecked after Select All, so BARRIER is the only
        /// code that can be added.
        /// </summary>
        [Fact]
        public void TreatmentCodesMarkedAndSelectedAdded()
        {
            // Clearing both tables first makes the row lists asserted below exact, rather than "at
            // least these".
            Db.Clear("tblTreatment", "tblMYOBTreatment");
            Db.Seed("INSERT INTO tblTreatment (fldtxtTreatmentCode, fldtxtDescription) VALUES ('SPRAY', 'Pest spray')");
            using (Ui ui = new Ui())
            {
                frmrbnMain f = Open("INSERT INTO Items (ItemNumber, ItemName) VALUES ('BARRIER', 'Termite barrier'), ('SPRAY', 'Pest spray'), ('BAIT', 'Rodent bait')");
                Main.Menu(f, "COMPAREMYOBTREATMENTCODESWITHEBSPART1");
                C1FlexGrid grd = Main.DataGrid(f);
                // Row 0 is the header and column 1 holds the item code. BAIT, BARRIER, SPRAY shows
                // the grid is sorted by code rather than by MYOB insert order (BARRIER, SPRAY,
                // BAIT).
                Assert.Equal(new object[] { "BAIT", "BARRIER", "SPRAY" }, new[] { grd[1, 1], grd[2, 1], grd[3, 1] });
                // Row 3 is SPRAY, the code seeded into tblTreatment above; row 2, BARRIER, has no
                // VALNOTEC match and must keep another colour.
                Assert.Equal(Color.MistyRose, grd.Rows[3].StyleNew.BackColor);
                Assert.NotEqual(Color.MistyRose, grd.Rows[2].StyleNew.BackColor);
                Main.Button(f, "Edit", "Select All");
                // Column 0 holds the selection check box; unchecking row 1 drops BAIT, leaving
                // BARRIER and SPRAY selected.
                grd.SetCellCheck(1, 0, CheckEnum.Unchecked);
                Main.Button(f, "Edit", "Process Selection");
                Assert.Contains("Completed successfully", ui.Seen);
                f.Close();
            }
            // The checks run after the using block, so the window is closed and the Ui disposed
            // before the tables are read.
            DataTable dt = Db.Table("SELECT fldtxtTreatmentCode, fldtxtDescription, fldlngBranchUniqueID FROM tblTreatment ORDER BY fldtxtTreatmentCode");
            // SPRAY appears once, so a selected code that already existed is not inserted a second
            // time.
            Assert.Equal(new[] { "BARRIER", "SPRAY" }, dt.Rows.Cast<DataRow>().Select(r => (string)r[0]));
            Assert.Equal("Termite barrier", dt.Rows[0][1]);
            // The added row must get a branch unique ID greater than 110000000, so a row left at
            // zero fails here.
            Assert.True((int)dt.Rows[0][2] > 110000000);
            dt = Db.Table("SELECT fldtxtTreatmentCode FROM tblMYOBTreatment");
            // Only the newly added code is recorded in tblMYOBTreatment; SPRAY, which was already
            // present, is not.
            Assert.Equal(new[] { "BARRIER" }, dt.Rows.Cast<DataRow>().Select(r => (string)r[0]));
        }

        /// <summary>
        /// Three MYOB sales carry their address and names in the Memo text. The grid must split
        /// each memo into its address parts. Processing must turn two sales into jobs and reject
        /// the third, whose memo "Call back" holds no address.
        /// </summary>
        [Fact]
        public void SalesMemosSplitMergedAndProcessed()
        {
            Db.Clear("tblEmployee", "tblCustomer", "tblJOB", "tblJobService", "tblTreatment", "tblMYOBTreatment", "tblSuburbs");
            // Db.Seed returns the IDs of the inserted rows; this ID is later expected as the
            // customer's suburb, so the memo's "West Perth" must be matched to this row.
            int iWestPerth = Db.Seed("INSERT INTO tblSuburbs (fldtxtSuburb, fldintPostCode) VALUES ('WEST PERTH', 6005)")[0];
            using (Ui ui = new Ui(Ui.Press("No"), Ui.Press("OK"), Ui.Press("No")))
            {
                frmrbnMain f = Open("INSERT INTO Employees (EmployeeID, LastName, FirstName) VALUES (3, 'Ross', 'Sam')",
                    "INSERT INTO Items (ItemID, ItemNumber, ItemName) VALUES (1, 'SPRAY', 'Pest spray'), (2, 'BARRIER', 'Termite barrier')",
                    "INSERT INTO Cards (CardRecordID, Name) VALUES (21, 'Smith'), (22, 'Jones'), (23, 'Brown')",
                    "INSERT INTO Sales (SaleID, CardRecordID, InvoiceNumber, InvoiceDate, Memo, SalesPersonID, OutstandingBalance, TotalPaid) VALUES " +
                    "(1, 21, '00000101', '2024-03-15', '2/14 Smith St West Perth Termite Inspection ARLO', 3, 220, 110), " +
                    "(2, 22, '00000102', '2024-04-02', 'Lot 7 Beach Rd Fremantle BRYCE, ARLO', 3, 0, 99), (3, 23, '00000103', '2024-04-03', 'Call back', 3, 0, 10)",
                    "INSERT INTO ItemSaleLinesAll (SaleID, ItemID) VALUES (1, 1), (1, 2), (2, 1), (3, 1)");
                Main.Menu(f, "EBSIMPORTMYOBSALESALL");
                C1FlexGrid grd = Main.DataGrid(f);
                // One header row plus one row per sale; the "Call back" sale is still listed here
                // and is only rejected on processing.
                Assert.Equal(4, grd.Rows.Count);
                // The memo of sale 1 splits "2/14" into 2 and 14, with the text upper-cased. Its
                // two item lines are joined as "SPRAY,BARRIER" in column 13, in ItemSaleLinesAll
                // order.
                Assert.Equal(new[] { "", "2", "14", "SMITH ST", "WEST PERTH", "TERMITE INSPECTION", "ARLO", "SPRAY,BARRIER" },
                    new[] { 4, 5, 6, 7, 8, 9, 10, 13 }.Select(c => grd[1, c].ToString()));
                // Row 3 is the Lot 7 sale. "Lot 7" stays whole in column 4, and the comma between
                // the two trailing names is dropped, giving "BRYCE ARLO".
                Assert.Equal(new[] { "LOT 7", "BEACH RD", "FREMANTLE", "BRYCE ARLO" }, new[] { 4, 7, 8, 10 }.Select(c => grd[3, c].ToString()));
                Main.Button(f, "Edit", "Process Selection");
                Assert.Contains("Process completed.", ui.Seen);
                // Single requires exactly one rejects file matching this pattern in the working
                // folder, and card 23 must be named in it.
                Assert.Contains("Rejected MYOB ID (Not Enough Data) - 23", File.ReadAllText(Directory.GetFiles(".", @"C:\PELRORIX\TelreZo\ExportToEBStblCustomerRejects*").Single()));
                f.Close();
            }
            // A name taken from a memo that has no tblEmployee row is added as an employee with a
            // branch unique ID above 110000000.
            Assert.Equal(1, Db.Table("SELECT * FROM tblEmployee WHERE fldtxtFirstName = 'BRYCE' AND fldlngBranchUniqueID > 110000000").Rows.Count);
            // Each added employee gets a password of its own.
            string[] sPasswords = Db.Table("SELECT fldtxtPassword FROM tblEmployee").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
            // Comparing the count with the distinct count fails if any two employees share a
            // password.
            Assert.Equal(sPasswords.Length, sPasswords.Distinct().Count());
            DataTable dt = Db.Table("SELECT c.fldtxtUnitNumber, c.fldtxtStreetNumber, c.fldtxtStreetName, c.fldlngSuburb, c.fldlngMYOBSalesTableID, " +
                "j.fldtxtInvoiceNumber, j.fldcurrJobValue, e.fldtxtFirstName, j.flddateJobDate, j.fldlngBranchUniqueID " +
                "FROM tblCustomer c JOIN tblJOB j ON j.fldlngCustuID = c.fldlngBranchUniqueID JOIN tblEmployee e ON e.fldlngBranchUniqueID = j.fldlngEmpuID ORDER BY j.fldtxtInvoiceNumber");
            // Joining customer, job and employee yields only the two accepted sales; the rejected
            // card 23 has no job.
            Assert.Equal(2, dt.Rows.Count);
            // The job value is 330 = OutstandingBalance 220 + TotalPaid 110. The MYOB sales table
            // ID holds 21, the sale's CardRecordID. The job's employee comes from the memo, not
            // from SalesPersonID 3.
            Assert.Equal(new object[] { "2", "14", "SMITH ST", iWestPerth, 21, "00000101", 330m, "ARLO", new System.DateTime(2024, 3, 15) }, dt.Rows[0].ItemArray.Take(9));
            // Sale 2's value is 0 + 99 = 99, and its employee is the first of the two names at the
            // end of its memo.
            Assert.Equal(new object[] { "BEACH RD", 22, "00000102", 99m, "BRYCE" }, new[] { 2, 4, 5, 6, 7 }.Select(c => dt.Rows[1][c]));
            // The job of sale 1 gets one service row for each of its two item lines, looked up
            // here by the job's branch unique ID in column 9.
            Assert.Equal(new[] { "BARRIER", "SPRAY" }, Db.Table("SELECT t.fldtxtTreatmentCode FROM tblJobService s JOIN tblTreatment t ON t.fldlngBranchUniqueID = s.fldlngTreatmentuID WHERE s.fldlngJobuID = @p0 ORDER BY 1", dt.Rows[0][9]).Rows.Cast<DataRow>().Select(r => (string)r[0]));
            // tblTreatment was cleared, so both item codes used by the sales are new and both are
            // recorded in tblMYOBTreatment.
            Assert.Equal(2, Db.Table("SELECT * FROM tblMYOBTreatment").Rows.Count);
        }

        // Three MYOB customers with sales: an individual with a unit address, a company with a PO box
        // and one with no address; VALNOTEC holds a suburb and a job imported from Smith's sale.
        static readonly string[] Customers = {
            "INSERT INTO Cards (CardRecordID, Name, LastName, FirstName, IsIndividual) VALUES (21, 'Smith, John', 'Smith', 'John', 'Y'), (22, 'Acme Pty Ltd', 'Acme Pty Ltd', '', 'N'), (23, 'Nobody', 'Nobody', '', 'N')",
            "INSERT INTO Address (CardRecordID, StreetLine1, City, State, Postcode, Country, Phone1, Email) VALUES (21, 'Unit 3/25 Hay St', 'SUBIACO', 'WA', '6008', 'Australia', '9381 0001', 'js@example.com'), " +
            "(22, 'PO Box 77', 'PERTH', 'WA', '6000', 'Australia', '9000 0002', ''), (23, '', '', '', '', '', '', '')",
            "INSERT INTO Sales (CardRecordID, InvoiceNumber) VALUES (21, '1'), (21, '2'), (22, '3'), (23, '4')" };

        // Returns SUBIACO's ID.
        static int SeedValnotec()
        {
            // Clearing tblJOB leaves exactly one job, so AssertCustomersImported can read its
            // fldlngInvoiceTo from row 0.
            Db.Clear("tblMailAddr", "tblSuburbs", "tblJOB");
            // The job's reference number '21' equals card 21's CardRecordID, and the import is
            // expected to point this job at card 21's new mail address.
            Db.Exec("INSERT INTO tblJOB (fldlngBranchUniqueID, fldtxtReferenceNumber) VALUES (110000050, '21')");
            // Only this suburb is seeded, so card 22's PERTH has no match.
            return Db.Seed("INSERT INTO tblSuburbs (fldtxtSuburb, fldintPostCode) VALUES ('SUBIACO', 6008)")[0];
        }

        // What J7 and J10 write: the new mail addresses, the job linked, MYOB's card IDs.
        static void AssertCustomersImported(int iSubiaco)
        {
            // Filtering on MYOB IDs 21 to 23 ignores the mail addresses that the compare test
            // seeds with other IDs.
            DataTable dt = Db.Table("SELECT fldtxtUnitNumber, fldtxtStreetNumber, fldtxtStreetName, fldtxtPOBox, fldlngSuburb, fldintIndividual, fldtxtCustomerName, fldtxtOtherName, fldtxtPhone, fldlngMYOBCustomerTableID, fldlngBranchUniqueID FROM tblMailAddr WHERE fldlngMYOBCustomerTableID IN (21, 22, 23) ORDER BY fldlngMYOBCustomerTableID");
            // Card 23 has an all-empty address, so only cards 21 and 22 become mail addresses.
            Assert.Equal(2, dt.Rows.Count);
            // "Unit 3/25 Hay St" splits into unit 3, number 25 and street HAY ST. The individual
            // flag is 1, and the last and first names go to customer name and other name.
            Assert.Equal(new object[] { "3", "25", "HAY ST", "", iSubiaco, 1, "Smith", "John", "9381 0001", 21 }, dt.Rows[0].ItemArray.Take(10));
            // For the company card, the PO box line goes to fldtxtPOBox whole and upper-cased, and
            // the individual flag is 0.
            Assert.Equal(new object[] { "PO BOX 77", 0, "Acme Pty Ltd", 22 }, new[] { 3, 5, 6, 9 }.Select(c => dt.Rows[1][c]));
            // tblSuburbs held only SUBIACO, so a suburb row named UNKNOWN must have been created
            // and used for card 22.
            Assert.Equal("UNKNOWN", Db.Table("SELECT fldtxtSuburb FROM tblSuburbs WHERE fldlngBranchUniqueID = @p0", dt.Rows[1][4]).Rows[0][0]);
            // The job seeded with reference '21' now invoices card 21's new mail address, found
            // through its branch unique ID in column 10.
            Assert.Equal(dt.Rows[0][10], Db.Table("SELECT fldlngInvoiceTo FROM tblJOB").Rows[0][0]);
            // CardRecordID < 24 keeps this check to the three Customers cards when the compare
            // test adds cards 24 to 28.
            DataTable dtCards = Myob.Table("SELECT CardIdentification FROM Cards WHERE CardRecordID < 24 ORDER BY CardRecordID");
            // The new VALNOTEC IDs are written back into MYOB's CardIdentification as text, while
            // card 23 keeps "*None".
            Assert.Equal(new[] { dt.Rows[0][10].ToString(), dt.Rows[1][10].ToString(), "*None" }, dtCards.Rows.Cast<DataRow>().Select(r => (string)r[0]));
        }

        /// <summary>
        /// Imports the Customers cards straight from MYOB: the grid shows the split addresses and
        /// Process Selection writes them.
        /// </summary>
        [Fact]
        public void CustomersFromMyobSplitAddedAndLinked()
        {
            int iSubiaco = SeedValnotec();
            using (Ui ui = new Ui(Ui.Press("No"), Ui.Press("Yes")))
            {
                frmrbnMain f = Open(Customers);
                Main.Menu(f, "EBSIMPORTMYOBCUSTOMERSALL");
                C1FlexGrid grd = Main.DataGrid(f);
                Assert.Equal(4, grd.Rows.Count);
                // The grid row is located by MYOB card ID in column 0, because the test does not
                // assume the grid's row order.
                int iSmith = Enumerable.Range(1, 3).Single(r => grd[r, 0].ToString() == "21");
                // Columns 16 to 20 hold the split address: unit 3, number 25 and street HAY ST,
                // with empty columns on either side.
                Assert.Equal(new[] { "", "3", "25", "HAY ST", "" }, Enumerable.Range(16, 5).Select(c => grd[iSmith, c].ToString()));
                Main.Button(f, "Edit", "Process Selection");
                // Card 23 stays on the grid after processing, so this message reports it as not
                // imported.
                Assert.Contains("The records displayed on the grid failed to import (or were not required) for VALNOTEC", ui.Seen);
                Assert.Contains("Process completed.", ui.Seen);
                f.Close();
            }
            AssertCustomersImported(iSubiaco);
        }

        /// <summary>
        /// The first run is cancelled, and the second runs with every MYOB address deleted. The
        /// split addresses can then only come from the CSV picked in the file dialog by the last
        /// scripted answer.
        /// </summary>
        [Fact]
        public void CustomersFromSavedCsvAddedAndLinked()
        {
            int iSubiaco = SeedValnotec();
            using (Ui ui = new Ui(Ui.Press("No"), Ui.Press("Yes"), Ui.Press("OK"), Ui.Press("Yes"), Ui.Press("Yes"), OpenFile("MYOBCustomersDataAfterGridProcessing.csv")))
            {
                frmrbnMain f = Open(Customers);
                Main.Menu(f, "EBSIMPORTMYOBCUSTOMERSALL");
                Main.Button(f, "Edit", "Cancel");
                // After this delete the MYOB query alone can no longer supply any address.
                Myob.Exec("DELETE FROM Address");
                Main.Menu(f, "EBSIMPORTMYOBCUSTOMERSALL");
                Main.Button(f, "Edit", "Process Selection");
                Assert.Contains("Process completed.", ui.Seen);
                f.Close();
            }
            AssertCustomersImported(iSubiaco);
        }

        /// <summary>
        /// Adds five MYOB cards and four VALNOTEC mail addresses whose names, streets and MYOB IDs
        /// match or clash in different ways. The compare job must then colour the grid, import the
        /// new cards and repair the CardIdentification links.
        /// </summary>
        [Fact]
        public void MyobCustomersComparedColouredAndProcessed()
        {
            int iSubiaco = SeedValnotec();
            // The four seeded rows have MYOB IDs 99, 26, 0 and 27. ids[0] to ids[3] are their
            // branch IDs, which the cards below copy into CardIdentification.
            int[] ids = Db.Seed("INSERT INTO tblMailAddr (fldtxtCustomerName, fldtxtStreetNumber, fldtxtStreetName, fldlngMYOBCustomerTableID) VALUES ('Brown', '10', 'KING RD', 99), ('Green', '7', 'OTHER ST', 26), ('White', '3', 'ELM ST', 0), ('Black', '', '', 27)");
            using (Ui ui = new Ui(Ui.Press("Yes")))
            {
                frmrbnMain f = Open(Customers.Concat(new[] {
                    "INSERT INTO Cards (CardRecordID, Name, LastName, CardIdentification) VALUES (24, 'Brown', 'Brown', '*None'), (25, 'Brown B', 'Brown B', '" + ids[0] + "'), (26, 'Green', 'Green', '*None'), (27, 'Black', 'Black', '" + ids[2] + "'), (28, 'White', 'White', '*None')",
                    "INSERT INTO Address (CardRecordID, StreetLine1, City) VALUES (24, '10 King Rd', 'PERTH'), (25, '1 Other Rd', 'PERTH'), (26, '5 Bay Rd', 'PERTH'), (28, '3 Elm St', 'PERTH')",
                    "INSERT INTO Sales (CardRecordID, InvoiceNumber) VALUES (24, '5'), (25, '6'), (26, '7'), (28, '8')" }).ToArray());
                Main.Menu(f, "COMPAREMYOBCUSTOMERSTOEBSMAILADDRPART1");
                // The explanatory message must be the first one shown, before any other prompt.
                Assert.StartsWith("The grid shows all the customer records in MYOB", ui.Seen[0]);
                C1FlexGrid grd = Main.DataGrid(f);
                // Eight cards exist, but only six rows follow the header.
                Assert.Equal(7, grd.Rows.Count);
                // Finds the row whose column 1 holds the card ID; Single fails if that ID is
                // missing or listed twice.
                System.Func<int, Color> colour = id => grd.Rows[Enumerable.Range(1, 6).Single(r => grd[r, 1].ToString() == id.ToString())].StyleNew.BackColor;
                // Card 23 has no address. Card 24 matches the name and street of a mail address
                // that holds MYOB ID 99. Card 26's ID is already on a mail address with a
                // different street. Each gets its own colour.
                Assert.Equal(new[] { Color.MistyRose, Color.Azure, Color.LemonChiffon }, new[] { colour(23), colour(24), colour(26) });
                Assert.DoesNotContain(colour(21), new[] { Color.MistyRose, Color.Azure, Color.LemonChiffon });
                Main.Button(f, "Edit", "Select All");
                Main.Button(f, "Edit", "Process Selection");
                Assert.Contains("1 records failed to import (or were not required) for VALNOTEC", ui.Seen); // Nobody has no address
                f.Close();
            }
            AssertCustomersImported(iSubiaco);
            // The four seeded rows plus the two imported cards; no seeded row is removed or
            // duplicated.
            Assert.Equal(6, Db.Table("SELECT * FROM tblMailAddr").Rows.Count);
            // Brown and Green are left alone; White gets its ID back from Black, which gets its own.
            Assert.Equal(new[] { "*None", "*None", ids[3].ToString(), ids[2].ToString() }, Myob.Table("SELECT CardIdentification FROM Cards WHERE CardRecordID IN (24, 26, 27, 28) ORDER BY CardRecordID").Rows.Cast<DataRow>().Select(r => (string)r[0]));
        }

        // Types the file's full name into Mono's file dialog, then presses Open.
        static System.Action<Form> OpenFile(string sName)
        {
            // The returned action is queued as a Ui answer and runs when the file dialog appears.
            return f =>
            {
                // Matching the exact ComboBox type skips derived combo boxes, and ElementAt(1)
                // takes the second remaining one as the file name box.
                Ui.All(f).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = Path.Combine(System.Environment.CurrentDirectory, @"C:\PELRORIX\TelreZo\" + sName);
                Ui.Press("Open")(f);
            };
        }
    }
}
