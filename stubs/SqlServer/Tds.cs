// Stand-in for Microsoft SQL Server: TDS packets, token writer and request reader ([MS-TDS]).
using System.Numerics;
using System.Text;
using NpgsqlTypes;

namespace SqlServer;

/// <summary>Packet layer: reads whole messages, sends a message split into packets.</summary>
sealed class TdsIO
{
    readonly Stream s;
    readonly int spid;
    public int PacketSize = 4096;
    public byte Type, Status;

    public TdsIO(Stream s, int spid) { this.s = s; this.spid = spid; }

    public byte[] Read()
    {
        var ms = new MemoryStream();
        var h = new byte[8];
        for (bool first = true; ; first = false)
        {
            if (!Fill(h)) return null;
            if (first) { Type = h[0]; Status = h[1]; }
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(body)) return null;
            ms.Write(body);
            if ((h[1] & 1) != 0) return ms.ToArray();
        }
    }

    bool Fill(byte[] b)
    {
        for (int n = 0, k; n < b.Length; n += k)
            if ((k = s.Read(b, n, b.Length - n)) <= 0) return false;
        return true;
    }

    public void Send(Out o, byte type = 4)
    {
        var d = o.M.ToArray();
        int max = PacketSize - 8, pos = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, d.Length - pos);
            bool last = pos + n >= d.Length;
            var p = new byte[n + 8];
            p[0] = type; p[1] = (byte)(last ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
            p[4] = (byte)(spid >> 8); p[5] = (byte)spid; p[6] = id++;
            Array.Copy(d, pos, p, 8, n);
            s.Write(p);
            pos += n;
        } while (pos < d.Length);
        s.Flush();
    }
}

/// <summary>Little-endian token stream builder.</summary>
sealed class Out
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    public static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);
    public readonly MemoryStream M = new();

    public void B(int v) => M.WriteByte((byte)v);
    public void U16(int v) { B(v); B(v >> 8); }
    public void I32(int v) => M.Write(BitConverter.GetBytes(v));
    public void I64(long v) => M.Write(BitConverter.GetBytes(v));
    public void Bytes(byte[] b) => M.Write(b);
    public void BVar(string s) { B(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void USVar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    void Token(int tok, Out b) { B(tok); U16((int)b.M.Length); b.M.WriteTo(M); }

    public void Env(int type, string nv, string ov) { var b = new Out(); b.B(type); b.BVar(nv); b.BVar(ov); Token(0xE3, b); }

    public void EnvB(int type, byte[] nv, byte[] ov)
    {
        var b = new Out(); b.B(type); b.B(nv.Length); b.Bytes(nv); b.B(ov.Length); b.Bytes(ov); Token(0xE3, b);
    }

    /// <summary>DONE 0xFD, DONEPROC 0xFE, DONEINPROC 0xFF. Status: 1 more, 2 error, 0x10 count, 0x20 attention.</summary>
    public void Done(int tok, int status, int cmd, long n) { B(tok); U16(status); U16(cmd); I64(n); }

    /// <summary>ERROR 0xAA or INFO 0xAB.</summary>
    public void Msg(int tok, int num, int cls, string msg, int state = 1)
    {
        // The procedure name is always empty and the line number always 1, whereas SQL Server
        // reports the procedure and the line in the batch where the error arose.
        var b = new Out(); b.I32(num); b.B(state); b.B(cls); b.USVar(msg); b.BVar(Environment.MachineName); b.BVar(""); b.I32(1);
        Token(tok, b);
    }

    public void LoginAck()
    {
        var b = new Out();
        // The same TDS version is acknowledged whatever version the client's login asked for,
        // while SQL Server answers with a version both sides support.
        b.B(1); b.Bytes(new byte[] { 0x73, 0x0B, 0x00, 0x03 }); // TDS 7.3B (SQL Server 2008)
        b.BVar("Microsoft SQL Server");
        b.Bytes(new byte[] { 10, 0, 0x06, 0x40 }); // 10.0.1600
        Token(0xAD, b);
    }

    public static byte[] Prelogin()
    {
        // VERSION, ENCRYPTION (ENCRYPT_NOT_SUP), INSTOPT, MARS
        return new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
                            10, 0, 0x06, 0x40, 0, 0, 2, 0, 0 };
    }
}

/// <summary>Reader over a request message.</summary>
sealed class Rd
{
    readonly byte[] d;
    public int Pos;
    public Rd(byte[] d, int pos) { this.d = d; Pos = pos; }
    public bool End => Pos >= d.Length;
    public byte Peek => d[Pos];
    public byte U8() => d[Pos++];
    public int U16() { Pos += 2; return d[Pos - 2] | d[Pos - 1] << 8; }
    public int I32() { Pos += 4; return BitConverter.ToInt32(d, Pos - 4); }
    public long I64() { Pos += 8; return BitConverter.ToInt64(d, Pos - 8); }
    public byte[] Get(int n) { var b = d[Pos..(Pos + n)]; Pos += n; return b; }
    public string Ucs(int chars) => Encoding.Unicode.GetString(Get(chars * 2));
    public string BVar() => Ucs(U8());

    public byte[] Plp()
    {
        if ((ulong)I64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Get(n));
        return ms.ToArray();
    }
}

/// <summary>An RPC parameter: its name and value as PostgreSQL gets it.</summary>
sealed class Param
{
    public string Name;
    public object Value;
    public NpgsqlDbType Type;
    public bool Output;

    public Npgsql.NpgsqlParameter Npg() => new() { Value = Value ?? DBNull.Value, NpgsqlDbType = Type };

