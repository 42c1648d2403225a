// Stand-in for Microsoft SQL Server: catalogs (databases) as PostgreSQL databases, the schema load, column metadata.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServer;

/// <summary>A table column as declared in T-SQL: kept in the PostgreSQL column comment "Name type".</summary>
sealed record ColMeta(string Name, string Ms, bool NotNull, bool Ident, string Table);

static class Catalog
{
    static readonly HashSet<string> ready = new();
    static readonly ConcurrentDictionary<string, string> conns = new();
    public static readonly ConcurrentDictionary<(string, uint), Dictionary<int, ColMeta>> Meta = new();

    /// <summary>PostgreSQL objects the translation relies on; run in every database when first used.</summary>
    public static readonly List<string> InitSql = new()
    {
        "CREATE EXTENSION IF NOT EXISTS citext",
        "DO $$ BEGIN CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat); EXCEPTION WHEN duplicate_function THEN NULL; END $$",
        // SQL Server converts a string to int when compared with an int
        "CREATE OR REPLACE FUNCTION ms_int(text) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$SELECT CASE WHEN btrim($1) = '' THEN 0 ELSE $1::numeric END$$",
        "CREATE OR REPLACE FUNCTION ms_eq(citext, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT ms_int($1) = $2'",
        "CREATE OR REPLACE FUNCTION ms_eq(integer, citext) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = ms_int($2)'",
        "CREATE OR REPLACE FUNCTION ms_ne(citext, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT ms_int($1) <> $2'",
        "CREATE OR REPLACE FUNCTION ms_ne(integer, citext) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> ms_int($2)'",
        "DO $$ BEGIN CREATE OPERATOR = (LEFTARG = citext, RIGHTARG = integer, FUNCTION = ms_eq); CREATE OPERATOR = (LEFTARG = integer, RIGHTARG = citext, FUNCTION = ms_eq); "
            + "CREATE OPERATOR <> (LEFTARG = citext, RIGHTARG = integer, FUNCTION = ms_ne); CREATE OPERATOR <> (LEFTARG = integer, RIGHTARG = citext, FUNCTION = ms_ne); "
            + "EXCEPTION WHEN duplicate_function THEN NULL; END $$",
        "CREATE OR REPLACE FUNCTION scope_identity() RETURNS numeric LANGUAGE plpgsql AS $$BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END$$",
        "CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql AS 'SELECT clock_timestamp()::timestamp(3)'",
        "CREATE OR REPLACE FUNCTION getutcdate() RETURNS timestamp LANGUAGE sql AS $$SELECT (clock_timestamp() AT TIME ZONE 'UTC')::timestamp(3)$$",
        "CREATE OR REPLACE FUNCTION len(text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim($1))'",
        "CREATE OR REPLACE FUNCTION charindex(text, text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT strpos($2, $1)'",
    };

    public static string ConnStr(string cat) => conns.GetOrAdd(cat.ToLowerInvariant(), db =>
        new NpgsqlConnectionStringBuilder(Program.PgConn) { Database = db, Options = "-c DateStyle=ISO,MDY" }.ConnectionString);

    /// <summary>Makes sure the catalog's database exists; a new one gets db/valnotec.sql (except master).</summary>
    public static void Ensure(string cat)
    {
        string db = cat.ToLowerInvariant();
        lock (ready)
        {
            if (ready.Contains(db)) return;
            bool created = false;
            using (var c = new NpgsqlConnection(ConnStr("postgres")))
            {
                c.Open();
                using var q = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = $1", c);
                q.Parameters.Add(new NpgsqlParameter { Value = db });
                // A catalog whose database is missing is created here on first use, and a new one
                // is filled from the schema file rather than copied from a model database, whereas
                // SQL Server reports an error when asked to open a database that does not exist.
                if (q.ExecuteScalar() == null)
                {
                    Exec(c, null, $"CREATE DATABASE {Translator.Q(db)}");
                    created = true;
                    Program.Log($"created database {db}");
                }
            }
            try
            {
                using var d = new NpgsqlConnection(ConnStr(db));
                d.Open();
                foreach (var s in InitSql) Exec(d, null, s);
                d.ReloadTypes();
                if (created && db != "master" && Program.SchemaFile != null) LoadSchema(d);
            }
            catch
            {
                if (created)
                {
                    NpgsqlConnection.ClearAllPools();
                    using var c = new NpgsqlConnection(ConnStr("postgres"));
                    c.Open();
                    Exec(c, null, $"DROP DATABASE {Translator.Q(db)} WITH (FORCE)");
                }
                throw;
            }
            ready.Add(db);
        }
    }

