/*
 * Wraps one SQL Server connection and one shared DataSet for running queries, commands and stored
 * procedures. The string constructor passes the connection string to Initalise, which reads the
 * Data Source and Initial Catalog (or Database) values into properties and builds the connection
 * without opening it. DataSelect fills tables through SqlDataAdapter, while the update and
 * procedure methods open the connection on first use and leave it open. Close releases the
 * connection and adapter, and the finalizer does the same for objects that were never closed.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Misc.Misc;

public class CoreDBFunctions
{
    private const string C_ClassName = "clsCodeDBFunctions()";
    /// <summary>
    /// Created once in Initalise, opened on demand by the command methods, and set to null by
    /// Close, so no data call works after Close.
    /// </summary>
    private SqlConnection _cn = null;
    /// <summary>
    /// Replaced by each two-argument DataSelect call, so Close and the finalizer dispose only the
    /// most recent adapter.
    /// </summary>
    private SqlDataAdapter _dAdapt = null;
    /// <summary>
    /// The same DataSet object is returned by every two-argument DataSelect call, so callers
    /// holding it see each later fill.
    /// </summary>
    private DataSet _dsData = null;
    private string _sInitialCatalog = string.Empty;
    private string _sSqlConnection = string.Empty;
    /// <summary>
    /// Only filled by parsing the connection string in Initalise, which is why the property has no
    /// setter.
    /// </summary>
    private string _DataSource = string.Empty;
    //================================================
    public string InitialCatalog
    {
        get { return _sInitialCatalog; }
        set { this._sInitialCatalog = value; }
    }

    public string SqlConnection
    {
        get { return _sSqlConnection; }
        // Changes only the stored text; the SqlConnection built in Initalise keeps the string it
        // was created with.
        set { this._sSqlConnection = value; }
    }
    public string DataSource
    {
        get { return _DataSource; }
    }
    //================================================
    public CoreDBFunctions()
    {
        // Leaves the connection and DataSet unset, so the data methods can only be used on objects
        // made with the string constructor.
        MessageBox.Show("Error! a connection string is required!");
    }
    //================================================
    public CoreDBFunctions(string sSqlConnection)
    {
        Initalise(sSqlConnection, false);
    }
    //================================================
    ~CoreDBFunctions()
    {
        if (_cn != null)
        {
            if (_cn.State != ConnectionState.Closed)
            {
                try
                {
                    _cn.Close();
                    _cn.Dispose();
                }
                catch (Exception ex)
                {
                    if (ex.ToString() == String.Empty) { }
                }
            }
        }
        if (_dAdapt != null)
        {
            _dAdapt.Dispose();
        }
        // Balances the AddMemoryPressure(4000) made in Initalise.
        GC.RemoveMemoryPressure(4000);
    }
    //================================================
    //query only - return a dataset containing the requested rows and columns
    public DataSet DataSelect(string sSQL, string sDataSetDef)
    {
        // Fill opens a closed connection itself and closes it again afterwards, so this path needs
        // no explicit Open.
        _dAdapt = new SqlDataAdapter(sSQL, _cn);
        _dAdapt.SelectCommand.CommandTimeout = 60;
        // The one shared DataSet keeps each table name once: an earlier table of the same name is
        // taken out, so it holds only this query's rows.
        if (_dsData.Tables.Contains(sDataSetDef))
            _dsData.Tables.Remove(sDataSetDef);
        _dAdapt.Fill(_dsData, sDataSetDef);
        return _dsData;
    }
    //================================================
    public DataTable DataSelect(string sSQL)
    {
        // Each call gets its own new DataTable, so results are not shared between calls, and the
        // adapter's command keeps the default 30 second timeout.
        SqlDataAdapter sda = new SqlDataAdapter(sSQL, _cn);
        DataTable dtResult = new DataTable();
        sda.Fill(dtResult);
        return dtResult;
    }
    //=================================================
    public Int32 DataUpdate(string sSQL)
    {
        String RetError = string.Empty;
        // Passing false means an execution error is shown in a message box and 0 is returned.
        return DataUpdate(sSQL, false, out RetError);

    }
    //=================================================================
    /// <summary>
    /// General function to execute an Update SQL String
    /// </summary>
    /// <param name="sSQL">SQL String</param>
    /// <param name="bReturnError">True or 1 to return SQL-Exceptions</param>
    /// <param name="sError">OUTPUT parameter: String containing SQL Error message</param>
    /// <returns> number of rows executed</returns>
    //-----------------------------------------------------------------
    public Int32 DataUpdate(string sSQL, bool bReturnError, out String sError)
    {
        int iRetVal = 0;
        SqlCommand cmdCommand = new SqlCommand();
        sError = string.Empty;
        cmdCommand.CommandText = sSQL;
        cmdCommand.Connection = _cn;
        cmdCommand.CommandType = CommandType.Text;
        cmdCommand.CommandTimeout = 60;

        // Open sits outside the try, so a connection failure propagates to the caller instead of
        // being reported here.
        if (_cn.State == ConnectionState.Closed)
        {
            this._cn.Open();
        }

        try
        {
            // Statements that are not INSERT, UPDATE or DELETE return -1; on an exception iRetVal
            // stays 0.
            iRetVal = cmdCommand.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            if (bReturnError)
                sError = ex.Message;
            else
                MessageBox.Show(C_ClassName + ":" + ex.Message);
        }
        Application.DoEvents();
        return iRetVal;
    }
    public Int32 DataRunStoredProcedure(string sProcedureName)
    {
        SqlCommand cmdCommand = new SqlCommand();
        cmdCommand.CommandText = sProcedureName;
        cmdCommand.Connection = _cn;
        cmdCommand.CommandType = CommandType.StoredProcedure;
        cmdCommand.CommandTimeout = 60;
        if (_cn.State == ConnectionState.Closed)
        {
            this._cn.Open();
        }
        // Errors are not caught here, unlike DataUpdate, so they propagate to the caller.
        Int32 iReturnValue = cmdCommand.ExecuteNonQuery();
        return iReturnValue;
    }
    //==========================================================
    public Int32 DataAddStoredProcedure(string sProcedureText)
    {
        SqlCommand cmdCommand = new SqlCommand();
        // QuoteIdentifier brackets the trimmed name, so a catalog of " Sales " gives "USE
        // [Sales]".
        cmdCommand.CommandText = "USE " + new SqlCommandBuilder().QuoteIdentifier((_sInitialCatalog ?? string.Empty).Trim());
        cmdCommand.Connection = _cn;
        cmdCommand.CommandTimeout = 60;

        if (_cn.State == ConnectionState.Closed)
        {
            this._cn.Open();
        }
        Int32 iRetVal = cmdCommand.ExecuteNonQuery();
        // The procedure text runs as a separate batch on the same connection after USE, so it is
        // created in that database; T-SQL requires CREATE PROCEDURE to be the first statement in
        // its batch.
        cmdCommand.CommandText = sProcedureText;
        iRetVal = cmdCommand.ExecuteNonQuery();
        return iRetVal;
    }
    //========================================================
    public void DataAddAndRunStoredProcedure(string sFilename, String sProcedureName, params string[] slist)
    {
        FileInfo file_Info = new FileInfo(sFilename);
        // A missing file does nothing and reports nothing.
        if (file_Info.Exists)
        {
            using (StreamReader sr = new StreamReader(file_Info.FullName))
            {
                string s_DataToRead = sr.ReadToEnd();
                if (slist.Length > 0)
                {
                    // Only the first extra argument is used: with "spLoad" and "Orders", every
                    // %TableName% becomes Orders and "spLoadOrders" is run.
                    s_DataToRead = s_DataToRead.Replace("%TableName%", slist[0]);
                    sProcedureName = sProcedureName + slist[0];
                }
                DataAddStoredProcedure(s_DataToRead);
                DataRunStoredProcedure(sProcedureName);
            }
        }
    }
    //==========================================================
    public void DataInsert(string sSQL, bool bReturnError, out string sError)
    {
        // Delegates to DataUpdate and discards the row count.
        DataUpdate(sSQL, bReturnError, out sError);
    }
    //================================================
    public void DataInsert(string sSQL)
    {
        DataUpdate(sSQL);
    }
    //================================================
    public void Close()
    {
        Application.DoEvents();
        if (_cn != null)
        {
            // A connection that is already closed is kept and not disposed here.
            if (_cn.State != ConnectionState.Closed)
            {
                try
                {
                    _cn.Close();
                    _cn.Dispose();
                    _cn = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(C_ClassName + ":" + ex.Message);
                }
            }
        }
        if (_dAdapt != null)
        {
            _dAdapt.Dispose();
            _dAdapt = null;
        }
    }
    //================================================
    private void Initalise(string sParam, bool bParamIsConfigFile)
    {
        GC.AddMemoryPressure(4000);
        if (bParamIsConfigFile)
        {
            _sSqlConnection = clsMisc.Instance.IniReadValue("DataBase", "ConnectionString", sParam);
            // Drops every pair containing PROVIDER and rebuilds the string with a trailing ";", so
            // "Provider=SQLOLEDB;Data Source=srv;Initial Catalog=db" gives "Data
            // Source=srv;Initial Catalog=db;", with DataSource "srv" and InitialCatalog "db".
            if (_sSqlConnection.ToUpper().IndexOf("PROVIDER") > -1)
            {
                string Str_SqlConnection = "";
                string[] sList = _sSqlConnection.Split(';');

                foreach (string sKeyVal in sList)
                {
                    if (sKeyVal.Trim().ToUpper().IndexOf("PROVIDER") > -1)
                    { }
                    else if (sKeyVal.Length > 0)
                    {
                        if (sKeyVal.Trim().ToUpper().IndexOf("DATA SOURCE") > -1)
                        {
                            // Takes everything after the first "=", untrimmed, so "Data Source=
                            // srv" yields " srv".
                            _DataSource = sKeyVal.Substring(sKeyVal.IndexOf("=") + 1, sKeyVal.Length - sKeyVal.IndexOf("=") - 1);
                        }
                        // Matching is by substring, so any key containing these words counts, and
                        // INITIAL CATALOG is tested before DATABASE.
                        if (sKeyVal.Trim().ToUpper().IndexOf("INITIAL CATALOG") > -1)
                        {
                            _sInitialCatalog = sKeyVal.Substring(sKeyVal.IndexOf("=") + 1, sKeyVal.Length - sKeyVal.IndexOf("=") - 1);
                        }
                        else if (sKeyVal.Trim().ToUpper().IndexOf("DATABASE") > -1)
                        {
                            _sInitialCatalog = sKeyVal.Substring(sKeyVal.IndexOf("=") + 1, sKeyVal.Length - sKeyVal.IndexOf("=") - 1);
                        }
                        Str_SqlConnection = Str_SqlConnection + sKeyVal + ";";

                    }
                }
                _sSqlConnection = Str_SqlConnection;
            }
        }
        else
        {
            // A string passed directly is stored unchanged, including any Provider pair; it is
            // only scanned for the two values.
            string[] sList = sParam.Split(';');
            foreach (string sKeyVal in sList)
            {
                if (sKeyVal.Length > 0)
                {
                    if (sKeyVal.Trim().ToUpper().IndexOf("DATA SOURCE") > -1)
                    {
                        _DataSource = sKeyVal.Substring(sKeyVal.IndexOf("=") + 1, sKeyVal.Length - sKeyVal.IndexOf("=") - 1);
                    }
                    if (sKeyVal.Trim().ToUpper().IndexOf("INITIAL CATALOG") > -1)
                    {
                        _sInitialCatalog = sKeyVal.Substring(sKeyVal.IndexOf("=") + 1, sKeyVal.Length - sKeyVal.IndexOf("=") - 1);
                    }
                    else if (sKeyVal.Trim().ToUpper().IndexOf("DATABASE") > -1)
                    {
                        _sInitialCatalog = sKeyVal.Substring(sKeyVal.IndexOf("=") + 1, sKeyVal.Length - sKeyVal.IndexOf("=") - 1);
                    }
                }
            }
            _sSqlConnection = sParam;
        }
        // The connection is created but not opened; the command methods open it on first use.
        _cn = new SqlConnection(_sSqlConnection);
        _dsData = new DataSet();
    }
}