    public static Param Read(Rd r)
    {
        var p = new Param { Name = r.BVar() };
        p.Output = (r.U8() & 1) != 0;
        int ty = r.U8(), scale = 0, fix = -1;
        bool plp = false, uni = false;
        switch (ty)
        {
            case 0x30: case 0x32: fix = 1; break;                       // INT1, BIT
            case 0x34: fix = 2; break;                                  // INT2
            case 0x38: case 0x3A: case 0x3B: case 0x7A: fix = 4; break; // INT4, DATETIM4, FLT4, MONEY4
            case 0x3C: case 0x3D: case 0x3E: case 0x7F: fix = 8; break; // MONEY, DATETIME, FLT8, INT8
            case 0x1F: fix = 0; break;                                  // NULL
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: r.U8(); break;
            case 0x6A: case 0x6C: r.U8(); r.U8(); scale = r.U8(); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: scale = r.U8(); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: plp = r.U16() == 0xFFFF; r.Get(5); break;
            case 0xA5: case 0xAD: plp = r.U16() == 0xFFFF; break;
            case 0x23: case 0x63: r.I32(); r.Get(5); break;
            case 0x22: r.I32(); break;
            case 0xF1: plp = true; if (r.U8() == 1) { r.BVar(); r.BVar(); r.Ucs(r.U16()); } break;
            default: throw new SqlErr(8009, $"The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter \"{p.Name}\": data type 0x{ty:X2} is unknown.");
        }
        byte[] v;
        if (fix >= 0) v = r.Get(fix);
        else if (plp) v = r.Plp();
        else if (ty is 0xA7 or 0xAF or 0xE7 or 0xEF or 0xA5 or 0xAD) { int n = r.U16(); v = n == 0xFFFF ? null : r.Get(n); }
        else if (ty is 0x23 or 0x63 or 0x22) { int n = r.I32(); v = n == -1 ? null : r.Get(n); }
        else { int n = r.U8(); v = n == 0 ? null : r.Get(n); }
        uni = ty is 0xE7 or 0xEF or 0x63 or 0xF1;
        p.Decode(ty, v, scale, uni);
        return p;
    }

    void Decode(int ty, byte[] v, int scale, bool uni)
    {
        static DateTime D0(byte[] b, int at) => DateTime.MinValue.AddDays(b[at] | b[at + 1] << 8 | b[at + 2] << 16);
        static long Time(byte[] b, int n, int scale)
        {
            long t = 0;
            for (int i = n - 1; i >= 0; i--) t = t << 8 | b[i];
            for (; scale < 7; scale++) t *= 10;
            return t;
        }
        switch (ty)
        {
            case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                Type = v?.Length switch { 8 => NpgsqlDbType.Bigint, 4 => NpgsqlDbType.Integer, null => NpgsqlDbType.Integer, _ => NpgsqlDbType.Smallint };
                Value = v?.Length switch { null => null, 1 => (short)v[0], 2 => BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) };
                break;
            case 0x32: case 0x68: // bit is stored as smallint
                Type = NpgsqlDbType.Integer; Value = v == null ? null : v[0] != 0 ? 1 : 0; break;
            case 0x3B: case 0x3E: case 0x6D:
                Type = v?.Length == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double;
                Value = v == null ? null : v.Length == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v); break;
            case 0x3C: case 0x7A: case 0x6E:
                Type = NpgsqlDbType.Numeric;
                Value = v == null ? null : v.Length == 4 ? BitConverter.ToInt32(v) / 10000m
                    : ((long)BitConverter.ToInt32(v, 0) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m;
                break;
            case 0x3A: case 0x3D: case 0x6F:
                Type = NpgsqlDbType.Timestamp;
                if (v == null) break;
                Value = v.Length == 4
                    ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(v, 4) * 10000000.0 / 300));
                break;
            case 0x6A: case 0x6C:
                Type = NpgsqlDbType.Numeric;
                if (v == null) break;
                var m = new BigInteger(v.AsSpan(1), true);
                Value = (decimal)m / (decimal)BigInteger.Pow(10, scale) * (v[0] == 0 ? -1 : 1);
                break;
            case 0x28: Type = NpgsqlDbType.Date; Value = v == null ? null : D0(v, 0); break;
            case 0x29: Type = NpgsqlDbType.Time; Value = v == null ? null : new TimeSpan(Time(v, v.Length, scale)); break;
            case 0x2A: Type = NpgsqlDbType.Timestamp; Value = v == null ? null : D0(v, v.Length - 3).AddTicks(Time(v, v.Length - 3, scale)); break;
            case 0x2B:
                Type = NpgsqlDbType.TimestampTz;
                // Only the UTC date and time are kept and the trailing offset bytes are ignored,
                // so the value loses the offset that a SQL Server datetimeoffset keeps.
                if (v != null) Value = DateTime.SpecifyKind(D0(v, v.Length - 5).AddTicks(Time(v, v.Length - 5, scale)), DateTimeKind.Utc);
                break;
            case 0x24: Type = NpgsqlDbType.Uuid; Value = v == null ? null : new Guid(v); break;
            case 0xA5: case 0xAD: case 0x22: Type = NpgsqlDbType.Bytea; Value = v; break;
            case 0x1F: Type = NpgsqlDbType.Unknown; break;
            default: // character data: sent untyped so PostgreSQL converts it as SQL Server would a string
                Type = NpgsqlDbType.Unknown;
                // Non-Unicode strings are always decoded as code page 1252, since the collation
                // sent with the parameter was skipped while reading it; SQL Server decodes them by
                // that collation's code page.
                Value = v == null ? null : (uni ? Encoding.Unicode : Out.Cp1252).GetString(v);
                break;
        }
    }
}

/// <summary>An error to report with a SQL Server error number.</summary>
sealed class SqlErr : Exception
{
    public readonly int Num, Class;
    public SqlErr(int num, string msg, int cls = 16) : base(msg) { Num = num; Class = cls; }
}
