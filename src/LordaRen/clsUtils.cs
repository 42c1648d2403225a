/*
 * Rebuilds one named SQL Server database into a fixed shape. It finds the database through SMO and
 * strips its views, keys, indexes, functions and default constraints. For the handled column types
 * it tries to make each non-identity column NOT NULL with a default, and it tries to add a primary
 * key back on each TBL table. It then creates a fixed set of indexes and views. SMO is used to
 * list objects and to drop QRY views; all other SQL goes through short-lived clsLordaRen instances
 * built from one config file, each closed before the next. A list of dropped index names is shared
 * by the per-table passes, and the caller's progress bar and label are refreshed with
 * Application.DoEvents throughout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace LordaRen
{
    /// <summary>
    /// Holds no state; the empty constructor means CheckDB can be called on any instance.
    /// </summary>
    public class clsUtils
    {
        public clsUtils()
        {
        }

        /// <summary>
        /// General CheckDB routine (deletes all indexes and generates new ones)
        /// </summary>
        public void CheckDB(string sDBname, string sDataSource, string sVALNOTEC3cfgFilename, System.Windows.Forms.ProgressBar prbProgressBar, System.Windows.Forms.Label lblStatusBarText)
        {
            // Stays false when sDBname is empty or matches no database name, which leads to the
            // message at the end.
            bool bFound = false;

            // Setting the label and calling DoEvents lets the form repaint before the SMO
            // connection below blocks the thread that owns these controls.
            lblStatusBarText.Text = "Initialising...";
            Application.DoEvents();

            // Only the server name is passed, so SMO connects with its default login settings for
            // that instance.
            ServerConnection ConnectionInfo = new Microsoft.SqlServer.Management.Common.ServerConnection(sDataSource);
            Server Server = new Microsoft.SqlServer.Management.Smo.Server(ConnectionInfo);
            // StatementTimeout set to int.MaxValue seconds removes any practical time limit on
            // statements SMO sends, such as the view drops below, which can take long on a large
            // database.
            Server.ConnectionContext.StatementTimeout = int.MaxValue;

            Microsoft.SqlServer.Management.Smo.Login sa = Server.Logins["sa"];


            //Filter list of databases
            foreach (Microsoft.SqlServer.Management.Smo.Database Database in Server.Databases)
            {
                // Every database name is written to debug output before filtering, so the full
                // server list appears even when nothing matches.
                System.Diagnostics.Debug.Write(Database.Name + "\n");
                // An empty sDBname matches nothing, so the loop ends without work and bFound stays
                // false.
                if (sDBname.Length > 0)
                {
                    // The comparison ignores case and surrounding spaces on both sides: " shop07 "
                    // matches a database named "SHOP07".
                    if (sDBname.Trim().ToUpper() == Database.Name.Trim().ToUpper())
                    {
                        // Collects names of indexes and constraints already dropped. It is keyed
                        // by name alone and spans all tables of this database until cleared after
                        // the table loop, so later passes can skip names recorded earlier.
                        List<string> mLstIndexesDropped = new List<string>();
                        // Runs five drop scripts in a fixed order: views, foreign keys, primary
                        // keys, indexes, functions. Foreign keys have to go before primary keys
                        // because SQL Server refuses to drop a primary key that a foreign key
                        // still references. The label is set after each call, so it names the step
                        // just finished.
                        using (var valnotecI = new clsLordaRen(sVALNOTEC3cfgFilename, true))
                        {
                            valnotecI.VALNOTECDataAddAndRunStoredProcedure("C:\\SID\\TelreZo\\SP_DropAllViews.sql", "DropAllViews");
                            lblStatusBarText.Text = sDBname + ".DropAllViews";
                            Application.DoEvents();

                            valnotecI.VALNOTECDataAddAndRunStoredProcedure("C:\\SID\\TelreZo\\SP_DropAllForeignKeyConstraints.sql", "DropAllForeignKeyConstraints");
                            lblStatusBarText.Text = sDBname + ".DropAllForeignKeyConstraints";
                            Application.DoEvents();

                            valnotecI.VALNOTECDataAddAndRunStoredProcedure("C:\\SID\\TelreZo\\SP_DropAllPrimaryKeyConstraints.sql", "DropAllPrimaryKeyConstraints");
                            lblStatusBarText.Text = sDBname + ".DropAllPrimaryKeyConstraints";
                            Application.DoEvents();

                            valnotecI.VALNOTECDataAddAndRunStoredProcedure("C:\\SID\\TelreZo\\SP_DropAllIndexes.sql", "DropAllIndexes");
                            lblStatusBarText.Text = sDBname + ".DropAllIndexes";
                            Application.DoEvents();

                            valnotecI.VALNOTECDataAddAndRunStoredProcedure("C:\\SID\\TelreZo\\SP_DropAllFunctions.sql", "DropAllFunctions");
                            lblStatusBarText.Text = sDBname + ".DropAllFunctions";
                            Application.DoEvents();

                            // Close is called explicitly before the using block disposes the
                            // instance; every clsLordaRen block below follows the same pattern.
                            valnotecI.Close();
                        }

                        // Walks Views from the end so that j stays valid if a Drop removes the
                        // view from the collection. Only views whose names begin with QRY, in any
                        // case, are dropped. The lookup by name returns the same view as Views[j].
                        // A view name shorter than three characters makes Substring throw.
                        for (int j = Database.Views.Count - 1; j >= 0; j--)
                        {
                            if (Database.Views[Database.Views[j].Name].Name.Substring(0,3).ToUpper() == "QRY")
                            {
                                Database.Views[Database.Views[j].Name].Drop();
                            }
                        }


                        //Drop all indexes
                        prbProgressBar.Minimum = 0;
                        // The bar runs from 0 to the table count and advances once per table, TBL
                        // or not. After the loop Value therefore equals Maximum: 12 tables give
                        // Maximum 12 and twelve steps.
                        prbProgressBar.Value = 0;
                        prbProgressBar.Maximum = Database.Tables.Count;
                        prbProgressBar.Visible = true;
                        lblStatusBarText.Text = "";
                        Application.DoEvents();
                                    
                        // For each TBL table, steps run in order: drop indexes and key constraints
                        // listed in sys.indexes, drop default constraints, drop any index SMO
                        // still lists, then tighten column nullability and add the primary key.
                        // The order matters because SQL Server rejects ALTER COLUMN on a column
                        // used by an index, key or default constraint.
                        foreach (Microsoft.SqlServer.Management.Smo.Table Table in Database.Tables)
                        {
                            prbProgressBar.Value = prbProgressBar.Value + 1;

                            // Tables whose names do not start with TBL, in any case, are skipped
                            // after their progress step. A name under three characters makes
                            // Substring throw.
                            if (Table.Name.Substring(0, 3).ToUpper() != "TBL")
                            {
                                continue;
                            }

                            System.Diagnostics.Debug.Write(Table.Schema + "." + Table.Name + "\n");
                            lblStatusBarText.Text = Table.Schema + "." + sDBname + "." + Table.Name;
                            Application.DoEvents();

                            using (var valnotecI = new clsLordaRen(sVALNOTEC3cfgFilename, true))
                            {

                                // sys.indexes holds one row per index of the table, or a row with
                                // a NULL name for a heap. That NULL comes back as DBNull, whose
                                // string is empty, so the Length test below skips it. The table is
                                // passed by bare name, so OBJECT_ID resolves it against the
                                // connection's default schema.
                                DataSet dstResult = valnotecI.VALNOTECDataSelect("SELECT name FROM sys.indexes  WHERE object_id = OBJECT_ID(N'" + Table.Name + "')", "IndexConstraints");
                                for (int i = 0; i < dstResult.Tables["IndexConstraints"].Rows.Count; i++)
                                {
                                    if (dstResult.Tables["IndexConstraints"].Rows[i][0].ToString().Length > 0)
                                    {
                                        bool found = false;
                                        // Looks for the sys.indexes name among SMO's
                                        // Table.Indexes, ignoring case. A match sets found so the
                                        // constraint fallback below is not taken.
                                        for (int j = Table.Indexes.Count - 1; j >= 0; j--)
                                        {
                                            if (Table.Indexes[j].Name.ToUpper() == dstResult.Tables["IndexConstraints"].Rows[i][0].ToString().ToUpper())
                                            {
                                                // Re-checks that an index with this exact name still
                                                // exists on the table before acting. When the
                                                // confirm query returns no rows, nothing is dropped,
                                                // but found is still set.
                                                DataSet dstResultConfirm = valnotecI.VALNOTECDataSelect("IF EXISTS(SELECT [name] FROM sys.indexes  WHERE object_id = OBJECT_ID(N'" + Table.Name + "') AND [name] = '" + dstResult.Tables["IndexConstraints"].Rows[i][0].ToString() + "') " +
                                                    " SELECT [name] FROM sys.indexes  WHERE object_id = OBJECT_ID(N'" + Table.Name + "') AND [name] = '" + dstResult.Tables["IndexConstraints"].Rows[i][0].ToString() + "' ", "IndexConstraintsConfirm");
                                                if (dstResultConfirm.Tables["IndexConstraintsConfirm"].Rows.Count > 0)
                                                {
                                                    bool isPrimaryKey = false;
                                                    // An index that backs a primary key appears in
                                                    // sysobjects with xtype 'PK' under the same name. It
                                                    // must be removed with ALTER TABLE DROP CONSTRAINT,
                                                    // because SQL Server refuses DROP INDEX on an index
                                                    // that enforces a primary key.
                                                    DataSet dstResult2 = valnotecI.VALNOTECDataSelect("SELECT [name] FROM sys.sysobjects  WHERE [xtype] = 'PK' AND [parent_obj] = OBJECT_ID(N'" + Table.Name + "')" +
                                                        " AND [name] = '" + dstResult.Tables["IndexConstraints"].Rows[i][0].ToString() + "'", "PKConstraints");
                                                    if (dstResult2.Tables["PKConstraints"].Rows.Count > 0)
                                                    {
                                                        // Rows are already filtered to this name, so any
                                                        // returned row whose text matches exactly, with case
                                                        // counted, marks the index as a primary key.
                                                        for (int k = 0; k < dstResult2.Tables["PKConstraints"].Rows.Count; k++)
                                                        {
                                                            if (dstResult2.Tables["PKConstraints"].Rows[k][0].ToString() == dstResult.Tables["IndexConstraints"].Rows[i][0].ToString())
                                                            {
                                                                isPrimaryKey = true;
                                                            }
                                                        }
                                                    }

                                                    if (isPrimaryKey)
                                                    {
                                                        // A name already in the list, from this table or an
                                                        // earlier one, is not dropped again. The name is
                                                        // recorded only after the statement returns.
                                                        if (!mLstIndexesDropped.Contains(dstResult.Tables["IndexConstraints"].Rows[i][0].ToString()))
                                                        {
                                                            valnotecI.VALNOTECDataUpdate("ALTER TABLE " + Table.Name + " DROP CONSTRAINT "
                                                            + dstResult.Tables["IndexConstraints"].Rows[i][0].ToString());

                                                            mLstIndexesDropped.Add(dstResult.Tables["IndexConstraints"].Rows[i][0].ToString());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (!mLstIndexesDropped.Contains(dstResult.Tables["IndexConstraints"].Rows[i][0].ToString()))
                                                        {
                                                            // Indexes that do not enforce a primary key use the
                                                            // DROP INDEX name ON table form.
                                                            valnotecI.VALNOTECDataUpdate(" DROP INDEX " + dstResult.Tables["IndexConstraints"].Rows[i][0].ToString()
                                                                + " ON " + Table.Name);

                                                            mLstIndexesDropped.Add(dstResult.Tables["IndexConstraints"].Rows[i][0].ToString());
                                                        }
                                                    }
                                                }
                                                // found is set once the name matched in
                                                // Table.Indexes, whether or not the confirm query
                                                // still saw it. break stops scanning the remaining
                                                // SMO indexes.
                                                found = true;
                                                break;
                                            }
                                        }

                                        // Index doesn't have a name in table.indexes
                                        if (!found)
                                        {
                                            // An index listed by sys.indexes but not by SMO is
                                            // tried as a constraint drop. A failure shows two
                                            // message boxes and the loop goes on with the next
                                            // row. The name is recorded only if the drop did not
                                            // throw.
                                            try
                                            {
                                                valnotecI.VALNOTECDataUpdate("ALTER TABLE " + Table.Name + " DROP CONSTRAINT "
                                                + dstResult.Tables["IndexConstraints"].Rows[i][0].ToString());
                                                mLstIndexesDropped.Add(dstResult.Tables["IndexConstraints"].Rows[i][0].ToString());
                                            }
                                            catch (Exception err)
                                            {
                                                MessageBox.Show("Failed to drop index/constraint - "
                                                    + dstResult.Tables["IndexConstraints"].Rows[i][0].ToString()
                                                    + " Found in sys.indexes");
                                                MessageBox.Show(err.Message);
                                            }
                                        }
                                    }


                                    // Finds default constraints on this table's columns by joining
                                    // sys.objects to sys.columns on default_object_id, so each
                                    // row's first column is a constraint name. The query sits
                                    // inside the loop over sys.indexes rows, and every table has
                                    // at least one such row (heap or clustered), so it runs at
                                    // least once per table.
                                    DataSet dstResultConstraints = valnotecI.VALNOTECDataSelect("SELECT o.name, c.name AS Expr1, "
                                        + "o.object_id, o.principal_id, o.schema_id, o.parent_object_id, o.type, o.type_desc, "
                                        + "o.create_date, o.modify_date,  o.is_ms_shipped, o.is_published, o.is_schema_published "
                                        + " FROM sys.objects AS o INNER JOIN "
                                        + " sys.columns AS c ON c.default_object_id = o.object_id "
                                        + " WHERE (c.object_id = OBJECT_ID('" + Table.Name + "'))", "Constraints");
                                    for (int j = 0; j < dstResultConstraints.Tables["Constraints"].Rows.Count; j++)
                                    {
                                        try
                                        {
                                            // Each failed drop shows the constraint name and the
                                            // server's message, then moves on to the next row.
                                            valnotecI.VALNOTECDataUpdate("ALTER TABLE " + Table.Name + " DROP CONSTRAINT "
                                                + dstResultConstraints.Tables["Constraints"].Rows[j][0].ToString());
                                            mLstIndexesDropped.Add(dstResult.Tables["IndexConstraints"].Rows[i][0].ToString());
                                        }
                                        catch (Exception err)
                                        {
                                            MessageBox.Show("Failed to drop index/constraint - "
                                                + dstResultConstraints.Tables["Constraints"].Rows[j][0].ToString()
                                                + " Found in INFORMATION_SCHEMA.TABLE_CONSTRAINTS");
                                            MessageBox.Show(err.Message);
                                        }
                                    }
                                }
                                // The first pass's instance is closed here, before a fresh
                                // instance opens for the second pass.
                                valnotecI.Close();
                            }

                            bool found3 = false;
                            using (var valnotecI2 = new clsLordaRen(sVALNOTEC3cfgFilename, true))
                            {


                                //Ensures all indexes are removed, even if they aren't returned from their first capture (not sure why some of them don't get captured - sometimes)
                                DataSet dstResult2 = valnotecI2.VALNOTECDataSelect("SELECT name FROM sys.indexes  WHERE object_id = OBJECT_ID(N'" + Table.Name + "')", "IndexConstraintsTry2");
                                // Walks SMO's Table.Indexes from the end and matches each name,
                                // ignoring case, against a fresh read of sys.indexes. SMO's
                                // collection was read before the drops above and may still list
                                // indexes already removed, so the list check keeps those from
                                // being dropped again.
                                for (int i = Table.Indexes.Count - 1; i >= 0; i--)
                                {
                                    // Reset for each SMO index; it ends true only when the name
                                    // appears in the fresh sys.indexes result.
                                    found3 = false;
                                    for (int j = 0; j < dstResult2.Tables["IndexConstraintsTry2"].Rows.Count; j++)
                                    {
                                        if (dstResult2.Tables["IndexConstraintsTry2"].Rows[j][0].ToString().Length > 0)
                                        {
                                            if (Table.Indexes[i].Name.ToUpper() == dstResult2.Tables["IndexConstraintsTry2"].Rows[j][0].ToString().ToUpper())
                                            {
                                                found3 = true;
                                                if (!mLstIndexesDropped.Contains(Table.Indexes[i].Name))
                                                {
                                                    // This drop is not inside a try block, so an
                                                    // exception from it leaves CheckDB.
                                                    valnotecI2.VALNOTECDataUpdate(" DROP INDEX " + Table.Indexes[i].Name + " ON " + Table.Name);
                                                    mLstIndexesDropped.Add(Table.Indexes[i].Name);
                                                }
                                            }
                                        }
                                    }

                                    // An index that SMO lists but the fresh query no longer
                                    // returns is still tried with DROP INDEX unless already
                                    // recorded. The catch shows the server's message, and the loop
                                    // continues.
                                    if (!found3)
                                    {
                                        try
                                        {
                                            if (!mLstIndexesDropped.Contains(Table.Indexes[i].Name))
                                            {
                                                valnotecI2.VALNOTECDataUpdate(" DROP INDEX " + Table.Indexes[i].Name + " ON " + Table.Name);
                                                mLstIndexesDropped.Add(Table.Indexes[i].Name);

                                            }
                                        }
                                        catch (Exception err2)
                                        {
                                            MessageBox.Show(err2.Message);
                                        }
                                    }
                                }
                                valnotecI2.Close();
                            }

                            // The label shows each column's name, type, default and nullability
                            // before handling, so a stalled run shows the column it stopped on.
                            foreach (Microsoft.SqlServer.Management.Smo.Column Column in Table.Columns)
                            {
                                lblStatusBarText.Text = Table.Schema + "." + sDBname + "." + Table.Name + "." + Column.Name + "." + Column.DataType + "." + Column.Default + "." + Column.Nullable;
                                Application.DoEvents();

                                // Identity columns are left as they are.
                                if (Column.Identity)
                                {
                                    continue;
                                }
                                // The switch keys on the SMO SqlDataType enum name in upper case,
                                // so Int becomes INT and VarChar becomes VARCHAR. Types with other
                                // names, such as NVarChar or Bit, reach the default branch.
                                switch (Column.DataType.SqlDataType.ToString().ToUpper())
                                {
                                    // Numeric columns go through three steps. NULLs are first set
                                    // to 0, because ALTER COLUMN NOT NULL fails while any NULL
                                    // remains. The column is then made NOT NULL under its own type
                                    // name, and a default of 0 is added. The constraint name joins
                                    // DF_, table, column and the SMO column ID: fldlngJobuID with
                                    // ID 4 on tblJob gives DF_tblJobfldlngJobuID4.
                                    case "INT":
                                    case "BIGINT":
                                    case "REAL":
                                    case "MONEY":
                                            {
                                                using (var valnotecI = new clsLordaRen(sVALNOTEC3cfgFilename, true))
                                                {
                                                    valnotecI.VALNOTECDataUpdate("UPDATE " + Table.Name + " SET " + Column.Name + " = 0 WHERE " + Column.Name + " IS NULL");
                                                    valnotecI.VALNOTECDataUpdate("ALTER TABLE " + Table.Name + " ALTER COLUMN " + Column.Name + " " + Column.DataType.SqlDataType.ToString() + " NOT NULL");
                                                    // Only adding the default is guarded. Its failure
                                                    // shows the message and handling moves on, while a
                                                    // failing UPDATE or ALTER COLUMN leaves CheckDB.
                                                    try
                                                    {
                                                        valnotecI.VALNOTECDataUpdate("ALTER TABLE dbo." + Table.Name + " ADD CONSTRAINT DF_" + Table.Name + Column.Name + Column.ID.ToString() + " DEFAULT 0 FOR [" + Column.Name + "]");
                                                    }
                                                    catch (Exception err)
                                                    {
                                                        MessageBox.Show(err.Message);
                                                    }
                                                    valnotecI.Close();
                                                }
                                            }
                                            break;
                                    // DATETIME follows the same three steps, with a fixed date
                                    // literal in place of 0 as both the fill value and the
                                    // default.
                                    case "DATETIME":
                                            {
                                                using (var valnotecI = new clsLordaRen(sVALNOTEC3cfgFilename, true))
                                                {
                                                    valnotecI.VALNOTECDataUpdate("UPDATE " + Table.Name + " SET " + Column.Name + " = '01/01/1980' WHERE " + Column.Name + " IS NULL");
                                                    valnotecI.VALNOTECDataUpdate("ALTER TABLE " + Table.Name + " ALTER COLUMN " + Column.Name + " " + Column.DataType.SqlDataType.ToString() + " NOT NULL");
                                                    try
                                                    {
                                                        valnotecI.VALNOTECDataUpdate("ALTER TABLE dbo." + Table.Name + " ADD CONSTRAINT DF_" + Table.Name + Column.Name + Column.ID.ToString() + " DEFAULT '01/01/1980' FOR [" + Column.Name + "]");
                                                    }
                                                    catch (Exception err)
                                                    {
                                                        MessageBox.Show(err.Message);
                                                    }
                                                    valnotecI.Close();
                                                }
                                            }
                                            break;
                                    // VARCHAR fills NULLs with an empty string. Its ALTER COLUMN
                                    // repeats the length from MaximumLength, because varchar
                                    // without a length in ALTER COLUMN means varchar(1): a length
                                    // of 50 gives VarChar(50) NOT NULL.
                                    case "VARCHAR":
                                            {
                                                using (var valnotecI = new clsLordaRen(sVALNOTEC3cfgFilename, true))
                                                {
                                                    valnotecI.VALNOTECDataUpdate("UPDATE " + Table.Name + " SET " + Column.Name + " = '' WHERE " + Column.Name + " IS NULL");
                                                    valnotecI.VALNOTECDataUpdate("ALTER TABLE " + Table.Name + " ALTER COLUMN " + Column.Name + " " + Column.DataType.SqlDataType.ToString() + "(" + Column.DataType.MaximumLength + ") NOT NULL");
                                                    try
                                                    {
                                                        valnotecI.VALNOTECDataUpdate("ALTER TABLE dbo." + Table.Name + " ADD CONSTRAINT DF_" + Table.Name + Column.Name + Column.ID.ToString() + " DEFAULT '' FOR [" + Column.Name + "]");
                                                    }
                                                    catch (Exception err)
                                                    {
                                                        MessageBox.Show(err.Message);
                                                    }
                                                    valnotecI.Close();
                                                }
                                            }
                                            break;
                                    // TEXT also uses an empty string for fill and default. No
                                    // length is appended, because the text type takes none.
                                    case "TEXT":
                                            {
                                                using (var valnotecI = new clsLordaRen(sVALNOTEC3cfgFilename, true))
                                                {
                                                    valnotecI.VALNOTECDataUpdate("UPDATE " + Table.Name + " SET " + Column.Name + " = '' WHERE " + Column.Name + " IS NULL");
                                                    valnotecI.VALNOTECDataUpdate("ALTER TABLE " + Table.Name + " ALTER COLUMN " + Column.Name + " " + Column.DataType.SqlDataType.ToString() + " NOT NULL");
                                                    try
                                                    {
                                                        valnotecI.VALNOTECDataUpdate("ALTER TABLE dbo." + Table.Name + " ADD CONSTRAINT DF_" + Table.Name + Column.Name + Column.ID.ToString() + " DEFAULT '' FOR [" + Column.Name + "]");
                                                    }
                                                    catch (Exception err)
                                                    {
                                                        MessageBox.Show(err.Message);
                                                    }
                                                    valnotecI.Close();
                                                }
                                            }
                                            break;
                                    // IMAGE columns are left nullable and get no default.
                                    case "IMAGE":
                                            break;
                                    // Any other type only shows a message naming it; the column
                                    // loop then moves on.
                                    default:
                                            MessageBox.Show("Database checking, need to add validation for Data Type - " + Column.DataType.SqlDataType.ToString().ToUpper());
                                            break;
                                }
                            }
                            using (var valnotecI = new clsLordaRen(sVALNOTEC3cfgFilename, true))
                            {
                                // Re-adds the primary key on fldlngUniqueID. This assumes every
                                // TBL table has that column and that it is now NOT NULL; otherwise
                                // VALNOTECDataUpdate shows the failure and the check goes on.
                                valnotecI.VALNOTECDataUpdate("ALTER TABLE " + Table.Name + " ADD PRIMARY KEY (fldlngUniqueID)");
                                valnotecI.Close();
                            }
                        }
                        // Cleared once every table is done; nothing further down reads it.
                        mLstIndexesDropped.Clear();

                        // Each CREATE INDEX below has its own empty catch. One that fails, for
                        // example because that name already exists on that table or a column is
                        // missing, is skipped silently, and the rest still run. SQL Server index
                        // names only need to be unique per table, which is why one name is used
                        // across several tables.
                        using (var valnotecI2 = new clsLordaRen(sVALNOTEC3cfgFilename, true))
                        {
                            //Create indexes
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("CREATE NONCLUSTERED INDEX ncix_cylelin_20080718 ON tblMailAddr (fldlngBranchUniqueID, fldtxtCustomerName, fldtxtTitle, fldtxtOtherName, fldtxtCompanyName, fldtxtPhone,fldintDeclinesEmail,fldintDeclinesPhone)");
                            }
                            catch { }

                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("CREATE NONCLUSTERED INDEX ncix_cylelin_20080718 on tblJobService (fldlngJobuID ,fldlngTreatmentuID, fldintdeleted, fldintarchived, fldlngBranchUniqueID)");
                            }
                            catch { }

                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("CREATE NONCLUSTERED INDEX ncix_cylelin_20080718 ON tblCustomer(fldlngBranchUniqueID, fldtxtCustomerName, fldtxtLotNumber, fldtxtUnitNumber, fldtxtStreetNumber, fldtxtStreetName, fldtxtAliasName, fldlngSuburb)");
                            }
                            catch { }

                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("CREATE NONCLUSTERED INDEX ncix_cylelin_20080718 ON tblSuburbs (fldlngBranchUniqueID, fldtxtSuburb)");
                            }
                            catch { }

                            try
                            {
                                // tblJobService already gets an index under the plain name above,
                                // so this second one needs a suffix to be distinct on that table.
                                valnotecI2.VALNOTECDataUpdate("CREATE NONCLUSTERED INDEX ncix_cylelin_20080718_2 ON tblJobService(fldlngUniqueID)");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index Job ON tblJob (fldlngBranchUniqueID, fldlngCustuID, fldlngEmpuID, flddateJobDate, fldtimStartTime, fldtimFinishTime, flddateJobEndDate)");
                            }
                            catch { }
                            try
                            {
                                // tblJob has no index of this name yet, since the one above is
                                // named Job, so this name can be reused from the other tables.
                                valnotecI2.VALNOTECDataUpdate("CREATE NONCLUSTERED INDEX ncix_cylelin_20080718 ON tblJob (fldlngUniqueID)");
                            }
                            catch { }

                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_cylelin_20080718_2 ON tblCustomer (fldlngInvoiceToID, fldlngMailAddruID)");
                            }
                            catch { }

                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_tblcustomer_cylelin_20081808 on tblCustomer(fldlngUniqueID)");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_tblPhoneList2_cylelin__20081808 on tblPhoneList (fldlngSourceRecordID,fldtxtSourceTableName,fldtxtPhoneNumber,fldintDeleted,fldlngBranchUniqueID )");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_tblEnquiry_cylelin_20081808 on tblEnquiry(fldtxtReferenceNum,fldintDeleted,fldlngBranchUniqueID)");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_fldlngUniqueID_cylelin_20081808 on tblEnquiry(fldlngUniqueID)");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_fldlngUniqueID2_cylelin_20081808 on tblEnquiry(fldlngUniqueID,fldlngBranchUniqueID,fldlngMessageFor,fldlngInvoiceTo,fldlngPropertyManager,fldlngJobCat,fldlngMarketCode,fldtxtSalutation,fldtxtCustomerName,fldtxtContactName,fldtxtLotNumber,fldtxtUnitNumber,fldtxtStreetNumber,fldtxtStreetName,fldlngSuburb,fldtxtPhone)");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_cylelin_fldlngUniqueID_20081808 on tblMailAddr(fldlngUniqueID)");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_fldintDeleted_cylelin_20080808 on tblCustomer(fldintDeleted,fldtxtCustomerName,fldlngCustCatuID,fldlngSuburb,fldlngInvoiceToID)");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_fldlngBranchUniqueID_cylelin_20080718 on tblMailAddr(fldlngBranchUniqueID, fldlngSuburb)");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_tblPayment_Cylelin_20080801 on tblPayments(fldlngJobuID,fldintdeleted,fldintarchived,fldcurrPaymentAmount)");
                            }
                            catch { }
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("create nonclustered index ncix_fldlngCustuID_cylelin_20080818 on tblJOB(fldlngCustuID,flddateJobDate,fldintDeleted,fldtxtJobNumber)");
                            }
                            catch { }
                            // err2 starts empty. The overload used next reports through it, and a
                            // non-empty value is taken as failure.
                            string err2 = string.Empty;
                            // A table can have only one clustered index. ADD PRIMARY KEY makes a
                            // clustered index by default when none exists, so this create can fail
                            // on tblJOB. In that case the same name is tried as a nonclustered
                            // index.
                            valnotecI2.VALNOTECDataUpdate("create clustered index cix_cylelin_20080718 on tblJOB(fldlngBranchUniqueID)", true, out err2);
                            if (err2.Length > 0)
                            {
                                try
                                {
                                    valnotecI2.VALNOTECDataUpdate("create nonclustered index cix_cylelin_20080718 on tblJOB(fldlngBranchUniqueID)");
                                }
                                catch { }
                            }

                            // The last two characters of the database name must parse as a number;
                            // it is multiplied by valnotecI2.Multiplier to give the lower bound on
                            // fldlngCustuID in the view below. A name shorter than two characters
                            // makes Substring throw.
                            int iTmp = Misc.Misc.StringConversionExtensions.ToInt(Database.Name.Substring(Database.Name.Length - 2, 2));
                            // With iTmp 7 and a Multiplier of 1000, the filter reads fldlngCustuID
                            // > 7000. TOP 100 PERCENT is what lets SQL Server accept ORDER BY
                            // inside a view definition. The QRY views were dropped earlier, so
                            // this CREATE VIEW normally finds the name free, and any failure is
                            // swallowed.
                            try
                            {
                                valnotecI2.VALNOTECDataUpdate("CREATE VIEW dbo.qryMostRecentPropVisit AS " +
                                    "SELECT DISTINCT TOP 100 PERCENT fldlngCustuID, MAX(flddateJobDate) AS flddateJobDateMostRecent " +
                                    "FROM tblJOB " +
                                    "WHERE (fldlngCustuID > " + (iTmp * valnotecI2.Multiplier).ToString() + ") " +
                                    "GROUP BY fldlngCustuID " +
                                    "ORDER BY fldlngCustuID, flddateJobDateMostRecent DESC");
                            } catch { }

                            try
                            {
                                // Joins each mail address to its suburb by matching fldlngSuburb
                                // to tblSuburbs.fldlngBranchUniqueID. The left join keeps
                                // addresses with no matching suburb, returning null suburb text
                                // and post code for them.
                                valnotecI2.VALNOTECDataUpdate("CREATE VIEW dbo.qryMailAddress AS " +
                                    "SELECT dbo.tblMailAddr.fldlngBranchUniqueID, dbo.tblMailAddr.fldintCompany, dbo.tblMailAddr.fldintIndividual, " +
                                    "dbo.tblMailAddr.fldtxtCompanyName, dbo.tblMailAddr.fldtxtTradingName, dbo.tblMailAddr.fldtxtReferralContact, " +
                                    "dbo.tblMailAddr.fldtxtTitle, dbo.tblMailAddr.fldtxtOtherName, dbo.tblMailAddr.fldtxtCustomerName, " +
                                    "dbo.tblMailAddr.fldtxtPOBox, dbo.tblMailAddr.fldtxtLotNumber, dbo.tblMailAddr.fldtxtUnitNumber, " +
                                    "dbo.tblMailAddr.fldtxtStreetNumber, dbo.tblMailAddr.fldtxtStreetName, dbo.tblSuburbs.fldtxtSuburb, " +
                                    "dbo.tblMailAddr.fldtxtAddressLine2, dbo.tblMailAddr.fldlngSuburb, " +
                                    "dbo.tblSuburbs.fldintPostCode " +
                                    "FROM dbo.tblMailAddr LEFT OUTER JOIN " +
                                    "dbo.tblSuburbs ON dbo.tblMailAddr.fldlngSuburb = dbo.tblSuburbs.fldlngBranchUniqueID");
                            }
                            catch { }

                            try
                            {
                                // Left-joins the employee and competency rows onto each employee
                                // competency. Flag is the constant string '0' on every row, and
                                // TOP 100 PERCENT allows the ORDER BY on competency code.
                                valnotecI2.VALNOTECDataUpdate("CREATE VIEW dbo.qryCompetencies AS " +
                                    "SELECT TOP 100 PERCENT '0' AS Flag, dbo.tblEmployeeCompetency.fldlngBranchUniqueID, " +
                                    "dbo.tblCompetencies.fldlngBranchUniqueID AS fldlngCompetenciesBranchUniqueID, " +
                                    "dbo.tblEmployeeCompetency.fldlngEmployeeID, dbo.tblEmployee.fldtxtFirstName, dbo.tblEmployee.fldtxtLastName, " +
                                    "dbo.tblEmployeeCompetency.fldlngTrainingDate, dbo.tblCompetencies.fldtxtCode, dbo.tblCompetencies.fldtxtDescription, dbo.tblEmployeeCompetency.fldlngRenewalDate, " +
                                    "dbo.tblEmployeeCompetency.fldlngRenewed, dbo.tblEmployeeCompetency.fldcurrTrainingCost, " +
                                    "dbo.tblCompetencies.fldlngExpiryType, dbo.tblCompetencies.fldlngExpiryLengthInMonths, " +
                                    "dbo.tblEmployeeCompetency.fldtxtNotes, dbo.tblCompetencies.fldintDeleted, " +
                                    "dbo.tblEmployeeCompetency.fldintDeleted AS fldlngEmployeeCompetencyDeleted " +
                                    "FROM dbo.tblEmployeeCompetency LEFT OUTER JOIN dbo.tblEmployee ON dbo.tblEmployeeCompetency.fldlngEmployeeID = " +
                                    "dbo.tblEmployee.fldlngBranchUniqueID LEFT OUTER JOIN dbo.tblCompetencies ON " +
                                    "dbo.tblEmployeeCompetency.fldlngCompetencyID = dbo.tblCompetencies.fldlngBranchUniqueID " +
                                    "ORDER BY dbo.tblCompetencies.fldtxtCode");
                            }
                            catch { }

                            valnotecI2.Close();
                        }
                        // Marks the bar full and the label COMPLETED once index and view creation
                        // is done.
                        prbProgressBar.Value = prbProgressBar.Maximum;
                        lblStatusBarText.Text = "COMPLETED";
                        Application.DoEvents();
                        bFound = true;
                        // Stops scanning further databases once the matching one is processed,
                        // with bFound set.
                        break;
                    }
                }
            }
            // Reached when no database name matched sDBname, including when sDBname was empty.
            if (!bFound)
            {
                MessageBox.Show("Failed to find Database");
            }
        }
    }
}
