// Stand-in for Microsoft SQL Server: one client connection (login, batches, RPC, transactions).
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServer;

/// <summary>
/// Handles one client connection and forwards its statements to PostgreSQL, on one connection per
/// session that is released whenever no transaction is open. Unlike SQL Server, login never checks
/// a password. A database that PostgreSQL cannot open fails the login. USE inside a transaction is
/// refused. Transaction manager requests other than begin, commit, rollback and save return an
/// error. Stored procedures are matched by name alone in pg_proc, and their return status is always
/// 0. PostgreSQL errors outside a fixed list of states surface as number 50000 with PostgreSQL's
/// own text.
/// </summary>
sealed class Session
{
    readonly TcpClient client;
    public readonly int Spid;
    TdsIO io;
    public string Db, LoginDb;
    NpgsqlConnection pg;
    NpgsqlTransaction tx;
    long txId;
    bool nocount;
    int newSize;
    public int TranCount;
    public long RowCount;
    public long? Identity;
    public Dictionary<string, Param> Params = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>Handlers for further TDS message types (e.g. 7, bulk load), added by other files.</summary>
    public static readonly Dictionary<int, Action<Session, byte[], Out>> Messages = new();
    public NpgsqlTransaction Tx => tx;

    public Session(TcpClient c, int spid) { client = c; Spid = spid; }

