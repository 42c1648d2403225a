// Stand-in for Microsoft SQL Server: translation of the T-SQL dialect into PostgreSQL SQL.
using System.Text;

namespace SqlServer;

enum TT { Word, QName, Str, Num, Var, Op }

sealed class Tok
{
    public TT T;
    public string S;   // text; for QName and Str the unquoted content
    public bool Sp;    // whitespace before
    public int P, End; // position in the source text
    public string U => S.ToUpperInvariant();
    public bool Is(string w) => T == TT.Word && string.Equals(S, w, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string o) => T == TT.Op && S == o;
    public bool IsName => T is TT.Word or TT.QName;
}

/// <summary>One translated statement.</summary>
sealed class Stmt
{
    public string Kind = "SQL", Arg;            // SELECT INSERT UPDATE DELETE DDL SQL SET NOP USE BEGIN COMMIT ROLLBACK
    public readonly List<string> Pg = new();     // PostgreSQL statements to run in order
    public string[] Names;                       // result column names as SQL Server gives them (null entry: from *)
    public readonly List<string> Params = new(); // parameter names in $1..$n order
    public List<Tok> Src;
    public Func<Session, Out, long> Custom;      // Kind CUSTOM: runs instead of PostgreSQL SQL, returns a row count or -1

    /// <summary>A name as the statement spells it (PostgreSQL reports it lower-cased).</summary>
    public string Orig(string n) => Src?.FirstOrDefault(k => k.IsName && k.S.Equals(n, StringComparison.OrdinalIgnoreCase))?.S ?? n;
}