    public static void Forget(string cat) { lock (ready) ready.Remove(cat.ToLowerInvariant()); }

    static void LoadSchema(NpgsqlConnection d)
    {
        using var tx = d.BeginTransaction();
        foreach (var batch in Regex.Split(File.ReadAllText(Program.SchemaFile), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            foreach (var toks in Translator.Split(Translator.Lex(batch)))
            {
                var st = Translator.Translate(toks, null);
                foreach (var s in st.Pg) Exec(d, tx, s);
            }
        tx.Commit();
        Program.Log($"created the tables of {Program.SchemaFile} in {d.Database}");
    }

    static void Exec(NpgsqlConnection c, NpgsqlTransaction tx, string sql)
    {
        using var cmd = new NpgsqlCommand(sql, c, tx);
        cmd.ExecuteNonQuery();
    }

    /// <summary>Columns of a table by attribute number, with their declared names and types.</summary>
    public static Dictionary<int, ColMeta> Columns(NpgsqlConnection c, NpgsqlTransaction tx, uint oid)
    {
        var key = (c.Database, oid);
        if (Meta.TryGetValue(key, out var m)) return m;
        m = new();
        using var q = new NpgsqlCommand("SELECT a.attnum, a.attname, a.attnotnull, a.attidentity <> '', col_description(a.attrelid, a.attnum), "
            + "coalesce(obj_description(a.attrelid, 'pg_class'), r.relname) FROM pg_attribute a JOIN pg_class r ON r.oid = a.attrelid "
            + "WHERE a.attrelid = $1 AND a.attnum > 0 AND NOT a.attisdropped", c, tx);
        q.Parameters.Add(new NpgsqlParameter { Value = oid, NpgsqlDbType = NpgsqlDbType.Oid });
        using (var r = q.ExecuteReader())
            while (r.Read())
            {
                string note = r.IsDBNull(4) ? null : r.GetString(4);
                int sp = note?.LastIndexOf(' ') ?? -1;
                m[r.GetInt16(0)] = new ColMeta(sp > 0 ? note[..sp] : r.GetString(1), sp > 0 ? note[(sp + 1)..] : null, r.GetBoolean(2), r.GetBoolean(3), r.GetString(5));
            }
        return Meta[key] = m;
    }

    /// <summary>Declared spelling of a table (col null) or of one of its columns, for error messages.</summary>
    public static string Declared(NpgsqlConnection c, NpgsqlTransaction tx, string table, string col)
    {
        if (table == null) return col ?? "";
        try
        {
            using var q = new NpgsqlCommand("SELECT oid FROM pg_class WHERE relname = $1 AND relkind IN ('r', 'v') LIMIT 1", c, tx);
            q.Parameters.Add(new NpgsqlParameter { Value = table });
            if (q.ExecuteScalar() is uint oid)
            {
                var m = Columns(c, tx, oid);
                return col == null ? m.Values.FirstOrDefault()?.Table ?? table
                    : m.Values.FirstOrDefault(x => x.Name.Equals(col, StringComparison.OrdinalIgnoreCase))?.Name ?? col;
            }
        }
        catch { }
        return col ?? table;
    }
}
