/*
 * Wraps one SQL Server database for the application. Each constructor parses a connection string,
 * read from an ini file or passed in, and records the data source, the catalog and a branch number
 * taken from the catalog's last two characters. The raw-SQL helpers share one SqlConnection; they
 * open it when it is closed and leave it open until Close or the finalizer. A second LINQ context
 * built from the same string is used only to write action-log rows. The address, employee and job
 * lookups build SELECT text, run it through VALNOTECDataSelect and read columns by position, with
 * positions for tblMailAddr and tblSuburbs worked out from a table-definition text file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Misc;
using Misc.Misc;

namespace LordaRen
{
    /// <summary>
    /// NOTE this was done due to the C1Studio database connection not
    /// working so the data type members were derived using LINQ_SQL
    /// feature in the database project.
    /// This class inherits from a class called LINQ_SQLDataContext
    /// and once the database model is changed this model should 
    /// change as well. This mean the add a table feature needs to be 
    /// run to refresh this item to the latest database model.
    /// </summary>
    public class clsLordaRen : LINQ_SQLDataContext
    {
        /// <summary>
        /// Spacing between branches in the branch-wide IDs built by
        /// VALNOTECUpdateBranchUniqueIDUsingMAXRecord, so branch 7 starts at 70000000.
        /// </summary>
        private int _iMultiplier = 10000000;
        /// <summary>
        /// The one connection behind all raw-SQL methods here. Update and procedure methods open it
        /// when it is closed and leave it open. Close sets it to null, after which those methods
        /// cannot be used.
        /// </summary>
        private SqlConnection _cn = null;
        /// <summary>
        /// Holds only the adapter from the latest DataSet-filling VALNOTECDataSelect call, which
        /// Close or the finalizer then disposes.
        /// </summary>
        private SqlDataAdapter _dAdapt = null;
        /// <summary>
        /// Set once by Initalise from the catalog name and not changed afterwards, even if
        /// InitialCatalog is reassigned.
        /// </summary>
        private int _iBranchID = 0;
        private string _sInitialCatalog = string.Empty;
        private string _sSqlConnection = string.Empty;
        private string _DataSource = string.Empty;
        private const string C_ClassName = "clsLordaRen()";
        /// <summary>
        /// A context separate from this object's own inherited one, built from the parsed
        /// connection string; only ActionLogRequestEntry uses it.
        /// </summary>
        private LINQ_SQLDataContext _db;

        /// <summary>
        /// Only MailAddressID produces a log row in ActionLogRequestEntry; the other values are
        /// accepted but write nothing.
        /// </summary>
        public enum eActionType
        {
            MailAddressID = 0,
            CustomerID,
            JobID,
            Misc,
        }



        public int BranchID
        {
            get { return _iBranchID; }
        }

        public int Multiplier
        {
            get { return _iMultiplier; }
        }

        public string InitialCatalog
        {
            get { return _sInitialCatalog; }
            // Changing this updates only the stored name used by VALNOTECDataAddStoredProcedure
            // and CreateNewDBTableFromExistingDataTable. The connection and BranchID keep the
            // values from construction.
            set { _sInitialCatalog = value; }
        }

        public string SqlConnection
        {
            get { return _sSqlConnection; }
            // Assigning here does not rebuild _cn or _db, which were created from the value parsed
            // at construction.
            set { _sSqlConnection = value; }
        }

        public string DataSource
        {
            get { return _DataSource; }
        }

        /// <summary>
        /// name of the ini file which contains the correct sql data source location
        /// </summary>
        public clsLordaRen()
        {
            // The file name comes from clsMisc.Instance.VALNOTEC3ConfigFile(), and Initalise reads
            // it as an ini file.
            Initalise(clsMisc.Instance.VALNOTEC3ConfigFile(), true);
        }

        /// <summary>
        /// None of the constructors names a base constructor, so the inherited context is built
        /// from the settings string PELICAN11ConnectionString, while _cn and _db use the string
        /// parsed here.
        /// </summary>
        public clsLordaRen(string sSqlConnection)
        {
            Initalise(sSqlConnection, false);
        }

        /// <summary>
        /// Always treats the string as a config file path, taking the same route as the
        /// parameterless constructor.
        /// </summary>
        public clsLordaRen(string sVALNOTEC3ConfigFilename, bool bUseThisConfigFilename)
        {
            Initalise(sVALNOTEC3ConfigFilename, true);
        }

        /// <summary>
        /// Closes the connection only when it is not already closed, and removes the same 4000
        /// bytes of memory pressure that Initalise added.
        /// </summary>
        ~clsLordaRen()
        {
            if (_cn != null)
            {
                if (_cn.State != System.Data.ConnectionState.Closed)
                {
                    try
                    {
                        _cn.Close();
                        _cn.Dispose();
                    }
                    catch (Exception error)
                    {
                        if (error.ToString() == string.Empty) { } // do nothing
                    }
                }
            }

            if (_dAdapt != null)
            {
                _dAdapt.Dispose();
            }

            GC.RemoveMemoryPressure(4000);
        }

        /// <summary>
        /// given any SQL statement it will read the results into a dataset
        /// </summary>
        /// <param name="sSQL">string sql select statement only</param>
        /// <returns>Dataset the results</returns>
        public DataSet VALNOTECDataSelect(string sSQL, string sDataSetDef)
        {
            DataSet DS = new DataSet();

            // Each call replaces _dAdapt, so only the newest adapter is disposed later. Fill opens
            // _cn itself when it is closed and closes it again afterwards, leaving an already open
            // connection open.
            _dAdapt = new SqlDataAdapter(sSQL, _cn);
            // CommandTimeout is in seconds: a query fails after a minute.
            _dAdapt.SelectCommand.CommandTimeout = 60;
            // The rows land in a table named by sDataSetDef, which is the name callers such as
            // GetFullMailAddress look up in DS.Tables.
            _dAdapt.Fill(DS, sDataSetDef);

            return DS;
        }

        /// <summary>
        /// Will return a data table rather than a data set
        /// the reason for this is that not all responses return table name
        /// </summary>
        /// <param name="sSQL"></param>
        /// <returns></returns>
        public DataTable VALNOTECDataSelect(string sSQL)
        {
            // No CommandTimeout is set on this adapter, so SqlCommand's default of 30 seconds
            // applies rather than the 60 used elsewhere.
            SqlDataAdapter adapter = new SqlDataAdapter(sSQL, _cn);
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            return dt;
        }

        /// <summary>
        /// performs an update or insert using a sql text string supplied
        /// </summary>
        /// <param name="sSQL"></param>
        /// <returns></returns>
        public int VALNOTECDataUpdate(string sSQL)
        {
            string sError = string.Empty;

            // Passing false means a failure is shown in a message box rather than returned, and
            // the row count is then 0.
            return VALNOTECDataUpdate(sSQL, false, out sError);
        }

        /// <summary>
        /// Performs an update or insert using a sql text string supplied
        /// </summary>
        /// <param name="sSQL">Sql statement</param>
        /// <param name="bReturnError">True if an error is wished</param>
        /// <param name="sError">returns error if sReturnError is set to true</param>
        /// <returns>int count of affect rows</returns>
        public int VALNOTECDataUpdate(string sSQL, bool bReturnError, out string sError)
        {
            int iRowsAffected = 0;
            SqlCommand oPost = new SqlCommand();

            sError = string.Empty;

            oPost.CommandText = sSQL;
            oPost.Connection = this._cn;
            oPost.CommandType = CommandType.Text;
            oPost.CommandTimeout = 60;

            // Opening happens outside the try block, so a connection failure is thrown to the
            // caller even when bReturnError is true.
            if (_cn.State == ConnectionState.Closed)
            {
                _cn.Open();
            }

            try
            {
                // If this throws, iRowsAffected stays 0, the same value as a statement that
                // matched no rows; only sError tells the two apart, and only when bReturnError is
                // true.
                iRowsAffected = oPost.ExecuteNonQuery();
            }
            catch (Exception error)
            {
                if (bReturnError)
                    sError = error.Message;
                else
                    MessageBox.Show("clsLordaRen():" + error.Message);
            }

            // Processes pending window messages before returning.
            Application.DoEvents();
            return iRowsAffected;
        }

        public int VALNOTECDataRunStoredProcedure(string sProcedureName)
        {

            SqlCommand oPost = new SqlCommand();

            oPost.CommandText = sProcedureName;
            oPost.Connection = this._cn;
            // For a stored procedure, ExecuteNonQuery reports the rows its statements affected, or
            // -1 when none are counted, for example under SET NOCOUNT ON.
            oPost.CommandType = CommandType.StoredProcedure;
            oPost.CommandTimeout = 60;

            if (_cn.State == ConnectionState.Closed)
            {
                _cn.Open();
            }

            // Unlike VALNOTECDataUpdate, errors here propagate to the caller.
            int iRowsAffected = oPost.ExecuteNonQuery();

            return iRowsAffected;
        }

        public int VALNOTECDataAddStoredProcedure(string sProcedureText)
        {
            SqlCommand oPost = new SqlCommand();

            // USE switches the session on _cn to the stored catalog name; since the connection
            // stays open, the next batch runs in that database.
            oPost.CommandText = "USE " + _sInitialCatalog;
            oPost.Connection = this._cn;
            oPost.CommandTimeout = 60;

            if (_cn.State == ConnectionState.Closed)
            {
                _cn.Open();
            }

            int iRowsAffected = oPost.ExecuteNonQuery();

            // the "USE command above may well conflict with the following sql test
            // so seperated once again to be safe.
            oPost.CommandText = sProcedureText;

            // Sent as a batch of its own because SQL Server requires CREATE PROCEDURE to be the
            // first statement in its batch. The returned count is that of this second batch only.
            iRowsAffected = oPost.ExecuteNonQuery();

            return iRowsAffected;
        }

        public void VALNOTECDataAddAndRunStoredProcedure(string sFilename, string sProcedureName, params string[] slist)
        {
            FileInfo fi = new FileInfo(sFilename);
            // A missing file is ignored: nothing is created or run.
            if (fi.Exists)
            {
                using (System.IO.StreamReader rdr = new System.IO.StreamReader(fi.FullName))
                {
                    string sText = rdr.ReadToEnd();

                    // Only the first extra argument is used: it replaces every %TableName% in the
                    // script and is appended to the procedure name, so "spFix" with "Jobs" runs
                    // "spFixJobs".
                    if (slist.Length > 0)
                    {
                        sText = sText.Replace("%TableName%", slist[0]);
                        sProcedureName += slist[0];
                    }

                    // The procedure is created before it is run, and both calls use _cn, which
                    // stays open between them.
                    VALNOTECDataAddStoredProcedure(sText);

                    VALNOTECDataRunStoredProcedure(sProcedureName);
                }
            }
        }

        /// <summary>
        /// performs an insert using a sql text string supplied
        /// </summary>
        /// <param name="sSQL"></param>
        /// <returns></returns>
        public void VALNOTECDataInsert(string sSQL, bool bReturnError, out string sError)
        {
            // Same as VALNOTECDataUpdate but discards the row count.
            VALNOTECDataUpdate(sSQL, bReturnError, out sError);
        }

        /// <summary>
        /// performs an insert using a sql text string supplied
        /// </summary>
        /// <param name="sSQL"></param>
        /// <returns></returns>
        public void VALNOTECDataInsert(string sSQL)
        {
            VALNOTECDataUpdate(sSQL);
        }

        /// <summary>
        /// All the attributes that are in the class properties
        /// will be check to make sure they are initalised as per the correct datatype
        /// </summary>
        /// <param name="LinqObj"></param>
        public void SetDefaults(Object LinqObj)
        {
            // GetProperties returns the public instance properties of the object's runtime type.
            System.Reflection.PropertyInfo[] pProperties = LinqObj.GetType().GetProperties();

            foreach (System.Reflection.PropertyInfo p in pProperties)
            {
                try
                {
                    object[] col = p.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), false);

                    // A property without ColumnAttribute makes col[0] throw, and the empty catch
                    // below skips it, so only mapped columns are touched.
                    System.Data.Linq.Mapping.ColumnAttribute ca2 = (System.Data.Linq.Mapping.ColumnAttribute)col[0];

                    // Only columns whose DbType text contains "not null", in any case, are filled,
                    // e.g. "NVarChar(50) NOT NULL".
                    if (ca2.DbType.ToLower().IndexOf("not null") != -1)
                    {
                        // A value equal to DateTime.MinValue counts as unset just like null; the
                        // two are compared through their ToString forms.
                        if (p.GetValue(LinqObj, null) == null || p.GetValue(LinqObj, null).ToString() == DateTime.MinValue.ToString())
                        {
                            // Matching is on the exact type name, so nullable types such as
                            // System.Nullable`1[System.Int32] fall through unchanged.
                            switch (p.PropertyType.ToString())
                            {
                                case "System.String":
                                    {
                                        p.SetValue(LinqObj, string.Empty, null);
                                        break;
                                    }
                                case "System.Int32":
                                case "System.Int64":
                                case "System.Int16":
                                    p.SetValue(LinqObj, 0, null);
                                    break;

                                case "System.DateTime":
                                    {
                                        // Day-first and month-first cultures both read this as 1
                                        // January 1980.
                                        p.SetValue(LinqObj, DateTime.Parse("01/01/1980"), null);
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch
                {

                }
            }

        }

        /// <summary>
        /// Generally to be called when the calling object is going out of scope 
        /// </summary>
        public void Close()
        {
            // Pending window messages are processed before the connection is closed.
            Application.DoEvents();
            if (_cn != null)
            {
                // Only a connection that is not closed is closed and nulled; one already closed
                // keeps its object in _cn.
                if (_cn.State != System.Data.ConnectionState.Closed)
                {
                    try
                    {
                        _cn.Close();
                        _cn.Dispose();
                        _cn = null;
                    }
                    catch (Exception error)
                    {
                        MessageBox.Show("clsLordaRen():" + error.Message);
                    }
                }
            }

            if (_dAdapt != null)
            {
                _dAdapt.Dispose();
                _dAdapt = null;
            }
        }

        /// <summary>
        /// Updates the branch uniqueID requires the table to have a uniqueID field wich is an identity field 
        /// </summary>
        /// <param name="sTablename"></param>
        /// <returns></returns>
        public int VALNOTECUpdateBranchUniqueIDUsingMAXRecord(string sTablename)
        {
            // MAX picks the highest identity value. On an empty table it returns NULL, whose empty
            // string makes Convert.ToInt32 throw.
            DataTable dtResult = VALNOTECDataSelect("SELECT MAX(fldlngUniqueID)  FROM " + sTablename + " ");

            // Example: BranchID 7 and highest ID 345 give 7 * 10000000 + 345 = 70000345. With at
            // most 99 from two digits, the sum fits in an int while the ID stays below 1157483647.
            int iResult = BranchID * _iMultiplier + System.Convert.ToInt32(dtResult.Rows[0][0].ToString());

            // The row whose identity equals that maximum gets the computed value, which is also
            // returned.
            VALNOTECDataUpdate("UPDATE " + sTablename + " SET fldlngBranchUniqueID = " + iResult.ToString() + " WHERE fldlngUniqueID = " + dtResult.Rows[0][0].ToString());
            return iResult;
        }


        /// <summary>
        /// This will attempt to create a new database table
        /// and copy the data table provided to it.
        /// No indexes or primary keys are created
        /// </summary>
        public void CreateNewDBTableFromExistingDataTable(string sNewTablename, System.Data.DataTable dtOriginal)
        {

            // The SMO server reuses _cn, and the database is looked up by the catalog name parsed
            // at construction.
            Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(new Microsoft.SqlServer.Management.Common.ServerConnection(_cn));
            Microsoft.SqlServer.Management.Smo.Database database = server.Databases[_sInitialCatalog];

            Microsoft.SqlServer.Management.Smo.Table tbl = new Microsoft.SqlServer.Management.Smo.Table(database, sNewTablename);
            Microsoft.SqlServer.Management.Smo.Column clm = new Microsoft.SqlServer.Management.Smo.Column();

            foreach (System.Data.DataColumn dc in dtOriginal.Columns)
            {
                clm = new Microsoft.SqlServer.Management.Smo.Column(tbl, dc.ColumnName);
                // Each DataColumn becomes a column typed by GetDataType; a type it does not map
                // shows its message and leaves the column with a null data type.
                clm.DataType = GetDataType(dc.DataType.ToString());

                tbl.Columns.Add(clm);
            }
            try
            {
                // A failure here is only shown; the bulk copy below is still attempted.
                tbl.Create();
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
            }

            // this is to copy all the data over to the new table
            using (System.Data.SqlClient.SqlBulkCopy sbCopy = new System.Data.SqlClient.SqlBulkCopy(_cn))
            {
                // Without column mappings, SqlBulkCopy matches source and target columns by
                // position, which lines up here because the columns were added in the DataTable's
                // order.
                sbCopy.DestinationTableName = "dbo." + sNewTablename;
                try
                {
                    sbCopy.WriteToServer(dtOriginal);
                }
                catch (Exception error)
                {
                    MessageBox.Show(error.Message);
                }
            }


        }

        public Microsoft.SqlServer.Management.Smo.DataType GetDataType(string dataType)
        {

            Microsoft.SqlServer.Management.Smo.DataType dt = null;

            switch (dataType)
            {
                case "System.Decimal":
                    // DataType.Decimal takes scale then precision, giving 18 digits with 2 after
                    // the point.
                    dt = Microsoft.SqlServer.Management.Smo.DataType.Decimal(2, 18);
                    break;
                case "System.String":
                    dt = Microsoft.SqlServer.Management.Smo.DataType.VarChar(400);
                    break;
                case "System.Int32":
                    dt = Microsoft.SqlServer.Management.Smo.DataType.Int;
                    break;
                default:
                    // Any other type, such as System.DateTime or System.Int64, ends here and null
                    // is returned.
                    MessageBox.Show("Data Type - " + dataType + " Not supported yet!");
                    break;
            }
            return dt;

        }

        public bool ActionLogRequestEntry(eActionType eType, int iParamID)
        {

            string p = string.Empty;
            // Only the exact text YES, case-sensitive, continues; anything else returns false with
            // no message.
            DialogResult dlgResult = Misc.Misc.Dialogs.InputBox("Confirm Delete", "Type YES in uppercase letters to confirm deletion.", ref p);
            if (p == "YES")
            {
                p = string.Empty;

                dlgResult = Misc.Misc.Dialogs.InputBox("Explain reason for action", "Brief explanation", ref p);
                // A reason made only of spaces counts as none.
                if (p.Trim().Length > 0)
                {
                    tblActionLog tAction = new tblActionLog();
                    // SetDefaults puts values into the log row's not-null string, integer and date
                    // columns before the specific fields are set.
                    SetDefaults(tAction);

                    switch (eType)
                    {
                        case eActionType.MailAddressID:
                            tAction.flddateJobActionDate = DateTime.Now;
                            tAction.flddatePropActionDate = DateTime.Now;
                            tAction.flddateRecordCreatedDate = DateTime.Now;
                            // The description records the ID, today's date as dd/MM/yyyy and the
                            // typed reason on a new line.
                            tAction.fldtxtInternalDescription = "???? Deleted Mailing ID - " + iParamID.ToString() + " on " + DateTime.Now.Date.ToString("dd/MM/yyyy") + "\r\nReason - " + p;
                            try
                            {
                                // The row is queued and submitted on _db, not on this object's
                                // inherited context; a failure is shown, but the method still
                                // returns true.
                                _db.tblActionLogs.InsertOnSubmit(tAction);
                                _db.SubmitChanges();
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show("clsLordaRen():" + e.Message);
                            }

                            break;
                    }
                    // true means the user confirmed and gave a reason, whatever eType was and
                    // whether the insert succeeded.
                    return true;
                }
                else
                {
                    MessageBox.Show("No explanation was given. Request failed to process");
                }
            }
            return false;

        }

        public string GetFullMailAddress(long lMailID, bool bIncludeName, string sCustomerAliasName)
        {
            string sql = "SELECT ";
            string sAddress = "";
            // tblMailAddr
            List<string[]> ReturnString = ReadTableDef("tblMailAddr");

            for (int i = 0; i < ReturnString.Count; i++)
            {
                // Entries of three characters or fewer are left out of the select list;
                // GetFieldNameOffset skips the same ones, so its column numbers match.
                if (ReturnString[i][0].Length > 3)
                {
                    sql = sql + ReturnString[i][0] + ",";
                }
            }
            // Removes the trailing comma, e.g. "SELECT a,b," becomes "SELECT a,b".
            sql = sql.Substring(0, sql.Length - 1);

            // lMailID is matched against the branch-wide ID, not the identity column.
            sql = sql + " FROM tblMailAddr WHERE fldlngBranchUniqueID = " + lMailID.ToString();

            DataSet dsMail = VALNOTECDataSelect(sql, "MailDetails");

            // With no matching row, the method returns an empty string.
            if (dsMail != null && dsMail.Tables["MailDetails"].Rows.Count > 0)
            {
                // The name comes from the contact person when clsMisc.Val of fldintContactPerson
                // is not zero, from the company when fldintCompany is not zero, and otherwise from
                // the person fields. A non-empty alias replaces the name in each case.
                if (clsMisc.Val(dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldintContactPerson")].ToString()) != 0)
                {
                    if (sCustomerAliasName.Length > 0)
                        sAddress = sCustomerAliasName + " ";
                    else
                    {
                        sAddress = dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtTitle")].ToString() + " ";
                        sAddress = sAddress + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtOtherName")].ToString() + " ";
                        sAddress = sAddress + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtCustomerName")].ToString() + " ";
                        // Contact-person addresses also carry the company name after a comma.
                        sAddress = sAddress + ", " + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtCompanyName")].ToString() + " ";
                    }

                }
                else if (clsMisc.Val(dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldintCompany")].ToString()) != 0)
                {
                    if (sCustomerAliasName.Length > 0)
                        sAddress = sCustomerAliasName + " ";
                    else
                        sAddress = dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtCompanyName")].ToString() + " ";

                }
                else
                {

                    if (sCustomerAliasName.Length > 0)
                        sAddress = sCustomerAliasName + " ";
                    else
                    {
                        sAddress = dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtTitle")].ToString() + " ";
                        sAddress = sAddress + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtOtherName")].ToString() + " ";
                        sAddress = sAddress + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtCustomerName")].ToString() + " ";
                    }



                }
                // A PO Box replaces the whole street part; otherwise lot, optional unit, street
                // number and street name follow, each with a trailing space.
                if (dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtPOBox")].ToString() != "")
                {
                    sAddress = sAddress + "PO Box " + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtPOBox")].ToString() + " ";
                }
                else
                {

                    sAddress = sAddress + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtLotNumber")].ToString() + " ";

                    if (dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtUnitNumber")].ToString() != "")
                    {
                        sAddress = sAddress + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtUnitNumber")].ToString() + " ";
                    }
                    sAddress = sAddress + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtStreetNumber")].ToString() + " ";
                    sAddress = sAddress + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldtxtStreetName")].ToString() + " ";
                }
                // tblSuburbs
                List<string[]> ReturnSuburbString = ReadTableDef("tblSuburbs");
                // The suburb comes from a second query built the same way from the tblSuburbs
                // definition, keyed by the mail address's fldlngSuburb.
                sql = "SELECT ";
                for (int i = 0; i < ReturnSuburbString.Count; i++)
                {
                    if (ReturnSuburbString[i][0].Length > 3)
                    {
                        sql = sql + ReturnSuburbString[i][0] + ",";
                    }
                }
                sql = sql.Substring(0, sql.Length - 1);

                sql = sql + " FROM tblSuburbs WHERE fldlngBranchUniqueID = " + dsMail.Tables["MailDetails"].Rows[0][GetFieldNameOffset(ReturnString, "fldlngSuburb")].ToString();

                DataSet dsSuburbs = VALNOTECDataSelect(sql, "SuburbDetails");

                // Without a suburb row, the address ends after the street part.
                if (dsSuburbs != null && dsSuburbs.Tables["SuburbDetails"].Rows.Count > 0)
                {
                    sAddress = sAddress + dsSuburbs.Tables["SuburbDetails"].Rows[0][GetFieldNameOffset(ReturnSuburbString, "fldtxtSuburb")].ToString() + " ";
                    string sPostCode = dsSuburbs.Tables["SuburbDetails"].Rows[0][GetFieldNameOffset(ReturnSuburbString, "fldintPostCode")].ToString();

                    // Postcodes from 1 to 999 get a leading zero, so 800 becomes "0800". Zero or
                    // below is left out, and 1000 and above are added as read.
                    if (clsMisc.Val(sPostCode) < 1000)
                    {
                        if (clsMisc.Val(sPostCode) > 0) // once again previously converted data was possibly corrupted.
                            sAddress = sAddress + "0" + sPostCode;
                    }
                    else
                        sAddress = sAddress + sPostCode;
                }
            }

            return sAddress;

        }

        public string GetSiteAddress(long lCustomerID)
        {
            string sAddress = string.Empty;

            // The inner join drops a customer whose fldlngSuburb has no suburb row, so that case
            // returns an empty string.
            string sql = "SELECT tblCustomer.fldtxtTitle, tblCustomer.fldtxtOtherName, tblCustomer.fldtxtCustomerName, "
            + " tblCustomer.fldtxtLotNumber, tblCustomer.fldtxtUnitNumber, "
            + " tblCustomer.fldtxtStreetNumber, tblCustomer.fldtxtStreetName, tblSuburbs.fldtxtSuburb "
            + " FROM tblCustomer INNER JOIN "
            + " tblSuburbs ON tblCustomer.fldlngSuburb = tblSuburbs.fldlngBranchUniqueID"
            + " WHERE tblCustomer.fldlngBranchUniqueID = " + lCustomerID.ToString();

            DataTable dt = VALNOTECDataSelect(sql);
            if (dt != null && dt.Rows.Count > 0)
            {

                // Columns are read by position in the select list: 0 to 2 are title, other name
                // and customer name, 3 to 6 are lot, unit, street number and street name, and 7 is
                // the suburb.
                if (dt.Rows[0][3].ToString().Trim().Length > 0)
                    sAddress = "Lot " + dt.Rows[0][3].ToString().Trim();

                // Each part is appended after a space when something precedes it, and otherwise
                // starts the string. The unit alone keeps a leading space, so lot "" and unit "3"
                // give " Unit 3".
                if (sAddress.Length > 0 && dt.Rows[0][4].ToString().Trim().Length > 0)
                    sAddress = sAddress + " Unit " + dt.Rows[0][4].ToString().Trim();
                else
                    if (dt.Rows[0][4].ToString().Trim().Length > 0)
                        sAddress = " Unit " + dt.Rows[0][4].ToString().Trim();

                if (sAddress.Length > 0 && dt.Rows[0][5].ToString().Trim().Length > 0)
                    sAddress = sAddress + " " + dt.Rows[0][5].ToString().Trim();
                else
                    if (dt.Rows[0][5].ToString().Trim().Length > 0)
                        sAddress = dt.Rows[0][5].ToString().Trim();

                if (sAddress.Length > 0 && dt.Rows[0][6].ToString().Trim().Length > 0)
                    sAddress = sAddress + " " + dt.Rows[0][6].ToString().Trim();
                else
                    if (dt.Rows[0][6].ToString().Trim().Length > 0)
                        sAddress = dt.Rows[0][6].ToString().Trim();

                sAddress = sAddress + " " + dt.Rows[0][7].ToString().Trim();
                // Example: title "Mr", other name "A", name "Smith", unit "3", number "12", street
                // "High St" and suburb "Town" give "Mr A Smith  Unit 3 12 High St Town", with two
                // spaces before Unit.
                sAddress = dt.Rows[0][0].ToString().Trim() + " " + dt.Rows[0][1].ToString().Trim() + " " + dt.Rows[0][2].ToString().Trim() + " " + sAddress;

                return sAddress;
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetEmployeeName(int lEmployeeID)
        {

            string sql = "SELECT fldtxtFirstName, fldtxtLastName FROM tblEmployee WHERE fldlngBranchUniqueID = " + lEmployeeID.ToString();

            DataTable dt = VALNOTECDataSelect(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                // First and last name are joined by one space; an unknown ID gives an empty
                // string.
                return dt.Rows[0][0].ToString() + " " + dt.Rows[0][1].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetJobServicesCodes(int lJobUniqueID)
        {
            string sTreatmentIDs = string.Empty;
            string sQuantities = string.Empty;
            string sDescriptions = string.Empty;
            // Discards the ID, quantity and description lists and returns only the codes.
            return GetJobServicesCodes(lJobUniqueID, out sTreatmentIDs, out sQuantities, out sDescriptions);
        }

        public string GetJobServicesCodes(int lJobUniqueID, out string sTreatmentIDs, out string sQuantities, out string sDescriptions)
        {
            string sTreatment = string.Empty;

            sTreatmentIDs = string.Empty;
            sQuantities = string.Empty;
            sDescriptions = string.Empty;

            // The joins return one row per service on the job, each with its treatment's
            // description and code.
            string sql = "SELECT tblJobService.fldlngTreatmentuID, "
                        + "tblJobService.fldtxtUnit, tblTreatment.fldtxtDescription, "
                        + "tblTreatment.fldtxtTreatmentCode "
                        + "FROM tblJobService INNER JOIN "
                        + "tblJOB ON tblJobService.fldlngJobuID = tblJOB.fldlngBranchUniqueID INNER JOIN "
                        + "tblTreatment ON tblJobService.fldlngTreatmentuID = tblTreatment.fldlngBranchUniqueID "
                        + "WHERE tblJOB.fldlngBranchUniqueID = " + lJobUniqueID.ToString();

            DataTable dt = VALNOTECDataSelect(sql);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The four strings are built in step, so the n-th comma-separated item in each
                    // belongs to the same service row; two rows with codes A1 and B2 give "A1,B2".
                    if (i > 0)
                    {
                        sTreatment = sTreatment + ",";
                        sTreatmentIDs = sTreatmentIDs + ",";
                        sQuantities = sQuantities + ",";
                        sDescriptions = sDescriptions + ",";
                    }
                    sTreatment = sTreatment + dt.Rows[i][3].ToString();
                    sTreatmentIDs = sTreatmentIDs + dt.Rows[i][0].ToString();
                    sQuantities = sQuantities + dt.Rows[i][1].ToString();
                    sDescriptions = sDescriptions + dt.Rows[i][2].ToString();
                }
            }
            else
            {
                // With no services, the result and every out value are empty.
                return "";
            }
            return sTreatment;
        }

        public string GetMYOBJobServicesCodes(int lJobUniqueID, out string sTreatmentIDs, out string sQuotes, out string sQuantities, out string sDescriptions)
        {
            string sTreatment = string.Empty;

            sTreatmentIDs = string.Empty;
            sQuotes = string.Empty;
            sQuantities = string.Empty;
            sDescriptions = string.Empty;

            // Like GetJobServicesCodes, but the description and code come from tblMYOBTreatment
            // through the treatment's fldlngMYOBTreatmentTableID, and the service price is
            // returned in sQuotes. Services whose treatment has no matching MYOB row are left out
            // by the inner join.
            string sql = "SELECT tblJobService.fldlngTreatmentuID, "
                        + "tblJobService.fldtxtUnit, tblJobService.fldcurrPrice, tblMYOBTreatment.fldtxtDescription, "
                        + "tblMYOBTreatment.fldtxtTreatmentCode "
                        + "FROM tblJobService INNER JOIN "
                        + "tblJOB ON tblJobService.fldlngJobuID = tblJOB.fldlngBranchUniqueID INNER JOIN "
                        + "tblTreatment ON tblJobService.fldlngTreatmentuID = tblTreatment.fldlngBranchUniqueID INNER JOIN "
                        + "tblMYOBTreatment ON tblTreatment.fldlngMYOBTreatmentTableID = tblMYOBTreatment.fldlngBranchUniqueID "
                        + "WHERE tblJOB.fldlngBranchUniqueID = " + lJobUniqueID.ToString();

            DataTable dt = VALNOTECDataSelect(sql);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (i > 0)
                    {
                        sTreatment = sTreatment + ",";
                        sTreatmentIDs = sTreatmentIDs + ",";
                        sQuantities = sQuantities + ",";
                        sQuotes = sQuotes + ",";
                        sDescriptions = sDescriptions + ",";
                    }
                    // Column 4 is the code, 0 the treatment ID, 1 the unit, 2 the price and 3 the
                    // description.
                    sTreatment = sTreatment + dt.Rows[i][4].ToString();
                    sTreatmentIDs = sTreatmentIDs + dt.Rows[i][0].ToString();
                    sQuantities = sQuantities + dt.Rows[i][1].ToString();
                    sQuotes = sQuotes + dt.Rows[i][2].ToString();
                    sDescriptions = sDescriptions + dt.Rows[i][3].ToString();
                }
            }
            else
            {
                return "";
            }
            return sTreatment;
        }

        private void Initalise(string sVALNOTEC3Param, bool bParamIsConfigFile)
        {
            // Paired with the RemoveMemoryPressure call in the finalizer.
            GC.AddMemoryPressure(4000);

            if (bParamIsConfigFile)
            {
                // Reads the value through clsMisc.Instance.IniReadValue with section TelreZo and
                // key VALNOTECConnectionString from the given file.
                _sSqlConnection = clsMisc.Instance.IniReadValue("TelreZo", "VALNOTECConnectionString", sVALNOTEC3Param);

                // SqlConnection rejects the OLE DB "Provider" keyword, so that part, where there is
                // one, is removed and the rest is rebuilt; the data source and catalog are read on
                // the way.
                if (_sSqlConnection.Length > 0)
                {
                    // an old version of sql connection string in the ini file has a provider, so fix it.
                    string sSqlConnectionNew = "";
                    string[] sSqlConnectionSplit = _sSqlConnection.Split(';');

                    foreach (string sSqlConStrPart in sSqlConnectionSplit)
                    {
                        // Any part containing PROVIDER, in any case, is dropped.
                        if (sSqlConStrPart.Trim().ToUpper().IndexOf("PROVIDER") > -1)
                        {
                        }
                        else
                        {
                            // Empty parts, such as the one after a trailing semicolon, are
                            // dropped, and every kept part gets a semicolon after it.
                            if (sSqlConStrPart.Length > 0)
                            {
                                if (sSqlConStrPart.Trim().ToUpper().IndexOf("DATA SOURCE") > -1)
                                {
                                    // The value is everything after the first "=" in the part,
                                    // untrimmed. For example, "Provider=X;Data Source=srv;Initial
                                    // Catalog=ABC07" becomes "Data Source=srv;Initial
                                    // Catalog=ABC07;" with data source "srv" and catalog "ABC07".
                                    _DataSource = sSqlConStrPart.Substring(sSqlConStrPart.IndexOf("=") + 1, sSqlConStrPart.Length - sSqlConStrPart.IndexOf("=") - 1);
                                }
                                // INITIAL CATALOG wins over DATABASE within one part; across
                                // parts, the last matching part sets the catalog.
                                if (sSqlConStrPart.Trim().ToUpper().IndexOf("INITIAL CATALOG") > -1)
                                {
                                    _sInitialCatalog = sSqlConStrPart.Substring(sSqlConStrPart.IndexOf("=") + 1, sSqlConStrPart.Length - sSqlConStrPart.IndexOf("=") - 1);
                                }
                                else if (sSqlConStrPart.Trim().ToUpper().IndexOf("DATABASE") > -1)
                                {
                                    _sInitialCatalog = sSqlConStrPart.Substring(sSqlConStrPart.IndexOf("=") + 1, sSqlConStrPart.Length - sSqlConStrPart.IndexOf("=") - 1);
                                }

                                sSqlConnectionNew = sSqlConnectionNew + sSqlConStrPart + ";";
                            }
                        }

                    }
                    _sSqlConnection = sSqlConnectionNew;
                }

            }
            else
            {
                // A string passed in directly is parsed the same way but kept unchanged, so a
                // Provider part is not removed here.
                string[] args = sVALNOTEC3Param.Split(';');

                foreach (string sConnStr in args)
                {
                    if (sConnStr.Length > 0)
                    {
                        if (sConnStr.Trim().ToUpper().IndexOf("DATA SOURCE") > -1)
                        {
                            _DataSource = sConnStr.Substring(sConnStr.IndexOf("=") + 1, sConnStr.Length - sConnStr.IndexOf("=") - 1);
                        }
                        if (sConnStr.Trim().ToUpper().IndexOf("INITIAL CATALOG") > -1)
                        {
                            _sInitialCatalog = sConnStr.Substring(sConnStr.IndexOf("=") + 1, sConnStr.Length - sConnStr.IndexOf("=") - 1);
                        }
                        else if (sConnStr.Trim().ToUpper().IndexOf("DATABASE") > -1)
                        {
                            _sInitialCatalog = sConnStr.Substring(sConnStr.IndexOf("=") + 1, sConnStr.Length - sConnStr.IndexOf("=") - 1);
                        }
                    }
                }
                _sSqlConnection = sVALNOTEC3Param;
            }


            // The connection is only created here; the first method that needs it opens it.
            _cn = new SqlConnection(_sSqlConnection);

            // create new LINQ SQL data base object
            _db = new LINQ_SQLDataContext(SqlConnection);
            // LINQ to SQL writes each SQL command it generates to the console.
            _db.Log = Console.Out;

            // Passes the last two characters of the catalog, "07" for "ABC07", to
            // StringConversionExtensions.ToInt. A catalog shorter than two characters, including
            // an empty one, makes Substring throw.
            _iBranchID = StringConversionExtensions.ToInt(_sInitialCatalog.Substring(_sInitialCatalog.Length - 2, 2));

        }

        private List<string[]> ReadTableDef(string sTableWanted)
        {
            List<string[]> ReturnString = new List<string[]>();
            // The definitions are read from this fixed path on every call.
            System.IO.FileInfo oFileInfo = new System.IO.FileInfo(@"C:\SID\valnotec3\TableDefs.txt");
            if (oFileInfo.Exists)
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(oFileInfo.FullName))
                {
                    string sOldTableName = "";
                    string sLineValue = "";
                    while ((sLineValue = sr.ReadLine()) != null)
                    {
                        string[] ssplit;
                        // A line starting with TABLENAME=, in any case, opens a section named by
                        // its first comma-separated field, upper-cased.
                        if (sLineValue.ToUpper().StartsWith("TABLENAME=") &&
                            sLineValue != sOldTableName)
                        {
                            ssplit = sLineValue.Trim().ToUpper().Split(',');
                            sOldTableName = ssplit[0];
                        }
                        // While the current section is the wanted table, every other line except
                        // those starting with TABLEEND is kept, trimmed and split on commas.
                        // Collection stops only at the next TABLENAME= line, and a table listed
                        // twice is collected twice.
                        if (sOldTableName == "TABLENAME=" + sTableWanted.Trim().ToUpper())
                        {
                            if (!sLineValue.ToUpper().StartsWith("TABLEEND") &&
                                !sLineValue.ToUpper().StartsWith("TABLENAME="))
                            {
                                ReturnString.Add(sLineValue.Trim().Split(','));
                            }
                        }



                    }
                }
            }
            else
            {
                throw new System.Exception("C:\\SID\\valnotec3\\TableDefs.txt file is missing.");
            }
            return ReturnString;
        }

        /// <summary>
        /// Returns the column of the field in the select list, which leaves out entries of three
        /// characters or fewer, or -1 when not found. Indexing a DataRow with -1 throws.
        /// </summary>
        private int GetFieldNameOffset(List<string[]> TableFields, string sFieldNameWanted)
        {
            // Example: entries "fldlngA", "ID" and "fldtxtB" give column 1 for fldtxtB, since "ID"
            // is not in the select list.
            for (int i = 0, iColumn = 0; i < TableFields.Count; i++)
            {
                if (TableFields[i][0].ToUpper().Trim() == sFieldNameWanted.ToUpper().Trim())
                {
                    return iColumn;
                }
                if (TableFields[i][0].Length > 3)
                    iColumn++;
            }
            return -1;
        }
    }
}
