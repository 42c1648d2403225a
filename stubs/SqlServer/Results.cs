// Stand-in for Microsoft SQL Server: result sets - PostgreSQL columns as SQL Server types (COLMETADATA, ROW).
using System.Globalization;
using System.Numerics;
using System.Text;
using Npgsql;

namespace SqlServer;

/// <summary>
/// Turns PostgreSQL result columns into SQL Server column metadata and row tokens. Unlike SQL
/// Server, which reports declared types, most type choices here come from the data. Every row is
/// buffered before anything is written, because sizes depend on it. An unknown type becomes
/// nvarchar sized to its longest value. A decimal with no declared precision gets 38, with the
/// largest scale seen in the rows. A nullable column is reported for any column holding a null.
/// Non-Unicode strings are always encoded as code page 1252.
/// </summary>
enum K { I1, I2, I4, I8, Bit, Dec, Money, F4, F8, DT, SDT, Date, Time, DT2, VStr, NStr, PVStr, PNStr, Text, NText, Bin, PBin, Image, Guid }

sealed class Col
{
    public string Name, PgType, Ms, Table;
    public uint Oid;
    public int Attnum, Len, Prec, Scale;
    public bool Null = true, Ident, FromTable;
    public K K;
}

static class Results
{
    public static (Col[], List<object[]>) Read(NpgsqlDataReader r)
    {
        var schema = r.GetColumnSchema();
        var cols = new Col[r.FieldCount];
        for (int i = 0; i < cols.Length; i++)
            cols[i] = new Col { Name = r.GetName(i), PgType = r.GetDataTypeName(i), Oid = schema[i].TableOID, Attnum = schema[i].ColumnAttributeNumber ?? 0 };
        var rows = new List<object[]>();
        while (r.Read())
        {
            var v = new object[cols.Length];
            for (int i = 0; i < v.Length; i++) v[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            rows.Add(v);
        }
        return (cols, rows);
    }

    /// <summary>Chooses each column's SQL Server type and name (table columns keep their declared type and name).</summary>
    public static void Describe(Col[] cols, NpgsqlConnection c, NpgsqlTransaction tx, string[] names)
    {
        foreach (var col in cols)
        {
            if (col.Oid == 0 || Catalog.Columns(c, tx, col.Oid) is not { } m || !m.TryGetValue(col.Attnum, out var cm)) continue;
            col.FromTable = true;
            col.Ms = cm.Ms; col.Null = !cm.NotNull; col.Ident = cm.Ident; col.Table = cm.Table;
            col.Name = cm.Name;
        }
        if (names != null)
        {
            int stars = names.Count(x => x == null), span = cols.Length - (names.Length - stars);
            if (stars == 0 && names.Length == cols.Length || stars == 1 && span >= 0)
                for (int i = 0, j = 0; i < names.Length; i++)
                    if (names[i] == null) j += span; else cols[j++].Name = names[i];
        }
        foreach (var col in cols) if (col.Name == "?column?") col.Name = "";
    }

    static void Map(Col c, List<object[]> rows, int i)
    {
        string t = (c.Ms ?? c.PgType).ToLowerInvariant();
        int p = t.IndexOf('(');
        string b = p < 0 ? t : t[..p].Trim();
        var a = p < 0 ? Array.Empty<string>() : t[(p + 1)..t.IndexOf(')')].Split(',');
        int a1 = a.Length > 0 && int.TryParse(a[0], out var x) ? x : -1, a2 = a.Length > 1 && int.TryParse(a[1], out var y) ? y : 0;
        bool max = a.Length > 0 && a[0] == "max";
        int maxLen() => rows.Count == 0 ? 0 : rows.Max(r => r[i] is byte[] bb ? bb.Length : Convert.ToString(r[i], CultureInfo.InvariantCulture)?.Length ?? 0);
        if (b.StartsWith("timestamp") || b.StartsWith("time ")) b = b.Split(' ')[0];
        (c.K, c.Len) = b switch
        {
            "int" or "integer" => (K.I4, 4),
            "bigint" or "oid" => (K.I8, 8),
            "smallint" => (K.I2, 2),
            "tinyint" => (K.I1, 1),
            "bit" or "boolean" => (K.Bit, 1),
            "money" or "smallmoney" => (K.Money, 8),
            "float" => (a1 is > 0 and <= 24 ? K.F4 : K.F8, a1 is > 0 and <= 24 ? 4 : 8),
            "double precision" => (K.F8, 8),
            "real" => (K.F4, 4),
            "datetime" or "timestamp" or "timestamptz" => (K.DT, 8),
            "smalldatetime" => (K.SDT, 4),
            "datetime2" or "datetimeoffset" => (K.DT2, 8),
            "date" => (K.Date, 3),
            "time" => (K.Time, 5),
            "decimal" or "numeric" => (K.Dec, 17),
            "varchar" or "char" or "character varying" or "character" => max || a1 > 8000 ? (K.PVStr, 0) : a1 > 0 ? (K.VStr, a1) : (K.NStr, 0),
            "nvarchar" or "nchar" or "sysname" => max || a1 > 4000 ? (K.PNStr, 0) : (K.NStr, a1 > 0 ? a1 * 2 : 256),
            "text" when c.Ms != null => (K.Text, 0),
            "ntext" => (K.NText, 0),
            "image" => (K.Image, 0),
            "binary" or "varbinary" or "rowversion" => max ? (K.PBin, 0) : (K.Bin, a1 > 0 ? a1 : 8),
            "bytea" => maxLen() > 8000 ? (K.PBin, 0) : (K.Bin, 8000),
            "uniqueidentifier" or "uuid" => (K.Guid, 16),
            _ => (K.NStr, 0)
        };
        if (c.K == K.NStr && c.Len == 0) { int n = Math.Max(1, maxLen()); (c.K, c.Len) = n > 4000 ? (K.PNStr, 0) : (K.NStr, n * 2); }
        if (c.K == K.Dec)
        {
            (c.Prec, c.Scale) = a1 > 0 ? (a1, a2) : (38, rows.Count == 0 ? 0 : rows.Max(r => r[i] is decimal d ? d.Scale : 0));
            c.Len = 17; // SqlBulkCopy sends back values of this length with a 16-byte mantissa
        }
        if (c.K == K.DT2) c.Scale = a1 is >= 0 and <= 7 ? a1 : 7;
        if (c.K == K.Time) c.Scale = 7;
    }

    public static void Write(Out o, Col[] cols, List<object[]> rows)
    {
        o.B(0x81); o.U16(cols.Length);
        for (int i = 0; i < cols.Length; i++)
        {
            var c = cols[i];
            Map(c, rows, i);
            c.Null |= rows.Any(r => r[i] == null); // NOT NULL columns on the outer side of a join
            o.I32(0);
            o.U16((c.Null ? 1 : 0) | (c.Ident ? 0x10 : 0) | (c.FromTable ? 0x04 : 0x08));
            int fix = c.Null ? 0 : Fixed(c.K);
            if (fix != 0) o.B(fix); // NOT NULL columns use the fixed-length types, as SqlClient expects
            else switch (c.K)
            {
                case K.I1: case K.I2: case K.I4: case K.I8: o.B(0x26); o.B(c.Len); break;
                case K.Bit: o.B(0x68); o.B(1); break;
                case K.F4: case K.F8: o.B(0x6D); o.B(c.Len); break;
                case K.Money: o.B(0x6E); o.B(8); break;
                case K.DT: o.B(0x6F); o.B(8); break;
                case K.SDT: o.B(0x6F); o.B(4); break;
                case K.Dec: o.B(0x6A); o.B(c.Len); o.B(c.Prec); o.B(c.Scale); break;
                case K.Date: o.B(0x28); break;
                case K.Time: o.B(0x29); o.B(c.Scale); break;
                case K.DT2: o.B(0x2A); o.B(c.Scale); break;
                case K.VStr: o.B(0xA7); o.U16(c.Len); o.Bytes(Out.Collation); break;
                case K.PVStr: o.B(0xA7); o.U16(0xFFFF); o.Bytes(Out.Collation); break;
                case K.NStr: o.B(0xE7); o.U16(c.Len); o.Bytes(Out.Collation); break;
                case K.PNStr: o.B(0xE7); o.U16(0xFFFF); o.Bytes(Out.Collation); break;
                case K.Bin: o.B(0xA5); o.U16(c.Len); break;
                case K.PBin: o.B(0xA5); o.U16(0xFFFF); break;
                case K.Guid: o.B(0x24); o.B(16); break;
                default:
                    o.B(c.K == K.Text ? 0x23 : c.K == K.NText ? 0x63 : 0x22);
                    o.I32(int.MaxValue);
                    if (c.K != K.Image) o.Bytes(Out.Collation);
                    o.B(1); o.USVar(c.Table ?? "t");
                    break;
            }
            o.BVar(c.Name);
        }
        foreach (var r in rows)
        {
            o.B(0xD1);
            for (int i = 0; i < cols.Length; i++) Value(o, cols[i], r[i]);
        }
    }

    static readonly DateTime day0 = new(1900, 1, 1);

    static int Fixed(K k) => k switch
    {
        K.I1 => 0x30, K.I2 => 0x34, K.I4 => 0x38, K.I8 => 0x7F, K.Bit => 0x32, K.F4 => 0x3B, K.F8 => 0x3E,
        K.Money => 0x3C, K.DT => 0x3D, K.SDT => 0x3A, _ => 0
    };

    static void Value(Out o, Col c, object v)
    {
        if (v == null)
        {
            switch (c.K)
            {
                case K.VStr: case K.NStr: case K.Bin: o.U16(0xFFFF); break;
                case K.PVStr: case K.PNStr: case K.PBin: o.I64(-1); break;
                default: o.B(0); break;
            }
            return;
        }
        bool fx = !c.Null && Fixed(c.K) != 0;
        void L(int n) { if (!fx) o.B(n); }
        if (v is DateOnly dd) v = dd.ToDateTime(TimeOnly.MinValue);
        if (v is TimeOnly to) v = to.ToTimeSpan();
        switch (c.K)
        {
            case K.I1: L(1); o.B(Convert.ToByte(v)); break;
            case K.I2: L(2); o.U16(Convert.ToInt16(v)); break;
            case K.I4: L(4); o.I32(Convert.ToInt32(v)); break;
            case K.I8: L(8); o.I64(Convert.ToInt64(v)); break;
            case K.Bit: L(1); o.B(v is bool bo ? (bo ? 1 : 0) : Convert.ToInt64(v) != 0 ? 1 : 0); break;
            case K.F4: L(4); o.Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); break;
            case K.F8: L(8); o.Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
            case K.Money:
                {
                    long m = (long)Math.Round(Convert.ToDecimal(v) * 10000m);
                    L(8); o.I32((int)(m >> 32)); o.I32((int)m);
                    break;
                }
            case K.DT:
                {
                    var d = (DateTime)v;
                    long t = (long)Math.Round(d.TimeOfDay.Ticks * 3 / 100000.0);
                    int days = (d.Date - day0).Days;
                    if (t >= 25920000) { t = 0; days++; }
                    L(8); o.I32(days); o.I32((int)t);
                    break;
                }
            case K.SDT:
                {
                    var d = (DateTime)v;
                    L(4); o.U16((d.Date - day0).Days); o.U16((int)d.TimeOfDay.TotalMinutes);
                    break;
                }
            case K.Date: o.B(3); Le(o, (((DateTime)v).Date - DateTime.MinValue).Days, 3); break;
            case K.Time: o.B(5); Le(o, ((TimeSpan)v).Ticks, 5); break;
            case K.DT2:
                {
                    var d = (DateTime)v;
                    int n = c.Scale <= 2 ? 3 : c.Scale <= 4 ? 4 : 5;
                    o.B(n + 3); Le(o, d.TimeOfDay.Ticks / (long)Math.Pow(10, 7 - c.Scale), n); Le(o, (d.Date - DateTime.MinValue).Days, 3);
                    break;
                }
            case K.Dec:
                {
                    var d = Math.Round(Convert.ToDecimal(v), Math.Min(c.Scale, 28));
                    var m = BigInteger.Parse(Math.Abs(d).ToString("F" + c.Scale, CultureInfo.InvariantCulture).Replace(".", ""));
                    var b = new byte[c.Len - 1];
                    m.ToByteArray(true).CopyTo(b, 0);
                    o.B(c.Len); o.B(d < 0 ? 0 : 1); o.Bytes(b);
                    break;
                }
            case K.VStr: case K.NStr: case K.PVStr: case K.PNStr: case K.Text: case K.NText:
                {
                    string s = v is string str ? str : Convert.ToString(v, CultureInfo.InvariantCulture);
                    var b = (c.K is K.VStr or K.PVStr or K.Text ? Out.Cp1252 : Encoding.Unicode).GetBytes(s);
                    Bytes(o, c, b);
                    break;
                }
            case K.Guid: o.B(16); o.Bytes(((Guid)v).ToByteArray()); break;
            default: Bytes(o, c, (byte[])v); break;
        }
    }

    static void Bytes(Out o, Col c, byte[] b)
    {
        switch (c.K)
        {
            case K.VStr: case K.NStr: case K.Bin: o.U16(b.Length); break;
            case K.PVStr: case K.PNStr: case K.PBin:
                o.I64(b.Length);
                if (b.Length > 0) o.I32(b.Length);
                o.Bytes(b); o.I32(0);
                return;
            default: o.B(16); o.Bytes(new byte[24]); o.I32(b.Length); break; // text pointer, timestamp, length
        }
        o.Bytes(b);
    }

    static void Le(Out o, long v, int n) { for (int i = 0; i < n; i++, v >>= 8) o.B((int)(v & 0xFF)); }
}
