// Stand-in for Microsoft SQL Server: DDL as SQL Server runs it (ALTER TABLE ALTER COLUMN / ADD CONSTRAINT .. DEFAULT .. FOR /
// ADD PRIMARY KEY / DROP CONSTRAINT, CREATE and DROP INDEX with names per table, CREATE VIEW), IF, SET FMTONLY, and
// SqlBulkCopy's INSERT BULK with the bulk-load message that follows it (TDS message type 7).
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using static SqlServer.Translator;

namespace SqlServer;

static class Ddl
{
    sealed class State { public bool FmtOnly; public string BulkTable; public List<string> BulkCols; }
    static readonly ConditionalWeakTable<Session, State> states = new();
    [ThreadStatic] static bool fmtInner;
    static readonly HashSet<string> ifStarters = new(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "DROP", "CREATE", "ALTER", "EXEC", "EXECUTE", "SET", "PRINT", "TRUNCATE", "RETURN", "DECLARE", "USE" };

    [ModuleInitializer]
    internal static void Init()
    {
        Statements.Add(Handle);
        Session.Messages[7] = BulkLoad;
        Funcs["OBJECT_ID"] = (r, a) => $"(SELECT object_id({string.Join(", ", a.Select(r.E))}))"; // once per statement, not per row
    }

    /// <summary>PostgreSQL commands of one statement, run in the session's transaction (else in one of their own).</summary>
    sealed class X
    {
        public NpgsqlConnection C; public NpgsqlTransaction Tx;
        NpgsqlCommand Cmd(string sql, object[] ps)
        {
            var c = new NpgsqlCommand(sql, C, Tx);
            foreach (var p in ps) c.Parameters.Add(new NpgsqlParameter { Value = p ?? DBNull.Value });
            return c;
        }
        public void Exec(string sql, params object[] ps) { using var c = Cmd(sql, ps); c.ExecuteNonQuery(); }
        public object One(string sql, params object[] ps) => Row(sql, ps)?[0];
        public HashSet<string> Set(string sql, params object[] ps)
        {
            using var c = Cmd(sql, ps);
            using var r = c.ExecuteReader();
            var h = new HashSet<string>();
            while (r.Read()) h.Add(r.GetString(0));
            return h;
        }
        public object[] Row(string sql, params object[] ps)
        {
            using var c = Cmd(sql, ps);
            using var r = c.ExecuteReader();
            if (!r.Read()) return null;
            var v = new object[r.FieldCount];
            for (int i = 0; i < v.Length; i++) v[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            return v;
        }
        public int Table(string name, int num, string msg) => One("SELECT oid::int FROM pg_class WHERE relname = $1 AND relkind = 'r' AND relnamespace = 'public'::regnamespace",
            name.ToLowerInvariant()) as int? ?? throw new SqlErr(num, msg ?? $"Cannot find the object \"{name}\" because it does not exist or you do not have permissions.");
    }

    static void Run(Translator tr, Action<X> a)
    {
        tr.st.Kind = "CUSTOM";
        tr.st.Custom = (s, o) => { Work(s, "ms_ddl", a); return -1; };
    }

    static void Work(Session s, string sp, Action<X> a)
    {
        var c = s.Conn();
        var own = s.Tx == null ? c.BeginTransaction() : null;
        s.Tx?.Save(sp);
        try
        {
            a(new X { C = c, Tx = s.Tx ?? own });
            if (own != null) own.Commit(); else s.Tx.Release(sp);
        }
        catch
        {
            if (own != null) own.Rollback(); else s.Tx.Rollback(sp);
            throw;
        }
        finally { own?.Dispose(); Catalog.Meta.Clear(); }
    }

    static State Of(Session s) => states.GetValue(s, _ => new State());

    static void Copy(Stmt a, Stmt b) { b.Kind = a.Kind; b.Arg = a.Arg; b.Names = a.Names; b.Custom = a.Custom; b.Pg.AddRange(a.Pg); b.Params.AddRange(a.Params); }

