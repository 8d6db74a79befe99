// Stand-in for SQL Server used for running and testing the program on Linux (SQLite storage).
// Program.cs: listens on 127.0.0.1:--port, keeps each database as one SQLite file in --data, and holds the
// functions that SQLite lacks (T-SQL's '+', CONVERT with a date style).
//   dotnet run --project stubs/SqlServer -- --port 14330 --data <folder>
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;
using SqlServerStandIn;

int port = 14330;
string data = null;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--data") data = args[i + 1];
}
if (data == null)
{
    Console.Error.WriteLine("usage: SqlServer --port N --data DIR");
    return 2;
}
data = Path.GetFullPath(data);
Directory.CreateDirectory(data);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, databases in {data}");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() =>
    {
        using var session = new Session(data);
        try { using (client) session.Run(client.GetStream()); }
        catch (Exception e) when (e is IOException or SocketException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
    }) { IsBackground = true }.Start();
}

namespace SqlServerStandIn
{
    static class Dates
    {
        static readonly string[] Formats =
        [
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd",
            "d-M-yyyy", "d/M/yyyy", "d.M.yyyy", "d-M-yyyy H:mm:ss", "d/M/yyyy H:mm:ss", "d/M/yyyy h:mm:ss tt",
        ];

        // Text as SQL Server reads it into a datetime (ISO, or day first as in a Spanish login).
        public static DateTime? Parse(string s) =>
            DateTime.TryParseExact(s.Trim(), Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

        // CONVERT(VARCHAR, date, 105): the only style the program asks for.
        public static string Format(DateTime d, int style) => style == 105
            ? d.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture)
            : throw new NotSupportedException($"The stand-in converts dates with style 105 only, not {style}.");
    }

    static class Functions
    {
        public static void Register(SqliteConnection db)
        {
            db.CreateFunction<object, object, object>("tsql_add", Add, isDeterministic: true);
            db.CreateFunction<object, object, object>("tsql_datestr", (v, style) =>
                Null(v) ? null : v is string s && Dates.Parse(s) is { } d ? Dates.Format(d, Convert.ToInt32(style)) : Tokens.Text(v), isDeterministic: true);
        }

        static bool Null(object v) => v is null or DBNull;

        // T-SQL '+': strings join, numbers add, and a string beside a number is read as a number.
        static object Add(object a, object b)
        {
            if (Null(a) || Null(b)) return null;
            if (a is string x && b is string y) return x + y;
            var (p, q) = (Number(a), Number(b));
            return p is long l && q is long m ? (object)(l + m) : Convert.ToDouble(p) + Convert.ToDouble(q);
        }

        static object Number(object v)
        {
            if (v is long or double) return v;
            var s = Tokens.Text(v).Trim();
            if (s.Length == 0) return 0L;
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return l;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            throw new InvalidCastException($"Conversion failed when converting the varchar value '{s}' to data type int.");
        }
    }
}
