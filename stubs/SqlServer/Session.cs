// Stand-in for SQL Server used for running and testing the program on Linux (SQLite storage).
// Session.cs: one client connection: login, the database in use (one SQLite file each), and the batches it
// sends, whose control flow (IF/ELSE, BEGIN/END, DECLARE, SET, USE, CREATE DATABASE) runs here while every
// other statement runs in SQLite as Translator spells it.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

sealed class Session(string dataDir) : IDisposable
{
    static readonly string[] SystemDatabases = ["master", "tempdb", "model", "msdb"];
    string loginDatabase, database;
    SqliteConnection db;
    Tokens reply;
    (ushort Status, long Count)? pending;
    int line;

    public long RowCount;
    public readonly Dictionary<string, object> Variables = new(StringComparer.OrdinalIgnoreCase);

    public void Run(Stream stream)
    {
        var tds = new TdsStream(stream);
        while (tds.Read() is { } message)
        {
            reply = new Tokens();
            pending = null;
            switch (message.Type)
            {
                case 0x12:
                    tds.Write(Tokens.PreloginReply());
                    continue;
                case 0x10:
                    var (name, packetSize) = Tokens.ParseLogin(message.Data);
                    try
                    {
                        // A login naming a database that does not exist creates an empty file for
                        // it and succeeds, unlike SQL Server, which refuses the login.
                        loginDatabase = Use(name.Length == 0 ? "master" : name, login: true);
                        reply.EnvCollation();
                        reply.EnvChange(4, packetSize.ToString(), "4096");
                        reply.LoginAck();
                        reply.Done(0, 0);
                        tds.Write(reply.ToArray());
                        tds.PacketSize = packetSize;
                    }
                    catch (TsqlError e)
                    {
                        reply.Error(e.Number, e.Message, 1);
                        reply.Done(0x02, 0);
                        tds.Write(reply.ToArray());
                    }
                    continue;
                case 0x01:
                    // A pooled connection's reset: back to the login's database, without the #temp tables.
                    if ((message.Status & 0x08) != 0) Use(loginDatabase, login: true);
                    var headers = BitConverter.ToInt32(message.Data, 0);
                    Batch(Encoding.Unicode.GetString(message.Data, headers, message.Data.Length - headers));
                    break;
                case 0x06:
                    reply.Done(0x20, 0);
                    tds.Write(reply.ToArray());
                    continue;
                // Any other TDS message type, such as an RPC call or a transaction manager
                // request, gets error 50000 here, whereas SQL Server carries it out.
                default:
                    reply.Error(50000, $"The stand-in does not take TDS messages of type 0x{message.Type:X2} (RPC, transactions).", 1);
                    pending = (0x02, 0);
                    break;
            }
            if (pending == null) reply.Done(0, 0);
            else reply.Done(pending.Value.Status, pending.Value.Count);
            tds.Write(reply.ToArray());
        }
    }

    public void Dispose() => db?.Dispose();

    // The databases: the data folder's files and the system ones (master's file is made on first use).
    public List<string> Databases()
    {
        var files = Directory.GetFiles(dataDir, "*.db").Select(Path.GetFileNameWithoutExtension);
        return SystemDatabases.Concat(files).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    string FileOf(string name)
    {
        if (!Regex.IsMatch(name, @"^[\w\- ]+$")) throw new TsqlError(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        return Directory.GetFiles(dataDir, "*.db").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase))
            ?? Path.Combine(dataDir, name + ".db");
    }

    // USE, and the login's database: a login to a database that is not there yet makes its file.
    string Use(string name, bool login = false)
    {
        var file = FileOf(name);
        if (!login && !File.Exists(file) && !SystemDatabases.Contains(name, StringComparer.OrdinalIgnoreCase))
            throw new TsqlError(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        var before = database ?? "master";
        db?.Dispose();
        db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
        db.Open();
        Functions.Register(db);
        database = Path.GetFileNameWithoutExtension(file);
        reply.EnvChange(1, database, before);
        return database;
    }

    void Batch(string sql)
    {
        Variables.Clear();
        RowCount = 0;
        line = 1;
        var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out var errors);
        if (errors.Count > 0) { Fail(102, errors[0].Message, errors[0].Line); return; }
        Sql("BEGIN IMMEDIATE");
        try
        {
            foreach (var statement in script.Batches.SelectMany(b => b.Statements)) Exec(statement);
            Sql("COMMIT");
        }
        catch (Exception e) when (e is TsqlError or SqliteException)
        {
            try { Sql("COMMIT"); } catch (SqliteException) { }
            if (e is TsqlError t) Fail(t.Number, t.Message, line);
            else Fail(SqliteError((SqliteException)e, out var text), text, line);
        }
    }

