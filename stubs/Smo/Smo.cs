// Stand-in for SQL Server Management Objects (SMO: ServerConnection, Server, Database, Table, ...),
// only the members clsUtils.CheckDB and clsLordaRen use. Works through plain T-SQL (catalog views,
// CREATE TABLE, DROP VIEW) on a System.Data.SqlClient connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private readonly SqlConnection _cn;
        private int _timeout = 600;

        // No Windows integrated security under Mono: a SQL login is used.
        public ServerConnection(string serverInstance)
            : this(new SqlConnection(new SqlConnectionStringBuilder
                { DataSource = serverInstance, UserID = "sa", Password = "sa" }.ConnectionString)) { }

        public ServerConnection(SqlConnection sqlConnection) { _cn = sqlConnection; }

        public int StatementTimeout { set { _timeout = value; } }

        private SqlCommand Command(string sql, object[] values)
        {
            if (_cn.State != ConnectionState.Open) _cn.Open();
            var cmd = new SqlCommand(sql, _cn) { CommandTimeout = _timeout };
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        internal void Execute(string sql)
        {
            using (var cmd = Command(sql, new object[0])) cmd.ExecuteNonQuery();
        }

        internal List<object[]> Read(string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (var cmd = Command(sql, values))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
            return rows;
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        private DatabaseCollection _databases;
        public Server(ServerConnection serverConnection) { ConnectionContext = serverConnection; }
        public ServerConnection ConnectionContext { get; }
        /// <summary>
        /// Every access builds a new LoginCollection, and each name lookup queries
        /// sys.server_principals again. The Login it returns has no properties, whereas an SMO
        /// Login exposes its name and settings.
        /// </summary>
        public LoginCollection Logins => new LoginCollection(ConnectionContext);
        public DatabaseCollection Databases => _databases ?? (_databases = new DatabaseCollection(ConnectionContext));
    }

    public class LoginCollection
    {
        private readonly ServerConnection _c;
        internal LoginCollection(ServerConnection c) { _c = c; }
        public Login this[string name] =>
            _c.Read("SELECT name FROM sys.server_principals WHERE name = @p0", name).Count > 0 ? new Login() : null;
    }

    public class Login { internal Login() { } }

    public class DatabaseCollection : IEnumerable
    {
        private readonly List<Database> _list = new List<Database>();
        internal DatabaseCollection(ServerConnection c)
        {
            foreach (var r in c.Read("SELECT name FROM sys.databases ORDER BY name")) _list.Add(new Database(c, (string)r[0]));
        }
        public Database this[string name] => _list.Find(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }

    // Collections are read from the catalog at their first use and kept, as SMO keeps them.
    public class Database
    {
        private readonly ServerConnection _c;
        private ViewCollection _views;
        private TableCollection _tables;
        internal Database(ServerConnection c, string name) { _c = c; Name = name; }
        public string Name { get; }
        public ViewCollection Views => _views ?? (_views = new ViewCollection(this));
        public TableCollection Tables => _tables ?? (_tables = new TableCollection(this));

        internal static string Quote(string name) => "[" + name.Replace("]", "]]") + "]";
        internal void Execute(string sql) { _c.Execute("USE " + Quote(Name)); _c.Execute(sql); }
        internal List<object[]> Read(string sql, params object[] values)
        {
            _c.Execute("USE " + Quote(Name));
            return _c.Read(sql, values);
        }
    }

    public class ViewCollection
    {
        internal readonly List<View> List = new List<View>();
        internal ViewCollection(Database db)
        {
            foreach (var r in db.Read("SELECT name, SCHEMA_NAME(schema_id) FROM sys.views ORDER BY name"))
                List.Add(new View(db, this, (string)r[0], (string)r[1]));
        }
        public int Count => List.Count;
        public View this[int index] => List[index];
        public View this[string name] => List.Find(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class View
    {
        private readonly Database _db;
        private readonly ViewCollection _owner;
        private readonly string _schema;
        internal View(Database db, ViewCollection owner, string name, string schema) { _db = db; _owner = owner; Name = name; _schema = schema; }
        public string Name { get; }
        public void Drop()
        {
            _db.Execute("DROP VIEW " + Database.Quote(_schema) + "." + Database.Quote(Name));
            _owner.List.Remove(this);
        }
    }

    public class TableCollection : IEnumerable
    {
        private readonly List<Table> _list = new List<Table>();
        internal TableCollection(Database db)
        {
            foreach (var r in db.Read("SELECT name, SCHEMA_NAME(schema_id), object_id FROM sys.tables ORDER BY name"))
                _list.Add(new Table(db, (string)r[0], (string)r[1], Convert.ToInt32(r[2])));
        }
        public int Count => _list.Count;
        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }

    public class Table
    {
        private readonly Database _db;
        private readonly int _id;
        private IndexCollection _indexes;
        private ColumnCollection _columns;

        /// <summary>
        /// A table built with this constructor keeps object id 0, so its Indexes stay empty even
        /// after Create. Create also leaves it out of the database's Tables, whereas SMO adds a
        /// created table to its parent's collection.
        /// </summary>
        public Table(Database parent, string name) : this(parent, name, "dbo", 0) { _columns = new ColumnCollection(); }
        internal Table(Database parent, string name, string schema, int id) { _db = parent; Name = name; Schema = schema; _id = id; }

        public string Name { get; }
        public string Schema { get; }

        public IndexCollection Indexes => _indexes ?? (_indexes = new IndexCollection(_id == 0 ? new List<object[]>() :
            _db.Read("SELECT name FROM sys.indexes WHERE object_id = @p0 AND index_id > 0 ORDER BY name", _id)));

        public ColumnCollection Columns
        {
            get
            {
                if (_columns != null) return _columns;
                _columns = new ColumnCollection();
                foreach (var r in _db.Read("SELECT c.name, t.name, c.max_length, c.precision, c.scale, c.is_identity, c.column_id, d.definition, c.is_nullable" +
                    " FROM sys.columns c JOIN sys.types t ON t.user_type_id = c.user_type_id" +
                    " LEFT JOIN sys.default_constraints d ON d.object_id = c.default_object_id" +
                    " WHERE c.object_id = @p0 ORDER BY c.column_id", _id))
                    _columns.Add(new Column((string)r[0], DataType.FromCatalog((string)r[1], Convert.ToInt32(r[2]), Convert.ToInt32(r[3]), Convert.ToInt32(r[4])),
                        Convert.ToBoolean(r[5]), Convert.ToInt32(r[6]), r[7] as string ?? "", Convert.ToBoolean(r[8])));
                return _columns;
            }
        }

        public void Create()
        {
            var sql = new StringBuilder("CREATE TABLE " + Database.Quote(Schema) + "." + Database.Quote(Name) + " (");
            string sep = "";
            foreach (Column c in Columns)
            {
                // This stub throws InvalidOperationException, whereas SMO reports a failed Create
                // with its own FailedOperationException, so a handler written for that type does
                // not catch this one.
                if (c.DataType == null) throw new InvalidOperationException("Create failed for Table '" + Name + "': column '" + c.Name + "' has no data type.");
                // Only the name, type and nullability go into the statement, so identity and
                // default are never written. A Column made with the public constructors cannot set
                // them either, because they are read-only here, whereas SMO's Identity, Nullable
                // and Default are settable.
                sql.Append(sep + Database.Quote(c.Name) + " " + c.DataType + (c.Nullable ? " NULL" : " NOT NULL"));
                sep = ", ";
            }
            _db.Execute(sql.Append(")").ToString());
        }
    }

    public class IndexCollection
    {
        private readonly List<Index> _list = new List<Index>();
        internal IndexCollection(List<object[]> rows) { foreach (var r in rows) _list.Add(new Index((string)r[0])); }
        public int Count => _list.Count;
        public Index this[int index] => _list[index];
    }

    public class Index
    {
        internal Index(string name) { Name = name; }
        public string Name { get; }
    }

    public class ColumnCollection : IEnumerable
    {
        private readonly List<Column> _list = new List<Column>();
        internal ColumnCollection() { }
        public void Add(Column column) { _list.Add(column); }
        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }

    public class Column
    {
        public Column() { }
        public Column(Table parent, string name) { Name = name; Nullable = true; Default = ""; }
        internal Column(string name, DataType type, bool identity, int id, string def, bool nullable)
        {
            Name = name; DataType = type; Identity = identity; ID = id; Default = def; Nullable = nullable;
        }
        public string Name { get; }
        public DataType DataType { get; set; }
        public string Default { get; }
        public bool Nullable { get; }
        public bool Identity { get; }
        public int ID { get; }
    }

    public class DataType
    {
        private readonly int _precision, _scale;
        private DataType(SqlDataType type, int maximumLength, int precision, int scale)
        {
            SqlDataType = type; MaximumLength = maximumLength; _precision = precision; _scale = scale;
        }

        public static DataType Decimal(int scale, int precision) => new DataType(SqlDataType.Decimal, 0, precision, scale);
        public static DataType VarChar(int maxLength) => new DataType(SqlDataType.VarChar, maxLength, 0, 0);
        public static DataType Int => new DataType(SqlDataType.Int, 4, 0, 0);

        // sys.types name and sys.columns max_length (bytes, -1 for max), precision, scale.
        internal static DataType FromCatalog(string typeName, int maxLength, int precision, int scale)
        {
            string n = Array.Find(Enum.GetNames(typeof(SqlDataType)), x => string.Equals(x, typeName, StringComparison.OrdinalIgnoreCase));
            var t = n == null ? SqlDataType.None : (SqlDataType)Enum.Parse(typeof(SqlDataType), n);
            // varchar(max), nvarchar(max) and varbinary(max) keep their plain member here with
            // MaximumLength -1, which ToString prints as max, whereas SMO reports them as
            // VarCharMax, NVarCharMax and VarBinaryMax. A type name missing from the enum, such as
            // a user-defined type, falls to None here, whereas SMO has UserDefinedDataType.
            if ((t == SqlDataType.NChar || t == SqlDataType.NVarChar) && maxLength > 0) maxLength /= 2;
            return new DataType(t, maxLength, precision, scale);
        }

        public SqlDataType SqlDataType { get; }
        public int MaximumLength { get; }

        public override string ToString()
        {
            string name = SqlDataType.ToString().ToLowerInvariant();
            switch (SqlDataType)
            {
                case SqlDataType.Char: case SqlDataType.VarChar: case SqlDataType.NChar:
                case SqlDataType.NVarChar: case SqlDataType.Binary: case SqlDataType.VarBinary:
                    return name + "(" + (MaximumLength < 0 ? "max" : MaximumLength.ToString()) + ")";
                case SqlDataType.Decimal: case SqlDataType.Numeric:
                    return name + "(" + _precision + "," + _scale + ")";
                case SqlDataType.Time: case SqlDataType.DateTime2: case SqlDataType.DateTimeOffset:
                    return name + "(" + _scale + ")";
                default:
                    return name;
            }
        }
    }

    // Member names are the SQL type names (CheckDB splices them into ALTER COLUMN).
    public enum SqlDataType
    {
        None, BigInt, Binary, Bit, Char, Date, DateTime, DateTime2, DateTimeOffset, Decimal, Float, Image, Int,
        Money, NChar, NText, Numeric, NVarChar, Real, SmallDateTime, SmallInt, SmallMoney, SysName, Text, Time,
        Timestamp, TinyInt, UniqueIdentifier, VarBinary, VarChar, Xml
    }
}