    public void Run()
    {
        try
        {
            io = new TdsIO(client.GetStream(), Spid);
            for (byte[] m; (m = io.Read()) != null;)
            {
                if (io.Type is 1 or 3 or 14 && (io.Status & 0x18) != 0) Reset((io.Status & 0x10) != 0);
                var o = new Out();
                switch (io.Type)
                {
                    case 18: o.Bytes(Out.Prelogin()); break;
                    case 16: if (!Login(m, o)) { io.Send(o); return; } break;
                    case 1: Batch(m, o); break;
                    case 3: Rpc(m, o); break;
                    case 14: Tm(m, o); break;
                    case 6: o.Done(0xFD, 0x20, 0, 0); break;
                    default:
                        if (Messages.TryGetValue(io.Type, out var h)) { h(this, m, o); break; }
                        o.Msg(0xAA, 50000, 16, $"TDS message type {io.Type} is not supported by this server.");
                        o.Done(0xFD, 2, 0, 0);
                        break;
                }
                if (tx == null) Release();
                io.Send(o);
                if (newSize > 0) { io.PacketSize = newSize; newSize = 0; }
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Program.Log($"[{Spid}] session error: {e}"); }
        finally
        {
            tx?.Dispose();
            pg?.Dispose();
            client.Close();
        }
    }

    bool Login(byte[] p, Out o)
    {
        string Str(int at) => Encoding.Unicode.GetString(p, BitConverter.ToUInt16(p, at), BitConverter.ToUInt16(p, at + 2) * 2);
        int size = BitConverter.ToInt32(p, 8);
        string user = Str(40), app = Str(48), db = Str(68);
        if (db == "") db = "master";
        Program.Log($"[{Spid}] login {((p[25] & 0x80) != 0 ? "(integrated)" : user)} app '{app}' database '{db}'");
        try { Catalog.Ensure(db); }
        catch (Exception e)
        {
            Program.Log($"[{Spid}] cannot open database {db}: {e.Message}");
            o.Msg(0xAA, 4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed.");
            o.Done(0xFD, 2, 0, 0);
            return false;
        }
        Db = LoginDb = db;
        size = size is >= 512 and <= 32767 ? size : 4096;
        o.Env(1, db, "master");
        o.EnvB(7, Out.Collation, Array.Empty<byte>());
        o.Env(2, "us_english", "");
        o.Env(4, size.ToString(), "4096");
        o.LoginAck();
        o.Done(0xFD, 0, 0, 0);
        newSize = size;
        return true;
    }

    void Reset(bool keepTran)
    {
        if (!keepTran && tx != null) { tx.Rollback(); tx.Dispose(); tx = null; TranCount = 0; }
        nocount = false;
        Identity = null;
        if (Db != LoginDb && tx == null) { Release(); Db = LoginDb; }
    }

    public NpgsqlConnection Conn()
    {
        if (pg != null) return pg;
        pg = new NpgsqlConnection(Catalog.ConnStr(Db));
        try { pg.Open(); }
        catch (PostgresException e) when (e.SqlState == "3D000") { Catalog.Forget(Db); Catalog.Ensure(Db); pg.Open(); } // dropped meanwhile
        return pg;
    }

    void Release() { pg?.Dispose(); pg = null; }

    void Batch(byte[] m, Out o)
    {
        int pos = BitConverter.ToInt32(m, 0);
        Params.Clear();
        Exec(Encoding.Unicode.GetString(m, pos, m.Length - pos), o, false);
    }

    void Rpc(byte[] m, Out o)
    {
        var r = new Rd(m, BitConverter.ToInt32(m, 0));
        while (!r.End)
        {
            bool ok;
            try
            {
                int nl = r.U16(), id = 0;
                string proc = null;
                if (nl == 0xFFFF) id = r.U16(); else proc = r.Ucs(nl);
                r.U16();
                var ps = new List<Param>();
                while (!r.End && r.Peek != 0x80 && r.Peek != 0xFF) ps.Add(Param.Read(r));
                if (!r.End) r.U8();
                ok = id == 10 || proc != null && Regex.IsMatch(proc, @"^(\[?sys\]?\.)?\[?sp_executesql\]?$", RegexOptions.IgnoreCase)
                    ? ExecuteSql(ps, o) : ExecProc(proc ?? $"procedure id {id}", ps, o);
            }
            catch (Exception e) { Error(o, e, null); ok = false; r.Pos = m.Length; }
            o.Done(0xFE, (r.End ? 0 : 1) | (ok ? 0 : 2), 0, 0);
        }
    }

    bool ExecuteSql(List<Param> ps, Out o)
    {
        Params.Clear();
        var decl = ps.Count > 1 ? Translator.Lex(ps[1].Value as string ?? "").Where(k => k.T == TT.Var).Select(k => k.S).ToList() : new();
        for (int i = 2; i < ps.Count; i++)
            Params[ps[i].Name != "" ? ps[i].Name : i - 2 < decl.Count ? decl[i - 2] : "@P" + (i - 1)] = ps[i];
        return Exec(ps.Count > 0 ? ps[0].Value as string ?? "" : "", o, true);
    }

    bool ExecProc(string proc, List<Param> ps, Out o)
    {
        Params.Clear();
        string name = proc.Split('.')[^1].Trim('[', ']');
        Program.Log($"[{Spid}] RPC {proc}");
        using (var c = new NpgsqlCommand("SELECT prokind FROM pg_proc WHERE proname = $1 LIMIT 1", Conn(), tx))
        {
            c.Parameters.Add(new NpgsqlParameter { Value = name.ToLowerInvariant() });
            var kind = c.ExecuteScalar() as char?;
            if (kind == null) throw new SqlErr(2812, $"Could not find stored procedure '{proc}'.");
            var st = new Stmt { Kind = kind == 'p' ? "SQL" : "SELECT" };
            for (int i = 0; i < ps.Count; i++) { Params["@" + i] = ps[i]; st.Params.Add("@" + i); }
            string args = string.Join(", ", st.Params.Select((_, i) => "$" + (i + 1)));
            st.Pg.Add(kind == 'p' ? $"CALL {Translator.Q(name)}({args})" : $"SELECT * FROM {Translator.Q(name)}({args})");
            Run(st, o, 0xFF, 1);
        }
        o.B(0x79); o.I32(0); // RETURNSTATUS
        return true;
    }

    void Tm(byte[] m, Out o)
    {
        var r = new Rd(m, BitConverter.ToInt32(m, 0));
        int type = r.U16();
        try
        {
            switch (type)
            {
                case 5: r.U8(); Begin(o); break;
                case 7: case 8:
                    {
                        string name = r.BVar();
                        bool again = !r.End && (r.U8() & 1) != 0;
                        if (type == 8 && name != "" && tx != null) { tx.Rollback(name); break; }
                        if (tx != null) TranCount = 1;
                        End(o, type == 7);
                        if (again) Begin(o);
                        break;
                    }
                case 9: if (tx == null) throw new SqlErr(628, "Cannot issue SAVE TRANSACTION when there is no active transaction."); tx.Save(r.BVar()); break;
                default: throw new SqlErr(50000, $"Transaction manager request {type} is not supported.");
            }
            Program.Log($"[{Spid}] transaction request {type}");
            o.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { Error(o, e, null); o.Done(0xFD, 2, 0, 0); }
    }

    void Begin(Out o)
    {
        if (TranCount++ > 0) return;
        tx = Conn().BeginTransaction();
        o.EnvB(8, BitConverter.GetBytes(++txId), Array.Empty<byte>());
    }

    void End(Out o, bool commit)
    {
        if (tx == null)
            throw new SqlErr(commit ? 3902 : 3903, $"The {(commit ? "COMMIT" : "ROLLBACK")} TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (commit && --TranCount > 0) return;
        if (commit) tx.Commit(); else tx.Rollback();
        tx.Dispose(); tx = null; TranCount = 0;
        o.EnvB(commit ? 9 : 10, Array.Empty<byte>(), BitConverter.GetBytes(txId));
    }

    /// <summary>Runs a T-SQL batch (or sp_executesql text); returns false after an error, which ends the batch.</summary>
    bool Exec(string sql, Out o, bool inProc)
    {
        int tok = inProc ? 0xFF : 0xFD;
        List<List<Tok>> stmts;
        try { stmts = Translator.Split(Translator.Lex(sql)); }
        catch (Exception e) { Error(o, e, null); if (!inProc) o.Done(tok, 2, 0, 0); return false; }
        if (stmts.Count == 0) Program.Log($"[{Spid}] (empty batch)");
        if (stmts.Count == 0 && !inProc) o.Done(tok, 0, 0, 0);
        for (int i = 0; i < stmts.Count; i++)
        {
            int more = inProc || i < stmts.Count - 1 ? 1 : 0;
            Stmt st = null;
            try
            {
                Program.Log($"[{Spid}] {Program.Short(sql[stmts[i][0].P..stmts[i][^1].End])}");
                st = Translator.Translate(stmts[i], this);
                if (st.Pg.Count > 0) Program.Log($"[{Spid}]   => {Program.Short(string.Join("; ", st.Pg))}");
                switch (st.Kind)
                {
                    case "SET":
                        if (st.Arg.StartsWith("NOCOUNT ")) nocount = st.Arg.EndsWith(" ON");
                        o.Done(tok, more, 0, 0);
                        break;
                    case "NOP": o.Done(tok, more, 0, 0); break;
                    case "USE": Use(st.Arg, o); o.Done(tok, more, 0, 0); break;
                    case "BEGIN": Begin(o); o.Done(tok, more, 0, 0); break;
                    case "COMMIT": case "ROLLBACK": End(o, st.Kind == "COMMIT"); o.Done(tok, more, 0, 0); break;
                    case "CUSTOM": { long n = st.Custom(this, o); o.Done(tok, more | (n >= 0 ? 0x10 : 0), 0, Math.Max(n, 0)); break; }
                    default: Run(st, o, tok, more); break;
                }
            }
            catch (Exception e)
            {
                Program.Log($"[{Spid}]   !! {e.Message}");
                Error(o, e, st);
                o.Done(tok, inProc ? 3 : 2, 0, 0);
                return false;
            }
        }
        return true;
    }

    void Use(string cat, Out o)
    {
        if (tx != null) throw new SqlErr(3906, "USE is not allowed inside a transaction on this server.");
        Catalog.Ensure(cat);
        Release();
        string old = Db;
        Db = cat;
        o.Env(1, cat, old);
    }

    /// <summary>Runs a translated statement on PostgreSQL and writes its result set and DONE token.</summary>
    void Run(Stmt st, Out o, int tok, int more)
    {
        var c = Conn();
        if (tx != null) tx.Save("tds_stmt");
        try
        {
            List<object[]> rows = null;
            Col[] cols = null;
            long n = 0;
            for (int k = 0; k < st.Pg.Count; k++)
            {
                using var cmd = new NpgsqlCommand(st.Pg[k], c, tx) { CommandTimeout = 0 };
                if (k == st.Pg.Count - 1) foreach (var p in st.Params) cmd.Parameters.Add(Params[p].Npg());
                using var r = cmd.ExecuteReader();
                if (r.FieldCount > 0) (cols, rows) = Results.Read(r);
                r.Close();
                n = r.RecordsAffected;
            }
            if (st.Kind == "INSERT")
                using (var cmd = new NpgsqlCommand("SELECT scope_identity()", c, tx))
                    Identity = cmd.ExecuteScalar() is decimal d ? (long)d : Identity;
            if (st.Kind == "DDL") Catalog.Meta.Clear();
            if (cols != null)
            {
                Results.Describe(cols, c, tx, st.Names);
                var ro = new Out();
                Results.Write(ro, cols, rows);
                ro.M.WriteTo(o.M);
                n = rows.Count;
            }
            if (tx != null) tx.Release("tds_stmt");
            int cmdNo = st.Kind switch { "SELECT" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
            if (cols != null && cmdNo == 0) cmdNo = 0xC1;
            RowCount = cmdNo == 0 ? 0 : n;
            o.Done(tok, more | (cmdNo != 0 && !nocount ? 0x10 : 0), cmdNo, cmdNo == 0 ? 0 : n);
        }
        catch
        {
            if (tx != null) tx.Rollback("tds_stmt");
            throw;
        }
    }

    /// <summary>Writes an ERROR token with SQL Server's number and wording for the common PostgreSQL errors.</summary>
    void Error(Out o, Exception e, Stmt st)
    {
        int num = 50000, cls = 16;
        string msg = e.Message;
        bool term = false;
        if (e is SqlErr se) { num = se.Num; cls = se.Class; }
        else if (e is PostgresException p)
        {
            string O(string x) => st?.Orig(x) ?? x;
            string M(string re) { var m = Regex.Match(p.MessageText, re); return m.Success ? m.Groups[1].Value : ""; }
            string tab = p.TableName, col = p.ColumnName;
            try { tab = Catalog.Declared(Conn(), tx, p.TableName, null); col = Catalog.Declared(Conn(), tx, p.TableName, p.ColumnName); } catch { }
            (num, msg, term) = p.SqlState switch
            {
                "23502" => (515, $"Cannot insert the value NULL into column '{col}', table '{Db}.dbo.{tab}'; column does not allow nulls. {(st?.Kind == "UPDATE" ? "UPDATE" : "INSERT")} fails.", true),
                "23505" => (2627, $"Violation of PRIMARY KEY constraint '{p.ConstraintName}'. Cannot insert duplicate key in object 'dbo.{tab}'.", true),
                "23503" => (547, $"The {st?.Kind} statement conflicted with the FOREIGN KEY constraint \"{p.ConstraintName}\". The conflict occurred in database \"{Db}\", table \"dbo.{tab}\".", true),
                "42P01" when p.MessageText.StartsWith("table") => (3701, $"Cannot drop the table '{O(M("\"(.*?)\""))}', because it does not exist or you do not have permission.", false),
                "42P01" => (208, $"Invalid object name '{O(M("relation \"(.*?)\""))}'.", false),
                "42703" => (207, $"Invalid column name '{O(M("column (?:\\w+\\.)?\"?(\\w+)"))}'.", false),
                "42P07" => (2714, $"There is already an object named '{O(M("\"(.*?)\""))}' in the database.", false),
                "42601" => (102, $"Incorrect syntax near '{M("at or near \"(.*?)\"")}'.", false),
                "23514" when p.ConstraintName?.StartsWith("ck_len_") == true => (8152, "String or binary data would be truncated.", true),
                "22001" => (8152, "String or binary data would be truncated.", true),
                "22007" or "22008" => (241, "Conversion failed when converting date and/or time from character string.", true),
                "22P02" => (245, $"Conversion failed when converting the varchar value '{M(": \"(.*)\"")}' to data type {M("type (\\w+)") switch { "integer" or "numeric" => "int", var x => x }}.", true),
                "22003" => (8115, "Arithmetic overflow error converting expression to data type numeric.", true),
                "22012" => (8134, "Divide by zero error encountered.", true),
                _ => (50000, p.MessageText, false)
            };
        }
        o.Msg(0xAA, num, cls, msg);
        if (term && st?.Kind is "INSERT" or "UPDATE" or "DELETE") o.Msg(0xAB, 3621, 0, "The statement has been terminated.");
    }
}