    /// <summary>
    /// Only missing tables, missing columns and duplicate tables get SQL Server's error numbers
    /// (208, 207, 2714); every other SQLite failure is reported as 50000 with SQLite's text.
    /// </summary>
    static int SqliteError(SqliteException e, out string text)
    {
        var m = Regex.Match(e.Message, @"^SQLite Error \d+: '(.*)'\.?$", RegexOptions.Singleline);
        text = m.Success ? m.Groups[1].Value : e.Message;
        if ((m = Regex.Match(text, @"^no such table: (?:main\.|temp\.)?(.+)$")).Success) { text = $"Invalid object name '{m.Groups[1].Value}'."; return 208; }
        if ((m = Regex.Match(text, @"^no such column: (.+)$")).Success) { text = $"Invalid column name '{m.Groups[1].Value}'."; return 207; }
        if ((m = Regex.Match(text, @"^table ""?(.+?)""? already exists$")).Success) { text = $"There is already an object named '{m.Groups[1].Value}' in the database."; return 2714; }
        return 50000;
    }

    void Fail(int number, string message, int atLine)
    {
        Flush();
        reply.Error(number, message, atLine);
        pending = (0x02, 0);
    }

    // A DONE is written once it is known whether more follows.
    void Done(long count) { Flush(); pending = (0x10, count); }
    void Flush()
    {
        if (pending is { } p) reply.Done((ushort)(p.Status | 0x01), p.Count);
        pending = null;
    }

    void Exec(TSqlStatement statement)
    {
        line = statement.StartLine;
        var tr = new Translator(statement, this);
        switch (statement)
        {
            case BeginEndBlockStatement block:
                foreach (var s in block.StatementList.Statements) Exec(s);
                break;
            case IfStatement s:
                if (Scalar($"CASE WHEN {tr.Emit(s.Predicate)} THEN 1 ELSE 0 END") is 1L) Exec(s.ThenStatement);
                else if (s.ElseStatement != null) Exec(s.ElseStatement);
                break;
            case DeclareVariableStatement s:
                foreach (var d in s.Declarations)
                    Variables[d.VariableName.Value.ToUpperInvariant()] = d.Value == null ? null : Typed(Scalar(tr.Emit(d.Value)), d.DataType);
                break;
            case SetVariableStatement s:
                var name = s.Variable.Name.ToUpperInvariant();
                if (!Variables.ContainsKey(name)) throw new TsqlError(137, $"Must declare the scalar variable \"{s.Variable.Name}\".");
                Variables[name] = Scalar(tr.Emit(s.Expression));
                break;
            case UseStatement s:
                Sql("COMMIT");
                Use(s.DatabaseName.Value);
                Sql("BEGIN IMMEDIATE");
                RowCount = 0;
                break;
            case CreateDatabaseStatement s:
                var file = FileOf(s.DatabaseName.Value);
                if (File.Exists(file) || SystemDatabases.Contains(s.DatabaseName.Value, StringComparer.OrdinalIgnoreCase))
                    throw new TsqlError(1801, $"Database '{s.DatabaseName.Value}' already exists. Choose a different database name.");
                File.WriteAllBytes(file, []);
                break;
            // PRINT returns no message and SET options such as NOCOUNT change nothing, whereas SQL
            // Server sends PRINT's text as an informational message and, with NOCOUNT ON, omits
            // row counts.
            case SetOnOffStatement or PrintStatement:
                break;
            case CreateTableStatement s:
                Run(tr.CreateTable(s), statement, null);
                break;
            case SelectStatement or InsertStatement or UpdateStatement or DeleteStatement or DropTableStatement or TruncateTableStatement:
                Run(tr.Statement(statement, out var into), statement, into);
                break;
            // Any statement not listed above, such as EXEC or CREATE PROCEDURE, fails with error
            // 50000 instead of running as in SQL Server.
            default:
                throw new TsqlError(50000, $"The stand-in does not run {statement.GetType().Name}.");
        }
    }

