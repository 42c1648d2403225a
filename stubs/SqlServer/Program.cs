// Stand-in for Microsoft SQL Server (the VALNOTEC server): listens on 127.0.0.1, speaks TDS to SqlClient
// and runs each statement on PostgreSQL through Npgsql.
// Usage: SqlServer <port> <npgsql connection string> [path of db/valnotec.sql]
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServer;

/// <summary>
/// Serves each accepted client on its own background thread with a session id counting up from 51;
/// a missing argument or unparsable port ends the program before it listens.
/// </summary>
static class Program
{
    public static string PgConn, SchemaFile;
    static readonly object logLock = new();

    static int Main(string[] a)
    {
        if (a.Length < 2) { Console.Error.WriteLine("usage: SqlServer <port> <npgsql connection string> [valnotec.sql]"); return 2; }
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        PgConn = a[1];
        SchemaFile = a.Length > 2 ? Path.GetFullPath(a[2]) : FindSchema();
        var l = new TcpListener(IPAddress.Loopback, int.Parse(a[0]));
        l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        l.Start();
        Log($"SQL Server stand-in listening on 127.0.0.1:{a[0]}, schema {SchemaFile ?? "(none)"}");
        int spid = 50;
        while (true)
        {
            var c = l.AcceptTcpClient();
            c.NoDelay = true;
            var s = new Session(c, Interlocked.Increment(ref spid));
            new Thread(s.Run) { IsBackground = true }.Start();
        }
    }

    static string FindSchema()
    {
        foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                var f = Path.Combine(d.FullName, "db", "valnotec.sql");
                if (File.Exists(f)) return f;
            }
        return null;
    }

    public static void Log(string s)
    {
        lock (logLock) Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + s);
    }

    public static string Short(string s, int n = 400)
    {
        s = s.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ");
        return s.Length > n ? s[..n] + "..." : s;
    }
}
