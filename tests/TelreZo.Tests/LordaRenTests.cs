/*
 * Checks the data layer the MYOB jobs are built on. It covers CoreDBFunctions' insert, update and
 * select calls on the test database, the LINQ insert test, and clsLordaRen's helpers for
 * addresses, employee names, service codes, branch IDs and default values. Rows are seeded with Db
 * before an object reads them, and results are compared as whole strings or arrays, so spacing,
 * ordering and empty cases are all pinned down. Open calls Run.NewFolder before building each
 * clsLordaRen from Run.Valnotec3Cfg. Two tests later rewrite a file, the TableDefs file or that
 * config file, and check the same result still comes out.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using LordaRen;
using Xunit;

namespace TelreZo.Tests
{
    // J18 (CoreDBFunctions, clsVALNOTECLinq) and the clsLordaRen rules the MYOB jobs rest on.
    public class LordaRenTests
    {
        /// <summary>
        /// Every clsLordaRen in this class is built from Run.Valnotec3Cfg with true, after
        /// Run.NewFolder.
        /// </summary>
        static clsLordaRen Open()
        {
            Run.NewFolder();
            return new clsLordaRen(Run.Valnotec3Cfg, true);
        }

        [Fact]
        public void CoreDBFunctionsInsertsUpdatesAndSelects()
        {
            Db.Clear("tblEmployee");
            CoreDBFunctions db = new CoreDBFunctions(Db.Connection);
            db.DataInsert("INSERT INTO tblEmployee (fldlngBranchUniqueID, fldtxtFirstName) VALUES (110000001, 'Ann')");
            db.DataInsert("INSERT INTO tblEmployee (fldlngBranchUniqueID, fldtxtFirstName) VALUES (110000002, 'Bob')");
            // DataUpdate returns the number of rows changed, here 1, because only 110000001
            // matches.
            Assert.Equal(1, db.DataUpdate("UPDATE tblEmployee SET fldtxtLastName = 'Lee' WHERE fldlngBranchUniqueID = 110000001"));
            DataTable dt = db.DataSelect("SELECT fldtxtFirstName, fldtxtLastName FROM tblEmployee ORDER BY fldtxtFirstName");
            // The second row's last name was never set, yet it reads back as an empty string
            // rather than DBNull.
            Assert.Equal(new object[] { "Ann", "Lee", "Bob", "" }, new[] { dt.Rows[0][0], dt.Rows[0][1], dt.Rows[1][0], dt.Rows[1][1] });
            // The overload with a table name returns a DataSet whose table is found under that
            // name.
            DataSet ds = db.DataSelect("SELECT fldtxtFirstName FROM tblEmployee WHERE fldtxtLastName = 'Lee'", "Emp");
            Assert.Equal("Ann", ds.Tables["Emp"].Rows.Cast<DataRow>().Single()[0]);
            string sError;
            // The overload with true and an out string reports the failure through sError and
            // returns 0; if it threw instead, the test would fail.
            Assert.Equal(0, db.DataUpdate("UPDATE tblNoSuchTable SET x = 1", true, out sError));
            Assert.StartsWith("Invalid object name 'tblNoSuchTable'.", sError); // Mono's SqlException repeats the line
            db.Close();
        }

        [Fact]
        public void LinqTestInsertsAMailAddressWithItsBranchId()
        {
            Db.Clear("tblMailAddr");
            Run.NewFolder();
            using (Ui ui = new Ui())
            {
                // The LINQ test inserts one mail address row and shows no message.
                new clsVALNOTECLinq(Run.Valnotec3Cfg, true).VALNOTEC3LINQTest();
                Assert.Empty(ui.Seen);
            }
            // The branch ID minus the row's own identity value must be 110000000, so the branch ID
            // is built from the new row's ID.
            object[] r = Db.Table("SELECT fldtxtCustomerName, fldlngBranchUniqueID - fldlngUniqueID FROM tblMailAddr").Rows.Cast<DataRow>().Single().ItemArray;
            Assert.Equal(new object[] { "New job", 110000000 }, r);
            // A failed insert is shown once and not tried again.
            using (Ui ui = new Ui())
            {
                // This connection string points at port 1 of the local host, where the insert
                // cannot connect; exactly one message must appear.
                new clsVALNOTECLinq("Data Source=127.0.0.1,1;Initial Catalog=" + Db.Catalog + ";User ID=sa;Password=sa").VALNOTEC3LINQTest();
                Assert.Single(ui.Seen);
            }
        }

        [Fact]
        public void FullMailAddressPicksTheNameAndAddressParts()
        {
            Db.Clear("tblMailAddr", "tblSuburbs");
            // The three suburbs cover a four-digit postcode, the three-digit postcode 800 and
            // postcode 0.
            Db.Exec("INSERT INTO tblSuburbs (fldlngBranchUniqueID, fldtxtSuburb, fldintPostCode) VALUES (110000007, 'SUBIACO', 6008), (110000009, 'DARWIN', 800), (110000010, 'NOWHERE', 0)");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName, fldtxtCustomerName, fldtxtStreetNumber, fldtxtStreetName, fldlngSuburb) VALUES (110000001, 1, 'Acme Pty Ltd', 'Smith', '12', 'Hay St', 110000007)");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintContactPerson, fldintCompany, fldtxtTitle, fldtxtOtherName, fldtxtCustomerName, fldtxtCompanyName, fldtxtPOBox, fldtxtStreetName, fldlngSuburb) VALUES (110000002, 1, 1, 'Mr', 'John', 'Smith', 'Acme Pty Ltd', '45', 'Hay St', 110000009)");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintIndividual, fldtxtTitle, fldtxtOtherName, fldtxtCustomerName, fldtxtLotNumber, fldtxtUnitNumber, fldtxtStreetNumber, fldtxtStreetName, fldlngSuburb) VALUES (110000003, 1, 'Ms', 'Jane', 'Brown', '5', '2', '7', 'Rose Ave', 110000010)");
            clsLordaRen lr = Open();
            // The company flag picks the company name, and the double space before the street is
            // part of the expected string; the postcode 6008 follows the suburb.
            Assert.Equal("Acme Pty Ltd  12 Hay St SUBIACO 6008", lr.GetFullMailAddress(110000001, true, ""));
            // A contact person with a company gives title, other name and name, then " , " and the
            // company name. The PO box appears as "PO Box 45" in place of the street, and 800 is
            // padded to 0800.
            Assert.Equal("Mr John Smith , Acme Pty Ltd PO Box 45 DARWIN 0800", lr.GetFullMailAddress(110000002, true, ""));
            // For an individual the lot, unit and street number come before the street name;
            // postcode 0 prints nothing but leaves the trailing space.
            Assert.Equal("Ms Jane Brown 5 2 7 Rose Ave NOWHERE ", lr.GetFullMailAddress(110000003, true, ""));
            // A non-empty third argument replaces only the name part; the address is unchanged.
            Assert.Equal("The Browns 5 2 7 Rose Ave NOWHERE ", lr.GetFullMailAddress(110000003, true, "The Browns"));
            // An unknown ID gives an empty string.
            Assert.Equal("", lr.GetFullMailAddress(110000099, true, ""));
            // A blank line in the TableDefs section leaves the columns in step.
            string sTableDefs = @"C:\SID\valnotec3\TableDefs.txt";
            // Adds a line break before the fldintContactPerson entry; the call that follows must
            // still return the same string as before the edit.
            File.WriteAllText(sTableDefs, File.ReadAllText(sTableDefs).Replace("fldintContactPerson", "\r\nfldintContactPerson"));
            Assert.Equal("Mr John Smith , Acme Pty Ltd PO Box 45 DARWIN 0800", lr.GetFullMailAddress(110000002, true, ""));
        }

        [Fact]
        public void SiteAddressAndEmployeeName()
        {
            Db.Clear("tblCustomer", "tblSuburbs", "tblEmployee");
            Db.Exec("INSERT INTO tblSuburbs (fldlngBranchUniqueID, fldtxtSuburb) VALUES (110000007, 'SUBIACO')");
            Db.Exec("INSERT INTO tblCustomer (fldlngBranchUniqueID, fldtxtTitle, fldtxtOtherName, fldtxtCustomerName, fldtxtLotNumber, fldtxtUnitNumber, fldtxtStreetNumber, fldtxtStreetName, fldlngSuburb) VALUES (110000001, 'Mr', 'John', 'Smith', '5', '2', '12', 'Hay St', 110000007)");
            Db.Exec("INSERT INTO tblCustomer (fldlngBranchUniqueID, fldtxtTitle, fldtxtOtherName, fldtxtCustomerName, fldtxtUnitNumber, fldtxtStreetName, fldlngSuburb) VALUES (110000002, 'Ms', 'Jane', 'Brown', '3', 'Rose Ave', 110000007)");
            Db.Exec("INSERT INTO tblCustomer (fldlngBranchUniqueID, fldtxtCustomerName, fldtxtStreetNumber, fldlngSuburb) VALUES (110000003, 'Lost', '9', 110000099)");
            Db.Exec("INSERT INTO tblEmployee (fldlngBranchUniqueID, fldtxtFirstName, fldtxtLastName) VALUES (110000001, 'Ann', 'Lee')");
            clsLordaRen lr = Open();
            // Site addresses label the lot and unit with "Lot" and "Unit" and end at the suburb,
            // with no postcode.
            Assert.Equal("Mr John Smith Lot 5 Unit 2 12 Hay St SUBIACO", lr.GetSiteAddress(110000001));
            // A missing lot leaves a double space before "Unit", and a missing street number goes
            // straight to the street name.
            Assert.Equal("Ms Jane Brown  Unit 3 Rose Ave SUBIACO", lr.GetSiteAddress(110000002));
            // A suburb ID with no suburb row makes the whole site address empty.
            Assert.Equal("", lr.GetSiteAddress(110000003));
            Assert.Equal("Ann Lee", lr.GetEmployeeName(110000001));
            // An ID with no employee row gives an empty name.
            Assert.Equal("", lr.GetEmployeeName(110000002));
        }

        [Fact]
        public void JobServicesCodesListEachServiceLineInStep()
        {
            Db.Clear("tblJOB", "tblJobService", "tblTreatment", "tblMYOBTreatment");
            Db.Exec("INSERT INTO tblJOB (fldlngBranchUniqueID) VALUES (110000001), (110000002)");
            // PEST's MYOB treatment ID is 0, so it has no MYOB mapping.
            Db.Exec("INSERT INTO tblTreatment (fldlngBranchUniqueID, fldtxtTreatmentCode, fldtxtDescription, fldlngMYOBTreatmentTableID) VALUES (110000011, 'TERM', 'Termite treatment', 110000021), (110000012, 'PEST', 'Pest spray', 0)");
            Db.Exec("INSERT INTO tblMYOBTreatment (fldlngBranchUniqueID, fldtxtTreatmentCode, fldtxtDescription) VALUES (110000021, 'M-TERM', 'MYOB termite')");
            Db.Exec("INSERT INTO tblJobService (fldlngJobuID, fldlngTreatmentuID, fldtxtUnit, fldcurrPrice) VALUES (110000001, 110000011, '2', 120.5), (110000001, 110000012, '1', 80), (110000002, 110000012, '7', 10)");
            clsLordaRen lr = Open();
            string sIDs, sQuotes, sQuantities, sDescriptions;
            // The out lists run in step: entry n of the codes, IDs, quantities and descriptions
            // all describe the same service line, and job 110000002's line is not included.
            string sCodes = lr.GetJobServicesCodes(110000001, out sIDs, out sQuantities, out sDescriptions);
            Assert.Equal(new[] { "PEST|110000012|1|Pest spray", "TERM|110000011|2|Termite treatment" }, Lines(sCodes, sIDs, sQuantities, sDescriptions));
            // The one-argument overload returns the same code list.
            Assert.Equal(sCodes, lr.GetJobServicesCodes(110000001));
            // A job with no service lines gives an empty list.
            Assert.Equal("", lr.GetJobServicesCodes(110000003));
            sCodes = lr.GetMYOBJobServicesCodes(110000001, out sIDs, out sQuotes, out sQuantities, out sDescriptions);
            // Only TERM has a MYOB mapping, so the MYOB list has one line, with the MYOB code and
            // description, the price to four decimals as the quote, and the unit count as the
            // quantity.
            Assert.Equal(new[] { "M-TERM|110000011|120.5000|2|MYOB termite" }, Lines(sCodes, sIDs, sQuotes, sQuantities, sDescriptions));
        }

        // The parallel comma lists, one "a|b|.." line per service line, sorted.
        static string[] Lines(params string[] lists)
        {
            // Splits each comma list; every list must have at least as many parts as the first, or
            // p[i] throws.
            string[][] parts = lists.Select(s => s.Split(',')).ToArray();
            // Sorting removes any dependence on the order the lists come back in. For example,
            // codes "TERM,PEST" with IDs "110000011,110000012" give "PEST|110000012" and then
            // "TERM|110000011".
            return Enumerable.Range(0, parts[0].Length).Select(i => string.Join("|", parts.Select(p => p[i]))).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void BranchUniqueIdComesFromTheNewestRow()
        {
            Db.Clear("tblJobService");
            Db.Exec("INSERT INTO tblJobService (fldtxtUnit) VALUES ('1'), ('2')");
            // The newest row is the one with the largest identity value.
            int iMax = (int)Db.Table("SELECT MAX(fldlngUniqueID) FROM tblJobService").Rows[0][0];
            // The method returns 110000000 plus the newest row's ID.
            Assert.Equal(110000000 + iMax, Open().VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblJobService"));
            // Only the newest row is written; the older row keeps branch ID 0.
            Assert.Equal(new object[] { 0, 110000000 + iMax }, Db.Table("SELECT fldlngBranchUniqueID FROM tblJobService ORDER BY fldlngUniqueID").Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
            // A connection string without the OLE DB provider part gives the same branch.
            File.WriteAllText(Run.Valnotec3Cfg, File.ReadAllText(Run.Valnotec3Cfg).Replace("Provider=SQLOLEDB;", ""));
            Assert.Equal(110000000 + iMax, new clsLordaRen(Run.Valnotec3Cfg, true).VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblJobService"));
        }

        [Fact]
        public void SetDefaultsFillsOnlyUnsetNotNullColumns()
        {
            // Three properties are set beforehand, and SetDefaults must leave them as they are.
            tblActionLog a = new tblActionLog { fldtxtInternalDescription = "kept", flddateJobActionDate = new DateTime(2024, 3, 15), fldlngJobID = 7 };
            Open().SetDefaults(a);
            // The unset string becomes "" and the unset date becomes 1/1/1980, while the
            // description, job action date and job ID set beforehand keep their values.
            Assert.Equal(new object[] { "", "kept", new DateTime(1980, 1, 1), new DateTime(2024, 3, 15), 7 },
                new object[] { a.fldtxtPropAction, a.fldtxtInternalDescription, a.flddateCompletedDate, a.flddateJobActionDate, a.fldlngJobID });
            tblMailAddr m = new tblMailAddr();
            Open().SetDefaults(m);
            // A new mail address gets "" for its comments and company name and 1/1/1980 for its
            // last statement date.
            Assert.Equal(new object[] { "", "", new DateTime(1980, 1, 1) }, new object[] { m.fldmemComments, m.fldtxtCompanyName, m.flddateLastStatementDate });
        }
    }
}