    static object Typed(object value, DataTypeReference type)
    {
        if (value == null) return null;
        var name = type.Name.BaseIdentifier.Value.ToLowerInvariant();
        if (name.Contains("int") || name == "bit") return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        if (name is "float" or "real" or "decimal" or "numeric" or "money") return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        if (name.Contains("char") || name.Contains("text")) return Tokens.Text(value);
        return value;
    }

    SqliteCommand Command(string sql)
    {
        var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in Variables)
            if (sql.Contains(name)) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return cmd;
    }

    void Sql(string sql) { using var cmd = Command(sql); cmd.ExecuteNonQuery(); }

    object Scalar(string expression)
    {
        using var cmd = Command("SELECT " + expression);
        var value = cmd.ExecuteScalar();
        return value is DBNull ? null : value;
    }

    void Run(string sql, TSqlStatement statement, string into)
    {
        List<object[]> rows = new();
        List<Column> columns;
        using (var cmd = Command(sql))
        using (var r = cmd.ExecuteReader())
        {
            if (r.FieldCount == 0)
            {
                bool counts = statement is InsertStatement or UpdateStatement or DeleteStatement;
                RowCount = counts ? r.RecordsAffected : 0;
                if (counts) Done(RowCount);
                if (into == null) return;
                columns = null;
            }
            else
            {
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
                columns = Columns(r, rows);
            }
        }
        if (into != null)
        {
            RowCount = (long)Scalar($"count(*) FROM {Translator.Quote(into)}");
            Done(RowCount);
            return;
        }
        Flush();
        reply.ColMetadata(columns);
        foreach (var row in rows) reply.Row(columns, row);
        RowCount = rows.Count;
        Done(rows.Count);
    }

    // Each column's type: the declared one (of the table column it comes from) where the stored values fit it,
    // else what the values hold.
    List<Column> Columns(SqliteDataReader r, List<object[]> rows)
    {
        // Result column types come from the stored values, so an expression column of an empty
        // result is reported as nvarchar, while SQL Server takes each column's type from the query
        // itself whatever rows come back.
        var schema = r.GetSchemaTable();
        var result = new List<Column>();
        for (int i = 0; i < r.FieldCount; i++)
        {
            var values = rows.Select(x => x[i]).Where(v => v is not DBNull).ToList();
            var info = schema.Rows[i];
            var declared = info["BaseTableName"] is string t && info["BaseColumnName"] is string b ? DeclaredType(t, b) : "";
            bool numbers = values.All(v => v is long or double), integers = values.All(v => v is long);
            var c = new Column { Name = r.GetName(i), Kind = Kind.NVarChar };
            if (declared.Contains("char") || declared.Contains("text")) c.Kind = Kind.NVarChar;
            else if (declared == "bit" && values.All(v => v is 0L or 1L)) c.Kind = Kind.Bit;
            else if ((declared.Contains("date") || declared.Contains("time")) && values.All(v => v is string s && Dates.Parse(s) != null)) c.Kind = Kind.DateTime;
            else if (Regex.Match(declared, @"^(decimal|numeric|money|smallmoney)(?:\(\s*\d+\s*(?:,\s*(\d+)\s*)?\))?$") is { Success: true } m && numbers)
                (c.Kind, c.Scale) = (Kind.Decimal, m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : m.Groups[1].Value.EndsWith("money") ? 4 : 0);
            else if ((declared.Contains("float") || declared.Contains("real") || declared.Contains("double")) && numbers) c.Kind = Kind.Float;
            else if (values.Count > 0 && integers) c.Kind = declared == "bigint" || values.Any(v => (long)v is > int.MaxValue or < int.MinValue) ? Kind.BigInt : Kind.Int;
            else if (values.Count > 0 && numbers) c.Kind = Kind.Float;
            else if (declared.Contains("int")) c.Kind = Kind.Int;
            else if (declared == "" && values.Count > 0 && values.All(v => v is string s && Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$")))
                c.Kind = Kind.DateTime;  // GETDATE() and CONVERT(datetime, …) as the stand-in stores them
            if (c.Kind == Kind.NVarChar && values.Any(v => Tokens.Text(v).Length > 4000)) c.Kind = Kind.NVarCharMax;
            result.Add(c);
        }
        return result;
    }

    string DeclaredType(string table, string column)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = "SELECT type FROM pragma_table_info(@t) WHERE name = @c";
        cmd.Parameters.AddWithValue("@t", table);
        cmd.Parameters.AddWithValue("@c", column);
        return (cmd.ExecuteScalar() as string ?? "").ToLowerInvariant().Replace(" ", "");
    }
}