    /// <summary>The last part of [db.][schema.]name at i; i moves past it.</summary>
    static string Name(List<Tok> t, ref int i)
    {
        string n = t[i++].S;
        while (i < t.Count && t[i].IsOp("."))
            if (++i < t.Count && t[i].IsName) n = t[i++].S;
        return n;
    }

    static bool Handle(Translator tr)
    {
        var t = tr.t;
        var s = tr.s;
        if (s == null || t.Count == 0) return false;
        for (int i = 0; i + 1 < t.Count; i++)
            if (t[i].IsName && t[i].S.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase) && t[i + 1].IsOp(".")) { t[i].T = TT.QName; t[i].S = "ms_info"; }
        int n = t.Count;
        bool W(int k, string w) => k < n && t[k].Is(w);
        string f = t[0].U, f2 = n > 1 ? t[1].U : "";
        var state = Of(s);
        if (f == "SET" && f2 == "FMTONLY") { state.FmtOnly = W(2, "ON"); tr.st.Kind = "NOP"; return true; }
        // Only the statement kinds listed here are held back, so an EXEC still runs its procedure
        // as usual in this stub, whereas SQL Server under SET FMTONLY ON does not carry out a
        // procedure's statements and returns only the metadata of its result sets.
        if (state.FmtOnly && !fmtInner && f is "SELECT" or "WITH" or "INSERT" or "UPDATE" or "DELETE" or "CREATE" or "ALTER" or "DROP" or "TRUNCATE")
        {
            // SET FMTONLY ON: result set metadata only, nothing is changed
            if (f is "SELECT" or "WITH")
            {
                fmtInner = true;
                try { Copy(Translate(t, s), tr.st); } finally { fmtInner = false; }
                tr.st.Pg[^1] = $"SELECT * FROM ({tr.st.Pg[^1]}) fmtonly LIMIT 0";
            }
            else tr.st.Kind = "NOP";
            return true;
        }
        if (f is "INSERT" or "UPDATE") TimeLiterals(tr);
        switch (f)
        {
            case "IF":
                {
                    int c = 1, d = 0, e, cs = 0;
                    for (; c < n; c++)
                        if (t[c].IsOp("(")) d++; else if (t[c].IsOp(")")) d--; else if (d == 0 && t[c].T == TT.Word && ifStarters.Contains(t[c].S)) break;
                    for (e = c; e < n; e++)
                        if (t[e].IsOp("(")) d++; else if (t[e].IsOp(")")) d--;
                        else if (d == 0 && t[e].Is("CASE")) cs++; else if (d == 0 && t[e].Is("END")) cs--; else if (d == 0 && cs == 0 && t[e].Is("ELSE")) break;
                    bool yes;
                    using (var cmd = new NpgsqlCommand($"SELECT CASE WHEN {tr.E(1, c)} THEN 1 ELSE 0 END", s.Conn(), s.Tx))
                    {
                        foreach (var p in tr.st.Params) cmd.Parameters.Add(s.Params[p].Npg());
                        yes = Convert.ToInt32(cmd.ExecuteScalar()) == 1;
                    }
                    tr.st.Params.Clear();
                    var (a, b) = yes ? (c, e) : (e + 1, n);
                    if (a < b) Copy(Translate(t.GetRange(a, b - a), s), tr.st); else tr.st.Kind = "NOP";
                    return true;
                }
            case "ALTER" when f2 == "TABLE":
                {
                    int i = 2;
                    string tab = Name(t, ref i);
                    if (W(i, "ALTER") && W(i + 1, "COLUMN")) AlterColumn(tr, tab, i + 2);
                    else if (W(i, "DROP") && W(i + 1, "CONSTRAINT")) DropConstraint(tr, tab, t[i + 2].S);
                    else if (W(i, "ADD"))
                    {
                        int j = i + 1;
                        string cn = W(j, "CONSTRAINT") ? t[j + 1].S : null;
                        if (cn != null) j += 2;
                        if (W(j, "DEFAULT")) AddDefault(tr, tab, cn, j);
                        else if (W(j, "PRIMARY")) AddPrimaryKey(tr, tab, cn, j + 2);
                        else return false;
                    }
                    else return false;
                    return true;
                }
            case "CREATE" when f2 == "VIEW":
                {
                    int i = 2, d = 0;
                    string v = Name(t, ref i);
                    bool top = false, order = false;
                    for (; i < n; i++)
                        if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--; else if (d == 0) { top |= t[i].Is("TOP"); order |= t[i].Is("ORDER"); }
                    // Only TOP lifts the ban here, so a view whose ORDER BY uses OFFSET .. FETCH
                    // or FOR XML without TOP gets error 1033 in this stub, while SQL Server
                    // accepts it, as the message itself says.
                    if (order && !top)
                        throw new SqlErr(1033, "The ORDER BY clause is invalid in views, inline functions, derived tables, subqueries, and common table expressions, unless TOP, OFFSET or FOR XML is also specified.");
                    tr.st.Kind = "DDL";
                    tr.st.Pg.Add(tr.E(0, n));
                    tr.st.Pg.Add($"COMMENT ON VIEW {Q(v)} IS {Lit(v)}");
                    return true;
                }
            case "CREATE":
                {
                    int i = 1;
                    bool uniq = false, clu = false;
                    for (; i < n && !t[i].Is("INDEX"); i++)
                        if (t[i].Is("UNIQUE")) uniq = true; else if (t[i].Is("CLUSTERED")) clu = true; else if (!t[i].Is("NONCLUSTERED")) return false;
                    if (i + 3 >= n || !t[i + 2].Is("ON")) return false;
                    string ix = t[i + 1].S;
                    int k = i + 3;
                    string tab = Name(t, ref k), cols = tr.E(k, tr.Close(k) + 1);
                    Run(tr, x =>
                    {
                        int tid = x.Table(tab, 1088, null);
                        if (x.One("SELECT 1 FROM sys.ms_indexes WHERE tab = $1::oid AND name = $2::citext", tid, ix) != null)
                            throw new SqlErr(1913, $"The operation failed because an index or statistics with name '{ix}' already exists on table '{tab}'.");
                        if (clu && x.One("SELECT name FROM sys.ms_indexes WHERE tab = $1::oid AND cl", tid) is string ci)
                            throw new SqlErr(1902, $"Cannot create more than one clustered index on table '{tab}'. Drop the existing clustered index '{ci}' before creating another.");
                        string pg = Q($"ix{tid}_" + Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(ix.ToLowerInvariant())))[..12]);
                        x.Exec($"CREATE {(uniq ? "UNIQUE " : "")}INDEX {pg} ON {Q(tab)} {cols}");
                        // The clustered flag lives only in this comment: PostgreSQL keeps the
                        // table's rows in no index order, while a SQL Server clustered index
                        // stores the table's rows in key order.
                        x.Exec($"COMMENT ON INDEX {pg} IS {Lit((clu ? "CLUSTERED " : "NONCLUSTERED ") + ix)}");
                    });
                    return true;
                }
            case "DROP" when f2 == "INDEX":
                {
                    int k = 2;
                    string ix, tab;
                    // Only one index is read, so in DROP INDEX a ON t1, b ON t2 everything after
                    // the first name is ignored, whereas SQL Server drops every index in the list.
                    if (W(3, "ON")) { ix = t[2].S; k = 4; tab = Name(t, ref k); }
                    else { tab = t[2].S; ix = n > 4 ? t[4].S : ""; }
                    string msg = $"Cannot drop the index '{tab}.{ix}', because it does not exist or you do not have permission.";
                    Run(tr, x =>
                    {
                        var r = x.Row("SELECT ix::regclass::text, contype::text FROM sys.ms_indexes WHERE tab = $1::oid AND name = $2::citext", x.Table(tab, 3701, msg), ix)
                            ?? throw new SqlErr(3701, msg);
                        if (r[1] != null)
                            throw new SqlErr(3723, $"An explicit DROP INDEX is not allowed on index '{tab}.{ix}'. It is being used for {((string)r[1] == "p" ? "PRIMARY" : "UNIQUE")} KEY constraint enforcement.");
                        x.Exec("DROP INDEX " + r[0]);
                    });
                    return true;
                }
            case "EXEC" or "EXECUTE":
                {
                    // SqlBulkCopy: exec [db]..sp_tablecollations_100 N'[dbo].[table]'
                    int k = t.FindIndex(x => x.IsName && x.S.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase));
                    if (k < 0 || k + 1 >= n || t[k + 1].T != TT.Str) return false;
                    tr.st.Kind = "SELECT";
                    tr.st.Pg.Add($"SELECT * FROM sys.sp_tablecollations_100({Lit(t[k + 1].S)})");
                    return true;
                }
            case "INSERT" when f2 == "BULK":
                {
                    int k = 2;
                    string tab = Name(t, ref k);
                    // Only the column names are taken from the list; the column types and any WITH
                    // options of INSERT BULK, such as KEEP_NULLS, CHECK_CONSTRAINTS or
                    // FIRE_TRIGGERS, are never read, so requesting KEEP_NULLS changes nothing
                    // here.
                    var cols = k < n && t[k].IsOp("(") ? tr.Args(k + 1, tr.Close(k)).Select(r => t[r.a].S).ToList() : null;
                    Run(tr, x =>
                    {
                        x.Table(tab, 208, $"Invalid object name '{tab}'.");
                        state.BulkTable = tab;
                        state.BulkCols = cols;
                    });
                    return true;
                }
        }
        return false;
    }

    static readonly Regex timeOnly = new(@"^\s*\d{1,2}:\d{2}(:\d{2}(\.\d{1,7})?)?\s*([AP]M)?\s*$", RegexOptions.IgnoreCase);

    /// <summary>A time-only string given to a datetime column is that time on 1 January 1900 (INSERT .. VALUES, UPDATE .. SET).</summary>
    static void TimeLiterals(Translator tr)
    {
        var t = tr.t;
        if (!t.Any(k => k.T == TT.Str && timeOnly.IsMatch(k.S))) return;
        int i = t.Count > 1 && t[1].Is("INTO") ? 2 : 1;
        string tab = Name(t, ref i);
        var pairs = new List<(string col, Tok val)>();
        if (t[0].Is("INSERT") && i < t.Count && t[i].IsOp("("))
        {
            int c = tr.Close(i);
            var cols = tr.Args(i + 1, c).Select(r => t[r.a].S).ToList();
            if (c + 1 < t.Count && t[c + 1].Is("VALUES"))
                for (int v = c + 2; v < t.Count && t[v].IsOp("("); v = tr.Close(v) + 2)
                    foreach (var (r, k) in tr.Args(v + 1, tr.Close(v)).Select((r, k) => (r, k)))
                        if (r.b - r.a == 1 && k < cols.Count) pairs.Add((cols[k], t[r.a]));
        }
        else if (t[0].Is("UPDATE") && i < t.Count && t[i].Is("SET"))
        {
            int w = t.FindIndex(i, k => k.Is("WHERE"));
            foreach (var r in tr.Args(i + 1, w < 0 ? t.Count : w))
                if (r.b - r.a == 3 && t[r.a + 1].IsOp("=")) pairs.Add((t[r.a].S, t[r.a + 2]));
        }
        pairs.RemoveAll(p => p.val.T != TT.Str || !timeOnly.IsMatch(p.val.S));
        if (pairs.Count == 0) return;
        var dt = new X { C = tr.s.Conn(), Tx = tr.s.Tx }.Set("SELECT attname::text FROM pg_attribute WHERE atttypid = 'timestamp'::regtype AND attrelid = "
            + "(SELECT oid FROM pg_class WHERE relname = $1 AND relnamespace = 'public'::regnamespace)", tab.ToLowerInvariant());
        foreach (var (col, val) in pairs) if (dt.Contains(col.ToLowerInvariant())) val.S = "1900-01-01 " + val.S.Trim();
    }

    static void AlterColumn(Translator tr, string tab, int i)
    {
        var t = tr.t;
        string cn = t[i].S;
        int k = i + 2;
        if (k < t.Count && t[k].IsOp("(")) k = tr.Close(k) + 1;
        var (pg, ms) = tr.TypeAt(i + 1, k);
        // VARCHAR and CHAR both become citext with at most a length check, so a CHAR(n) value is
        // stored without the trailing blanks that SQL Server pads it with up to n characters.
        bool notNull = t.Skip(k).Any(x => x.Is("NOT")), chr = pg.StartsWith("varchar") || pg.StartsWith("char") || pg == "text";
        string target = chr ? "citext" : pg, q = $"ALTER TABLE {Q(tab)} ", qc = Q(cn), ck = Q("ck_len_" + cn);
        string norm = target == "timestamptz" ? "timestamp with time zone" : target.StartsWith("time") ? target + " without time zone" : target;
        Run(tr, x =>
        {
            int tid = x.Table(tab, 4902, null);
            var col = x.Row("SELECT format_type(atttypid, atttypmod), ms_colname(attrelid, attnum) FROM pg_attribute WHERE attrelid = $1::oid AND attname = $2 AND attnum > 0 AND NOT attisdropped",
                tid, cn.ToLowerInvariant()) ?? throw new SqlErr(4924, $"ALTER TABLE ALTER COLUMN failed because column '{cn}' does not exist in table '{tab}'.");
            if ((string)col[0] != norm) x.Exec(q + $"ALTER COLUMN {qc} TYPE {target} USING {qc}::{target}");
            x.Exec(q + $"DROP CONSTRAINT IF EXISTS {ck}");
            if (chr && pg.EndsWith(")")) x.Exec(q + $"ADD CONSTRAINT {ck} CHECK (char_length({qc}) <= {pg[(pg.IndexOf('(') + 1)..^1]})");
            if (notNull && x.One($"SELECT 1 FROM {Q(tab)} WHERE {qc} IS NULL LIMIT 1") != null)
                throw new SqlErr(515, $"Cannot insert the value NULL into column '{col[1]}', table '{tr.s.Db}.dbo.{tab}'; column does not allow nulls. UPDATE fails.");
            x.Exec(q + $"ALTER COLUMN {qc} {(notNull ? "SET" : "DROP")} NOT NULL");
            x.Exec($"COMMENT ON COLUMN {Q(tab)}.{qc} IS {Lit(col[1] + " " + ms)}");
        });
    }

    static void AddDefault(Translator tr, string tab, string cn, int j)
    {
        var t = tr.t;
        int e = j + 1, d = 0;
        for (; e < t.Count && !(d == 0 && t[e].Is("FOR")); e++) if (t[e].IsOp("(")) d++; else if (t[e].IsOp(")")) d--;
        if (e + 1 >= t.Count) throw new SqlErr(102, $"Incorrect syntax near '{t[^1].S}'.", 15);
        string expr = tr.E(j + 1, e), col = t[e + 1].S;
        Run(tr, x =>
        {
            int tid = x.Table(tab, 4902, null);
            var num = x.One("SELECT attnum FROM pg_attribute WHERE attrelid = $1::oid AND attname = $2 AND attnum > 0 AND NOT attisdropped", tid, col.ToLowerInvariant())
                ?? throw new SqlErr(1752, $"Column '{col}' in table '{tab}' is invalid for creating a default constraint.");
            if (cn != null && x.One("SELECT 1 FROM sys.objects WHERE name = $1::citext", cn) != null)
                throw new SqlErr(2714, $"There is already an object named '{cn}' in the database.");
            if (x.One("SELECT 1 FROM pg_attrdef WHERE adrelid = $1::oid AND adnum = $2", tid, num) != null)
                throw new SqlErr(1781, "Column already has a DEFAULT bound to it.");
            x.Exec($"ALTER TABLE {Q(tab)} ALTER COLUMN {Q(col)} SET DEFAULT {expr}");
            x.Exec("DELETE FROM ms.defaults WHERE tab = $1::oid AND col = $2", tid, num);
            if (cn != null) x.Exec("INSERT INTO ms.defaults VALUES ($1::oid, $2, $3, $4)", tid, num, cn, "(" + expr + ")");
        });
    }

    static void AddPrimaryKey(Translator tr, string tab, string cn, int p)
    {
        var t = tr.t;
        bool? clu = t[p].Is("CLUSTERED") ? true : t[p].Is("NONCLUSTERED") ? false : null;
        if (clu != null) p++;
        var cols = tr.Args(p + 1, tr.Close(p)).Select(r => t[r.a].S.ToLowerInvariant()).ToArray();
        Run(tr, x =>
        {
            int tid = x.Table(tab, 4902, null);
            if (x.One("SELECT 1 FROM pg_constraint WHERE conrelid = $1::oid AND contype = 'p'", tid) != null)
                throw new SqlErr(1779, $"Table '{tab}' already has a primary key defined on it.");
            if (x.One("SELECT 1 FROM pg_attribute WHERE attrelid = $1::oid AND attname::text = ANY($2) AND NOT attnotnull", tid, cols) != null)
                throw new SqlErr(8111, $"Cannot define PRIMARY KEY constraint on nullable column in table '{tab}'.");
            var ci = x.One("SELECT name FROM sys.ms_indexes WHERE tab = $1::oid AND cl", tid) as string;
            if (clu == true && ci != null)
                throw new SqlErr(1902, $"Cannot create more than one clustered index on table '{tab}'. Drop the existing clustered index '{ci}' before creating another.");
            x.Exec($"ALTER TABLE {Q(tab)} ADD {(cn == null ? "" : "CONSTRAINT " + Q(cn) + " ")}PRIMARY KEY ({string.Join(", ", cols.Select(Q))})");
            if (clu == false || ci != null)
                x.Exec($"COMMENT ON INDEX {x.One("SELECT conindid::regclass::text FROM pg_constraint WHERE conrelid = $1::oid AND contype = 'p'", tid)} IS 'NONCLUSTERED'");
        });
    }

    static void DropConstraint(Translator tr, string tab, string cn) => Run(tr, x =>
    {
        int tid = x.Table(tab, 4902, null);
        var r = x.Row("SELECT o.type::text, a.attname::text, k.conname::text FROM sys.objects o LEFT JOIN sys.default_constraints d ON d.object_id = o.object_id "
            + "LEFT JOIN pg_attribute a ON a.attrelid = $1::oid AND a.attnum = d.parent_column_id LEFT JOIN pg_constraint k ON k.oid = o.object_id::oid AND o.type <> 'D' "
            + "WHERE o.parent_object_id = $1 AND o.name = $2::citext", tid, cn) ?? throw new SqlErr(3728, $"'{cn}' is not a constraint.");
        if (((string)r[0]).Trim() == "D")
        {
            x.Exec($"ALTER TABLE {Q(tab)} ALTER COLUMN {Q((string)r[1])} DROP DEFAULT");
            x.Exec("DELETE FROM ms.defaults WHERE tab = $1::oid AND name = $2", tid, cn);
        }
        else x.Exec($"ALTER TABLE {Q(tab)} DROP CONSTRAINT {Q((string)r[2])}");
    });

    // ---------- bulk load: COLMETADATA, ROW tokens, DONE ([MS-TDS] 2.2.6.1) into the table of the last INSERT BULK ----------

    static void BulkLoad(Session s, byte[] m, Out o)
    {
        var state = Of(s);
        string tab = state.BulkTable;
        state.BulkTable = null;
        try
        {
            var r = new Rd(m, 0);
            if (tab == null || r.U8() != 0x81) throw new SqlErr(4804, "The bulk load data stream is not preceded by an INSERT BULK statement.");
            int n = r.U16();
            var ti = new byte[n][];
            var names = new List<string>();
            for (int i = 0; i < n; i++)
            {
                r.I32(); r.U16();
                int a = r.Pos, ty = r.U8();
                int len = 1 + ty switch
                {
                    0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24 or 0x29 or 0x2A or 0x2B => 1, 0x6A or 0x6C => 3,
                    0xA7 or 0xAF or 0xE7 or 0xEF => 7, 0xA5 or 0xAD => 2, 0x22 => 4, 0x23 or 0x63 => 9, _ => 0
                };
                r.Pos = a;
                ti[i] = r.Get(len);
                if (ty is 0x23 or 0x63 or 0x22) for (int p = r.U8(); p > 0; p--) r.Ucs(r.U16());
                names.Add(r.BVar());
            }
            var rows = new List<Param[]>();
            while (!r.End && r.Peek == 0xD1)
            {
                r.U8();
                rows.Add(ti.Select(x => Value(r, x)).ToArray());
            }
            var cols = state.BulkCols?.Count == n ? state.BulkCols : names;
            Work(s, "ms_bulk", x =>
            {
                var defs = x.Set("SELECT a.attname::text FROM pg_attrdef d JOIN pg_attribute a ON a.attrelid = d.adrelid AND a.attnum = d.adnum "
                    + "WHERE d.adrelid = (SELECT oid FROM pg_class WHERE relname = $1 AND relnamespace = 'public'::regnamespace)", tab.ToLowerInvariant());
                using var b = new NpgsqlBatch(x.C, x.Tx);
                foreach (var row in rows)
                {
                    var bc = new NpgsqlBatchCommand();
                    var vals = new List<string>();
                    for (int i = 0; i < n; i++)
                        if (row[i].Value == null && defs.Contains(cols[i].ToLowerInvariant())) vals.Add("DEFAULT"); // no KEEP_NULLS: the column's default
                        else { bc.Parameters.Add(row[i].Npg()); vals.Add("$" + bc.Parameters.Count); }
                    // Rows go in as ordinary INSERTs, so CHECK constraints and triggers always
                    // apply, while a SQL Server bulk load skips them unless CHECK_CONSTRAINTS or
                    // FIRE_TRIGGERS is given.
                    bc.CommandText = $"INSERT INTO {Q(tab)} ({string.Join(", ", cols.Select(Q))}) VALUES ({string.Join(", ", vals)})";
                    b.BatchCommands.Add(bc);
                }
                if (rows.Count > 0) b.ExecuteNonQuery();
            });
            Program.Log($"[{s.Spid}] bulk load of {rows.Count} rows into {tab}");
            o.Done(0xFD, 0x10, 0, rows.Count);
        }
        catch (Exception e)
        {
            Program.Log($"[{s.Spid}]   !! bulk load: {e.Message}");
            var (num, msg) = e switch
            {
                SqlErr se => (se.Num, se.Message),
                PostgresException { SqlState: "23514" } p when p.ConstraintName?.StartsWith("ck_len_") == true => (4815, "Received an invalid column length from the bcp client."),
                PostgresException { SqlState: "23502" } p => (515, $"Cannot insert the value NULL into column '{p.ColumnName}', table '{s.Db}.dbo.{tab}'; column does not allow nulls. INSERT fails."),
                PostgresException p => (50000, p.MessageText),
                _ => (50000, e.Message)
            };
            o.Msg(0xAA, num, 16, msg);
            o.Done(0xFD, 2, 0, 0);
        }
    }

    /// <summary>One ROW value of a column: read as an RPC parameter of the column's TYPE_INFO.</summary>
    static Param Value(Rd r, byte[] ti)
    {
        int ty = ti[0], a = r.Pos;
        byte[] v;
        if (ty is 0x23 or 0x63 or 0x22)
        {
            int p = r.U8(); // text pointer length; 0 = NULL
            if (p == 0) v = BitConverter.GetBytes(-1);
            else { r.Pos += p + 8; int len = r.I32(); v = BitConverter.GetBytes(len).Concat(r.Get(len)).ToArray(); }
        }
        else
        {
            if (ty is 0xA7 or 0xAF or 0xE7 or 0xEF or 0xA5 or 0xAD)
            {
                if (BitConverter.ToUInt16(ti, 1) == 0xFFFF) r.Plp();
                else { int len = r.U16(); if (len != 0xFFFF) r.Pos += len; }
            }
            else
            {
                int len = ty switch { 0x30 or 0x32 => 1, 0x34 => 2, 0x38 or 0x3A or 0x3B or 0x7A => 4, 0x3C or 0x3D or 0x3E or 0x7F => 8, 0x1F => 0, _ => r.U8() };
                r.Pos += len;
            }
            int e = r.Pos;
            r.Pos = a;
            v = r.Get(e - a);
        }
        return Param.Read(new Rd(new byte[] { 0, 0 }.Concat(ti).Concat(v).ToArray(), 0));
    }
}
