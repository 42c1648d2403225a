// Stand-in for System.Data.OleDb.OleDbDataAdapter (SQLOLEDB provider), as clsProcesses uses it:
// hands the SELECT on to System.Data.SqlClient with the connection string less its Provider pair.
using System.Data.Common;
using System.Data.SqlClient;

namespace System.Data.OleDb
{
    public class OleDbDataAdapter
    {
        private readonly string _sql, _connection;

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            _sql = selectCommandText;
            var b = new DbConnectionStringBuilder { ConnectionString = selectConnectionString };
            b.Remove("Provider");
            _connection = b.ConnectionString;
        }

        public int Fill(DataTable dataTable)
        {
            using (var da = new SqlDataAdapter(_sql, _connection))
                return da.Fill(dataTable);
        }
    }
}
