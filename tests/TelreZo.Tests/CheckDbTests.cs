/*
 * Tests check the Check Database command from the Tools dialog and the copying of an in-memory
 * DataTable into a new table, using SQL Server catalog queries on tblSuburbs and the other tbl
 * tables. The first test points Db.Catalog at a prefixed catalog, loosens tblSuburbs with nullable
 * columns, NULLs, a renamed default and an extra view and index, then presses Check Database and
 * inspects the rebuilt schema. The second writes a DataTable with a duplicate row and a null to
 * _TempTable through clsLordaRen, reads it back with SELECT DISTINCT and drops it.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using LordaRen;
using Xunit;

namespace TelreZo.Tests
{
    // J15 Check Database (clsUtils.CheckDB from the Tools dialog) and the temporary table of J7/J10
    // (clsLordaRen.CreateNewDBTableFromExistingDataTable), on SQL Server's catalog and DDL.
    public class CheckDbTests
    {
        /// <summary>
        /// Gives [is_nullable, default constraint name] for one tblSuburbs column; the LEFT JOIN
        /// keeps the row for a column with no default, leaving the name DBNull, and Rows[0] throws
        /// when no such column exists.
        /// </summary>
        static object[] Column(string sColumn)
        {
            return Db.Table("SELECT c.is_nullable, d.name FROM sys.columns c LEFT JOIN sys.default_constraints d ON d.object_id = c.default_object_id " +
                "WHERE c.object_id = OBJECT_ID(N'tblSuburbs') AND c.name = @p0", sColumn).Rows[0].ItemArray;
        }

        // Check Database leaves the time columns without defaults, so it gets a catalog of its own.
        [Fact]
        public void CheckDatabaseRebuildsViewsIndexesDefaultsAndKeys()
        {
            // The catalog is restored in the finally block so that later tests get the original
            // name back even when an assertion inside CheckDatabase throws.
            string sCatalog = Db.Catalog;
            Db.Catalog = "CHECK" + sCatalog;
            try
            {
                CheckDatabase();
            }
            finally
            {
                Db.Catalog = sCatalog;
            }
        }

        static void CheckDatabase()
        {
            frmrbnMain f = Main.Open();
            Db.Clear("tblSuburbs");
            Db.Exec("IF OBJECT_ID(N'qryCheckTest') IS NOT NULL DROP VIEW qryCheckTest");
            Db.Exec("CREATE VIEW qryCheckTest AS SELECT fldtxtSuburb FROM tblSuburbs");
            Db.Exec("IF EXISTS (SELECT name FROM sys.indexes WHERE name = 'ixCheckTest') DROP INDEX ixCheckTest ON tblSuburbs");
            Db.Exec("CREATE NONCLUSTERED INDEX ixCheckTest ON tblSuburbs (fldtxtState)");
            // Turning these columns nullable and storing NULLs in them gives the check work to do:
            // afterwards both must be NOT NULL with defaults, and the Perth row's NULLs must
            // become 0 and the empty string.
            Db.Exec("ALTER TABLE tblSuburbs ALTER COLUMN fldintPostCode INT NULL");
            Db.Exec("ALTER TABLE tblSuburbs ALTER COLUMN fldtxtCountry VARCHAR(50) NULL");
            Db.Exec("INSERT INTO tblSuburbs (fldtxtSuburb, fldintPostCode, fldtxtCountry) VALUES ('Perth', NULL, NULL)");
            // Column("fldtxtState")[1] is the current default's name; replacing it with
            // DF_CheckTest, default 'WA', shows later whether the check renames and resets
            // defaults it did not create.
            Db.Exec("ALTER TABLE tblSuburbs DROP CONSTRAINT " + Column("fldtxtState")[1]);
            Db.Exec("ALTER TABLE tblSuburbs ADD CONSTRAINT DF_CheckTest DEFAULT 'WA' FOR [fldtxtState]");
            // Confirms the setup took hold before the check runs: fldintPostCode nullable and
            // fldtxtState carrying DF_CheckTest.
            Assert.Equal(new object[] { true, "DF_CheckTest" }, new[] { Column("fldintPostCode")[0], Column("fldtxtState")[1] });

            string sLabel = null;
            // The Close press sits in finally so the dialog is dismissed even when the press or
            // the lblStatus lookup throws, and sLabel stays null in that case.
            Ui ui = new Ui(d =>
            {
                try
                {
                    Ui.Press("Check Database")(d); // the check runs to its end within the click
                    sLabel = Ui.All(d).Single(c => c.Name == "lblStatus").Text;
                }
                finally { Ui.Press("Close")(d); }
            });
            using (ui) Main.Button(f, "File", "Tools");
            f.Close();

            Assert.Equal("COMPLETED", sLabel);
            // The time columns are reported, and a repeated check reports the indexes it skipped because another
            // table's index had the same name.
            Assert.Equal(3, ui.Seen.Count(s => s == "Database checking, need to add validation for Data Type - TIME"));
            Assert.All(ui.Seen.Where(s => !s.EndsWith("TIME")), s => Assert.Contains("already exists on table", s));
            // qryCheckTest is absent afterwards, so the check drops views beyond these three.
            Assert.Equal(new[] { "qryCompetencies", "qryMailAddress", "qryMostRecentPropVisit" },
                Db.Table("SELECT name FROM sys.views ORDER BY name").Rows.Cast<DataRow>().Select(r => (string)r[0]));
            DataTable dtIndexes = Db.Table("SELECT name, is_primary_key, type FROM sys.indexes WHERE object_id = OBJECT_ID(N'tblSuburbs') ORDER BY index_id");
            // Row 0 must be the primary key with type 1 (clustered) and row 1 the nonclustered
            // index ncix_cylelin_20080718 (type 2); together with the count of 2, ixCheckTest is
            // gone.
            Assert.Equal(new object[] { true, (short)1, "ncix_cylelin_20080718", false, (short)2 },
                new[] { dtIndexes.Rows[0][1], dtIndexes.Rows[0][2], dtIndexes.Rows[1][0], dtIndexes.Rows[1][1], dtIndexes.Rows[1][2] });
            Assert.Equal(2, dtIndexes.Rows.Count);
            // Counts tbl tables with no PK object in sys.sysobjects; zero means every such table
            // has a primary key.
            Assert.Equal(0, Db.Table("SELECT COUNT(*) FROM sys.tables t WHERE name LIKE 'tbl%' AND NOT EXISTS " +
                "(SELECT [name] FROM sys.sysobjects WHERE [xtype] = 'PK' AND [parent_obj] = t.object_id)").Rows[0][0]);
            // Every column but the identities is NOT NULL with a default, but for the time columns it leaves alone.
            Assert.Equal(new[] { "fldtimExpDuration", "fldtimFinishTime", "fldtimStartTime" }, Db.Table("SELECT c.name FROM sys.columns c JOIN sys.tables t ON t.object_id = c.object_id " +
                "WHERE t.name LIKE 'tbl%' AND c.is_identity = 0 AND (c.is_nullable = 1 OR c.default_object_id = 0) ORDER BY c.name").Rows.Cast<DataRow>().Select(r => (string)r[0]));
            // Each default is renamed to DF_ plus table and column name plus a trailing number, so
            // DF_CheckTest is replaced too.
            Assert.Equal(new object[] { false, "DF_tblSuburbsfldintPostCode4" }, Column("fldintPostCode"));
            Assert.Equal(new object[] { false, "DF_tblSuburbsfldtxtCountry6" }, Column("fldtxtCountry"));
            Assert.Equal("DF_tblSuburbsfldtxtState5", Column("fldtxtState")[1]);
            Assert.Equal(new object[] { 0, "" }, Db.Table("SELECT fldintPostCode, fldtxtCountry FROM tblSuburbs").Rows[0].ItemArray);
            // The new defaults fill the columns of later rows.
            Db.Exec("INSERT INTO tblSuburbs (fldtxtSuburb) VALUES ('Albany')");
            // fldtxtState now defaults to the empty string instead of 'WA', the value DF_CheckTest
            // gave.
            Assert.Equal(new object[] { "Albany", 0, "", "" }, Db.Table("SELECT fldtxtSuburb, fldintPostCode, fldtxtCountry, fldtxtState FROM tblSuburbs WHERE fldtxtSuburb = 'Albany'").Rows[0].ItemArray);
        }

        [Fact]
        public void NewTableFromADataTableReadsBackItsDistinctRows()
        {
            Run.NewFolder();
            Db.Exec("IF OBJECT_ID(N'_TempTable') IS NOT NULL DROP TABLE _TempTable");
            DataTable dt = new DataTable();
            dt.Columns.Add("Amount", typeof(decimal));
            dt.Columns.Add("VALNOTEC Cross Ref ID", typeof(string));
            dt.Columns.Add("CardRecordID", typeof(int));
            // The repeated row makes SELECT DISTINCT return two rows, and the null string reads
            // back as DBNull.
            dt.Rows.Add(12.5m, "Smith", 7);
            dt.Rows.Add(12.5m, "Smith", 7);
            dt.Rows.Add(3m, null, 8);
            DataTable dtRead;
            Ui ui = new Ui();
            using (ui)
            using (clsLordaRen eb = new clsLordaRen(Run.Valnotec3Cfg, true))
            {
                // The DROP runs through VALNOTECDataSelect as well, on the same clsLordaRen
                // instance.
                eb.CreateNewDBTableFromExistingDataTable("_TempTable", dt);
                dtRead = eb.VALNOTECDataSelect("SELECT DISTINCT * FROM _TempTable");
                eb.VALNOTECDataSelect("DROP TABLE _TempTable");
            }

            Assert.Empty(ui.Seen);
            Assert.Equal(new[] { "Amount", "VALNOTEC Cross Ref ID", "CardRecordID" }, dtRead.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { typeof(decimal), typeof(string), typeof(int) }, dtRead.Columns.Cast<DataColumn>().Select(c => c.DataType));
            // 12.5m reads back as 12.50, so the decimal column keeps two decimal places; the
            // DBNull joins as nothing, giving "3.00||8" (7 characters), which the length ordering
            // puts before "12.50|Smith|7" (13).
            Assert.Equal(new[] { "3.00||8", "12.50|Smith|7" }, dtRead.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).OrderBy(s => s.Length));
            // The table count being 0 shows that the DROP sent through VALNOTECDataSelect took
            // effect.
            Assert.Equal(0, Db.Table("SELECT COUNT(*) FROM sys.tables WHERE name = '_TempTable'").Rows[0][0]);
        }
    }
}