/// <summary>Translates one T-SQL statement. Function rewrites are in Funcs, so other files can add to it.</summary>
sealed class Translator
{
    public delegate string Rewrite(Translator tr, List<(int a, int b)> args);
    /// <summary>Statement handlers added by other files: return true after filling st.</summary>
    public static readonly List<Func<Translator, bool>> Statements = new();
    /// <summary>
    /// ISNULL becomes COALESCE, whose result type follows the argument of highest precedence, while
    /// SQL Server's ISNULL takes its first argument's type. DB_NAME with an argument always gives
    /// NULL here, where SQL Server returns that database's name.
    /// </summary>
    public static readonly Dictionary<string, Rewrite> Funcs = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ISNULL"] = (r, a) => $"COALESCE({r.E(a[0])}, {r.E(a[1])})",
        ["COUNT"] = (r, a) => $"CAST(count({r.E(a[0].a, a[^1].b)}) AS integer)",
        ["COUNT_BIG"] = (r, a) => $"count({r.E(a[0].a, a[^1].b)})",
        ["SCOPE_IDENTITY"] = (r, a) => r.Identity(),
        ["DB_NAME"] = (r, a) => a.Count == 0 ? Lit(r.s?.Db ?? "") : "NULL",
        ["CAST"] = (r, a) =>
        {
            int i = a[0].b - 1, d = 0;
            for (; i > a[0].a; i--)
            {
                if (r.t[i].IsOp(")")) d++; else if (r.t[i].IsOp("(")) d--;
                if (d == 0 && r.t[i].Is("AS")) break;
            }
            return $"CAST({r.E(a[0].a, i)} AS {r.TypeAt(i + 1, a[0].b).pg})";
        },
        ["CONVERT"] = (r, a) =>
        {
            var (pg, ms) = r.TypeAt(a[0].a, a[0].b);
            string x = r.E(a[1]), f = a.Count > 2 ? Style(r.E(a[2])) : null;
            if (f == null) return $"CAST({x} AS {pg})";
            if (ms.Contains("char")) return $"CAST(to_char({x}, '{f}') AS {pg})";
            return pg.StartsWith("date") ? $"to_date({x}, '{f}')" : $"CAST(to_timestamp({x}, '{f}') AS {pg})";
        },
    };

    /// <summary>
    /// A style missing from this list gives null, and CONVERT then does a plain CAST that ignores
    /// the style, while SQL Server formats by many more styles and rejects unknown ones.
    /// </summary>
    static string Style(string s) => s.Trim() switch
    {
        "101" => "MM/DD/YYYY", "103" => "DD/MM/YYYY", "8" or "108" or "24" => "HH24:MI:SS", "112" => "YYYYMMDD",
        "20" or "120" => "YYYY-MM-DD HH24:MI:SS", "21" or "121" => "YYYY-MM-DD HH24:MI:SS.MS", "23" => "YYYY-MM-DD",
        "102" => "YYYY.MM.DD", "104" => "DD.MM.YYYY", "105" => "DD-MM-YYYY", "110" => "MM-DD-YYYY", "111" => "YYYY/MM/DD",
        _ => null
    };

    public readonly List<Tok> t;
    public readonly Session s;
    public readonly Stmt st = new();

    Translator(List<Tok> t, Session s) { this.t = t; this.s = s; st.Src = t; }

    // ---------- lexing and splitting ----------

    public static List<Tok> Lex(string q)
    {
        var r = new List<Tok>();
        int i = 0, n = q.Length;
        bool sp = false;
        while (i < n)
        {
            char c = q[i];
            if (char.IsWhiteSpace(c)) { sp = true; i++; continue; }
            if (c == '-' && i + 1 < n && q[i + 1] == '-') { while (i < n && q[i] != '\n') i++; sp = true; continue; }
            if (c == '/' && i + 1 < n && q[i + 1] == '*')
            {
                int d = 0;
                do
                {
                    if (i + 1 < n && q[i] == '/' && q[i + 1] == '*') { d++; i += 2; }
                    else if (i + 1 < n && q[i] == '*' && q[i + 1] == '/') { d--; i += 2; }
                    else i++;
                } while (d > 0 && i < n);
                sp = true; continue;
            }
            var k = new Tok { Sp = sp };
            sp = false;
            int s = i;
            if ((c == 'N' || c == 'n') && i + 1 < n && q[i + 1] == '\'') { i++; c = '\''; }
            if (c is '\'' or '[' or '"')
            {
                char e = c == '[' ? ']' : c;
                var sb = new StringBuilder();
                for (i++; i < n; i++)
                {
                    if (q[i] == e) { if (i + 1 < n && q[i + 1] == e) { sb.Append(e); i++; continue; } i++; break; }
                    sb.Append(q[i]);
                }
                k.T = c == '\'' ? TT.Str : TT.QName; k.S = sb.ToString();
            }
            else if (char.IsLetter(c) || c is '_' or '#' or '@')
            {
                i++;
                if (c == '@' && i < n && q[i] == '@') i++;
                while (i < n && (char.IsLetterOrDigit(q[i]) || q[i] is '_' or '#' or '$' or '@')) i++;
                k.T = c == '@' ? TT.Var : TT.Word; k.S = q[s..i];
            }
            else if (char.IsDigit(c) || c == '.' && i + 1 < n && char.IsDigit(q[i + 1]))
            {
                if (c == '0' && i + 1 < n && (q[i + 1] == 'x' || q[i + 1] == 'X')) for (i += 2; i < n && Uri.IsHexDigit(q[i]); i++) { }
                else
                {
                    while (i < n && (char.IsDigit(q[i]) || q[i] == '.')) i++;
                    if (i + 1 < n && (q[i] == 'e' || q[i] == 'E') && (char.IsDigit(q[i + 1]) || q[i + 1] is '+' or '-'))
                        for (i += 2; i < n && char.IsDigit(q[i]); i++) { }
                }
                k.T = TT.Num; k.S = q[s..i];
            }
            else
            {
                string two = i + 1 < n ? q.Substring(i, 2) : "";
                i += two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "||" or "::" ? 2 : 1;
                k.T = TT.Op; k.S = q[s..i];
            }
            k.P = s; k.End = i;
            r.Add(k);
        }
        return r;
    }

    static readonly HashSet<string> starters = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "USE", "DECLARE", "IF", "BEGIN", "COMMIT", "ROLLBACK", "SAVE",
        "CREATE", "ALTER", "DROP", "EXEC", "EXECUTE", "TRUNCATE", "PRINT", "RETURN", "WHILE", "GRANT"
    };

    /// <summary>Splits a batch into statements: at ';' and where a keyword starts a new statement.</summary>
    public static List<List<Tok>> Split(List<Tok> t)
    {
        var r = new List<List<Tok>>();
        var cur = new List<Tok>();
        int d = 0;
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (d == 0 && k.IsOp(";")) { if (cur.Count > 0) r.Add(cur); cur = new(); continue; }
            if (d == 0 && cur.Count > 0 && k.T == TT.Word && starters.Contains(k.S) && NewStmt(cur, t, i)) { r.Add(cur); cur = new(); }
            if (k.IsOp("(")) d++; else if (k.IsOp(")")) d--;
            cur.Add(k);
        }
        if (cur.Count > 0) r.Add(cur);
        return r;
    }

    static bool NewStmt(List<Tok> cur, List<Tok> t, int i)
    {
        string f = cur[0].U, f2 = cur.Count > 1 ? cur[1].U : "", w = t[i].U, p = cur[^1].U, nx = i + 1 < t.Count ? t[i + 1].U : "";
        if (f is "IF" or "WHILE" or "GRANT" || f == "BEGIN" && f2 is not ("TRAN" or "TRANSACTION")) return false;
        if (f is "CREATE" or "ALTER" && f2 is "VIEW" or "PROC" or "PROCEDURE" or "FUNCTION" or "TRIGGER") return false;
        bool has(string x) { int d = 0; foreach (var k in cur) { if (k.IsOp("(")) d++; else if (k.IsOp(")")) d--; else if (d == 0 && k.Is(x)) return true; } return false; }
        return w switch
        {
            "SELECT" => p is not ("UNION" or "ALL" or "EXCEPT" or "INTERSECT") && !(f == "INSERT" && !has("VALUES") && !has("SELECT")),
            "SET" => f != "ALTER" && !(f == "UPDATE" && !has("SET")),
            "ALTER" or "DROP" => f != "ALTER" || nx is "TABLE" or "VIEW" or "PROCEDURE" or "PROC" or "FUNCTION" or "INDEX" or "DATABASE" or "TRIGGER",
            "INSERT" or "UPDATE" or "DELETE" => p != "ON",
            _ => true
        };
    }

    // ---------- statements ----------

    public static Stmt Translate(List<Tok> t, Session s) => new Translator(t, s).Run();

    Stmt Run()
    {
        foreach (var h in Statements) if (h(this)) return st;
        string f = t[0].U, f2 = t.Count > 1 ? t[1].U : "";
        switch (f)
        {
            case "SET":
                st.Kind = "SET"; st.Arg = string.Join(" ", t.Skip(1).Select(k => k.U));
                break;
            case "USE": st.Kind = "USE"; st.Arg = t.Count > 1 ? t[1].S : ""; break;
            // PRINT is dropped and nothing reaches the client, where SQL Server sends its text as
            // an informational message.
            case "PRINT": st.Kind = "NOP"; break;
            case "BEGIN" when f2 is "TRAN" or "TRANSACTION": st.Kind = "BEGIN"; break;
            case "COMMIT" or "ROLLBACK": st.Kind = f; break;
            case "CREATE" when f2 == "TABLE": st.Kind = "DDL"; CreateTable(); break;
            case "EXEC" or "EXECUTE":
                {
                    int i = 1;
                    // An @var = before the procedure name is skipped, so that variable never gets
                    // the return code SQL Server would assign it.
                    if (i + 1 < t.Count && t[i].T == TT.Var && t[i + 1].IsOp("=")) i += 2;
                    int j = i;
                    while (j + 1 < t.Count && t[j + 1].IsOp(".")) j += 2;
                    st.Kind = "SQL";
                    st.Pg.Add($"CALL {E(j, j + 1)}({E(j + 1, t.Count)})");
                    break;
                }
            default:
                st.Kind = f is "SELECT" or "WITH" ? "SELECT" : f is "INSERT" or "UPDATE" or "DELETE" ? f
                    : f is "CREATE" or "ALTER" or "DROP" ? "DDL" : "SQL";
                if (st.Kind == "SELECT")
                {
                    st.Names = SelectNames(out bool into);
                    if (into) st.Kind = "DDL";
                }
                st.Pg.Add(E(0, t.Count));
                break;
        }
        return st;
    }

    static readonly HashSet<string> selectEnd = new(StringComparer.OrdinalIgnoreCase)
        { "FROM", "INTO", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "OPTION", "FOR" };
    static readonly HashSet<string> notAlias = new(StringComparer.OrdinalIgnoreCase) { "END", "NULL", "DISTINCT", "ALL", "AND", "OR", "NOT", "THEN", "ELSE" };

    /// <summary>The column names SQL Server gives the first select list: alias, else column name, else "".</summary>
    string[] SelectNames(out bool into)
    {
        into = false;
        int n = t.Count, i = 0, d = 0;
        for (; i < n; i++)
        {
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
            else if (d == 0 && t[i].Is("SELECT")) break;
        }
        if (++i >= n) return null;
        if (t[i].Is("DISTINCT") || t[i].Is("ALL")) i++;
        if (i < n && t[i].Is("TOP"))
        {
            i = t[i + 1].IsOp("(") ? Close(i + 1) + 1 : i + 2;
            if (i < n && t[i].Is("PERCENT")) i++;
            if (i + 1 < n && t[i].Is("WITH") && t[i + 1].Is("TIES")) i += 2;
        }
        var names = new List<string>();
        for (int s0 = i; i <= n; i++)
        {
            bool end = i == n || d == 0 && t[i].T == TT.Word && selectEnd.Contains(t[i].S);
            if (end || d == 0 && t[i].IsOp(","))
            {
                names.Add(ItemName(s0, i));
                s0 = i + 1;
                if (end) { into = i < n && t[i].Is("INTO"); break; }
                continue;
            }
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
        }
        return names.ToArray();
    }

    string ItemName(int a, int b)
    {
        if (b <= a) return "";
        var l = t[b - 1];
        if (l.IsOp("*")) return null;
        if (b - a >= 2 && t[b - 2].Is("AS")) return l.S;
        if (b - a >= 3 && t[a].IsName && t[a + 1].IsOp("=")) return t[a].S;
        bool dotted = (b - a) % 2 == 1;
        for (int j = a; j < b && dotted; j++)
            dotted = (j - a) % 2 == 0 ? t[j].IsName && !notAlias.Contains(t[j].S) : t[j].IsOp(".");
        if (dotted) return l.S;
        if (b - a >= 2 && (l.T is TT.QName or TT.Str || l.T == TT.Word && !notAlias.Contains(l.S))
            && (t[b - 2].T != TT.Op || t[b - 2].S == ")") && !(t[b - 2].T == TT.Word && t[b - 2].Is("CASE")))
            return l.S;
        return "";
    }

    void CreateTable()
    {
        int i = 2;
        string name = null;
        for (; i < t.Count && !t[i].IsOp("("); i++) if (t[i].IsName) name = t[i].S;
        string tn = Q(name);
        var cols = new List<string>();
        var notes = new List<string>();
        foreach (var (a, b) in Args(i + 1, Close(i)))
        {
            if (t[a].T == TT.Word && t[a].U is "CONSTRAINT" or "PRIMARY" or "UNIQUE" or "FOREIGN" or "CHECK")
            {
                int j = a;
                string c = "";
                if (t[a].Is("CONSTRAINT")) { c = "CONSTRAINT " + Q(t[a + 1].S) + " "; j = a + 2; }
                if (t[j].Is("PRIMARY") || t[j].Is("UNIQUE"))
                {
                    int p = j;
                    while (!t[p].IsOp("(")) p++;
                    c += (t[j].Is("PRIMARY") ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", Args(p + 1, Close(p)).Select(r => Q(t[r.a].S))) + ")";
                }
                else c += E(j, b);
                cols.Add(c);
                continue;
            }
            string cn = t[a].S;
            int k = a + 2;
            if (k < b && t[k].IsOp("(")) k = Close(k) + 1;
            var (pg, ms) = TypeAt(a + 1, k);
            var sb = new StringBuilder(Q(cn) + " ");
            // char(n) also becomes citext with only a length check, so values are stored unpadded,
            // where SQL Server pads char columns with spaces to n.
            if (pg.StartsWith("varchar") || pg.StartsWith("char") || pg == "text")
            {
                // character data compares case-insensitively, as under SQL Server's default collation
                sb.Append("citext");
                if (pg.EndsWith(")")) sb.Append($" CONSTRAINT {Q("ck_len_" + cn)} CHECK (char_length({Q(cn)}) <= {pg[(pg.IndexOf('(') + 1)..^1]})");
            }
            else sb.Append(pg);
            for (; k < b; k++)
            {
                var w = t[k];
                if (w.Is("IDENTITY"))
                {
                    string seed = "1", inc = "1";
                    if (k + 1 < b && t[k + 1].IsOp("(")) { var ar = Args(k + 2, Close(k + 1)); seed = E(ar[0]); inc = E(ar[1]); k = Close(k + 1); }
                    // GENERATED BY DEFAULT accepts explicit values for the identity column without
                    // any IDENTITY_INSERT setting, which SQL Server refuses.
                    sb.Append($" GENERATED BY DEFAULT AS IDENTITY (START WITH {seed} INCREMENT BY {inc})");
                }
                else if (w.Is("NOT")) { sb.Append(" NOT NULL"); k++; }
                else if (w.Is("NULL")) sb.Append(" NULL");
                else if (w.Is("DEFAULT"))
                {
                    int e = k + 1;
                    if (t[e].IsOp("-") || t[e].IsOp("+")) e++;
                    e = t[e].IsOp("(") ? Close(e) + 1 : e + 1 < b && t[e + 1].IsOp("(") ? Close(e + 1) + 1 : e + 1;
                    sb.Append(" DEFAULT " + E(k + 1, e));
                    k = e - 1;
                }
                else if (w.Is("PRIMARY")) { sb.Append(" PRIMARY KEY"); k++; }
                else if (w.Is("UNIQUE")) sb.Append(" UNIQUE");
                else if (w.Is("CONSTRAINT") || w.Is("COLLATE")) k++;
                else if (w.Is("REFERENCES") || w.Is("CHECK")) { sb.Append(" " + E(k, b)); break; }
            }
            cols.Add(sb.ToString());
            notes.Add($"COMMENT ON COLUMN {tn}.{Q(cn)} IS {Lit(cn + " " + ms)}");
        }
        st.Pg.Add($"CREATE TABLE {tn} ({string.Join(", ", cols)})");
        st.Pg.Add($"COMMENT ON TABLE {tn} IS {Lit(name)}");
        st.Pg.AddRange(notes);
    }

    // ---------- expressions ----------

    public static string Q(string name) => "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
    public static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

    public int Close(int open)
    {
        for (int i = open, d = 0; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++;
            else if (t[i].IsOp(")") && --d == 0) return i;
        }
        throw new SqlErr(102, $"Incorrect syntax near '{t[^1].S}'.", 15);
    }

    /// <summary>Ranges of the comma-separated items between a and b (exclusive) at paren depth 0.</summary>
    public List<(int a, int b)> Args(int a, int b)
    {
        var r = new List<(int, int)>();
        int s0 = a;
        for (int i = a, d = 0; i <= b; i++)
        {
            if (i == b || d == 0 && t[i].IsOp(",")) { if (i > s0 || r.Count > 0) r.Add((s0, i)); s0 = i + 1; continue; }
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
        }
        return r;
    }

    public string Identity() => s?.Identity is long v ? $"CAST({v} AS numeric(38,0))" : "CAST(NULL AS numeric(38,0))";

    /// <summary>A T-SQL type name with optional (n[,m]) as PostgreSQL type and normalised SQL Server type.</summary>
    public (string pg, string ms) TypeAt(int a, int b)
    {
        string name = t[a].S.ToLowerInvariant(), a1 = null, a2 = null;
        if (a + 1 < b && t[a + 1].IsOp("("))
        {
            var ar = Args(a + 2, Close(a + 1));
            a1 = t[ar[0].a].S.ToLowerInvariant();
            if (ar.Count > 1) a2 = t[ar[1].a].S;
        }
        return MapType(name, a1, a2);
    }

    public static (string pg, string ms) MapType(string name, string a1, string a2)
    {
        string ms = name + (a1 == null ? "" : "(" + a1 + (a2 == null ? "" : "," + a2) + ")");
        int n1 = int.TryParse(a1, out var x) ? x : -1;
        // tinyint and bit become smallint with no 0 to 255 range check and no conversion of
        // nonzero to 1, unlike SQL Server. datetime2 and time precision is capped at 6 where SQL
        // Server allows 7.
        string pg = name switch
        {
            "int" or "integer" => "integer",
            "bigint" => "bigint",
            "smallint" or "tinyint" or "bit" => "smallint",
            "decimal" or "numeric" or "dec" => $"numeric({a1 ?? "18"},{a2 ?? "0"})",
            "money" => "numeric(19,4)",
            "smallmoney" => "numeric(10,4)",
            "float" => n1 is > 0 and <= 24 ? "real" : "double precision",
            "real" => "real",
            "datetime" or "smalldatetime" => "timestamp",
            "datetime2" => $"timestamp({Math.Min(6, n1 < 0 ? 7 : n1)})",
            "datetimeoffset" => "timestamptz",
            "date" => "date",
            "time" => $"time({Math.Min(6, n1 < 0 ? 7 : n1)})",
            "char" or "nchar" => $"char({(n1 < 0 ? 1 : n1)})",
            "varchar" or "nvarchar" => a1 == "max" ? "text" : n1 < 0 ? "varchar" : $"varchar({n1})",
            "text" or "ntext" or "xml" => "text",
            "sysname" => "varchar(128)",
            "binary" or "varbinary" or "image" or "timestamp" or "rowversion" => "bytea",
            "uniqueidentifier" => "uuid",
            _ => name
        };
        return (pg, ms);
    }

    public string E((int a, int b) r) => E(r.a, r.b);

    /// <summary>Translates tokens a..b-1 (a balanced range).</summary>
    public string E(int a, int b)
    {
        var sb = new StringBuilder();
        string limit = null;
        bool pend = false;
        for (int i = a; i < b; i++)
        {
            var k = t[i];
            string o;
            bool sp = k.Sp || pend;
            pend = false;
            if (k.IsName && i + 1 < b && t[i + 1].IsOp("."))
            {
                // drop the database and dbo. parts of [db.][dbo.]name and db..name
                bool dbo(int j) => j < b && t[j].IsName && t[j].S.Equals("dbo", StringComparison.OrdinalIgnoreCase);
                int skip = dbo(i + 2) && i + 3 < b && t[i + 3].IsOp(".") ? 4 : dbo(i) ? 2 : i + 2 < b && t[i + 2].IsOp(".") ? 3 : 0;
                if (skip > 0) { i += skip - 1; pend = sp; continue; }
            }
            switch (k.T)
            {
                case TT.Word:
                    if (k.Is("TOP"))
                    {
                        int j = i + 1;
                        string n;
                        if (t[j].IsOp("(")) { int c = Close(j); n = E(j + 1, c); j = c + 1; }
                        else n = E(j, ++j);
                        // With PERCENT no LIMIT is added, so every row comes back. WITH TIES is
                        // skipped, so rows tied with the last one are cut off; SQL Server returns
                        // them.
                        bool pct = j < b && t[j].Is("PERCENT");
                        if (pct) j++;
                        if (j + 1 < b && t[j].Is("WITH") && t[j + 1].Is("TIES")) j += 2;
                        if (!pct) limit = n;
                        i = j - 1; pend = sp;
                        continue;
                    }
                    if (i + 1 < b && t[i + 1].IsOp("("))
                    {
                        int c = Close(i + 1);
                        if (Funcs.TryGetValue(k.S, out var fn)) { o = fn(this, Args(i + 2, c)); i = c; break; }
                        // Table hints are dropped entirely, so the locking and index hints SQL
                        // Server would apply have no effect.
                        if (k.Is("WITH") && Enumerable.Range(i + 2, c - i - 2).All(j => t[j].IsOp(",") || t[j].T == TT.Word))
                        { i = c; pend = sp; continue; } // table hints
                    }
                    o = k.S;
                    break;
                case TT.QName: o = Q(k.S); break;
                case TT.Str: o = i > a && t[i - 1].Is("AS") ? Q(k.S) : Lit(k.S); break;
                case TT.Num: o = k.S.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? $"'\\x{k.S[2..]}'::bytea" : k.S; break;
                case TT.Var: o = Var(k); break;
                default:
                    if (k.S == "(") { int c = Close(i); o = "(" + E(i + 1, c) + ")"; i = c; }
                    else o = k.S switch { "!<" => ">=", "!>" => "<=", _ => k.S };
                    break;
            }
            if (sb.Length > 0 && (sp || char.IsLetterOrDigit(sb[^1]) && (char.IsLetterOrDigit(o[0]) || o[0] == '"'))) sb.Append(' ');
            sb.Append(o);
        }
        if (limit != null) sb.Append(" LIMIT ").Append(limit);
        return sb.ToString();
    }

    string Var(Tok k) => k.U switch
    {
        "@@IDENTITY" => Identity(),
        "@@ROWCOUNT" => (s?.RowCount ?? 0).ToString(),
        "@@TRANCOUNT" => (s?.TranCount ?? 0).ToString(),
        "@@SPID" => (s?.Spid ?? 0).ToString(),
        "@@ERROR" => "0",
        "@@VERSION" => Lit("Microsoft SQL Server 2008 (stand-in on PostgreSQL)"),
        "@@SERVERNAME" => Lit(Environment.MachineName),
        _ => Param(k.S)
    };

    string Param(string name)
    {
        if (s == null || !s.Params.ContainsKey(name)) return name;
        int ix = st.Params.FindIndex(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));
        if (ix < 0) { st.Params.Add(name); ix = st.Params.Count - 1; }
        return "$" + (ix + 1);
    }
}
