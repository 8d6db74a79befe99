// Stand-in for SQL Server used for running and testing the program on Linux (SQLite storage).
// Translator.cs: spells one T-SQL statement (parsed by ScriptDom) the way SQLite reads it. The statement's own
// tokens are copied, except for the fragments that SQLite spells differently, which are rewritten from the tree.
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>
/// Translation runs in two steps: the constructor walks the parsed statement with a visitor and
/// records, by first token, each fragment SQLite spells differently (names, table references,
/// CONVERT, CAST, '+', some functions, aliased or outer select columns), outermost first. EmitRange
/// then copies tokens from ScriptTokenStream, swapping in Rewrite's text for a recorded fragment
/// that ends within range and is not already being rewritten, which lets Rewrite call Emit on that
/// fragment's children without looping. Statement and CreateTable are the entry points, and
/// unsupported T-SQL raises TsqlError with a SQL Server error number.
/// </summary>
sealed class TsqlError(int number, string message) : Exception(message)
{
    public int Number { get; } = number;
}

sealed class Translator
{
    /// <summary>
    /// object_id here is the object's name, not the integer SQL Server gives, and type only takes
    /// 'U' or 'V'.
    /// </summary>
    const string Objects = "(SELECT name, name AS object_id, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type, " +
        "CASE type WHEN 'table' THEN 'USER_TABLE' ELSE 'VIEW' END AS type_desc FROM sqlite_master " +
        "WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%')";
    static readonly HashSet<string> Functions = new(StringComparer.OrdinalIgnoreCase)
        { "GETDATE", "ISNULL", "OBJECT_ID" };

    readonly IList<TSqlParserToken> tokens;
    readonly Session session;
    readonly Dictionary<int, List<TSqlFragment>> special = new();
    readonly HashSet<TSqlFragment> active = new(), topColumns = new();
    readonly HashSet<int> skip = new();

    public Translator(TSqlStatement statement, Session session)
    {
        tokens = statement.ScriptTokenStream;
        this.session = session;
        if (statement is SelectStatement { Into: null } select)
        {
            var query = select.QueryExpression;
            while (query is BinaryQueryExpression bq) query = bq.FirstQueryExpression;
            while (query is QueryParenthesisExpression qp) query = qp.QueryExpression;
            if (query is QuerySpecification qs) topColumns.UnionWith(qs.SelectElements.OfType<SelectScalarExpression>());
        }
        statement.Accept(new Collector(f =>
        {
            if (!IsSpecial(f)) return;
            if (!special.TryGetValue(f.FirstTokenIndex, out var list)) special[f.FirstTokenIndex] = list = new();
            list.Add(f);
        }));
        // Outer fragments first where several start at one token (the visitor met the outer one first).
        foreach (var key in special.Keys.ToList()) special[key] = special[key].OrderByDescending(x => x.LastTokenIndex).ToList();
    }

    sealed class Collector(Action<TSqlFragment> found) : TSqlFragmentVisitor
    {
        public override void Visit(TSqlFragment node) => found(node);
    }

    bool IsSpecial(TSqlFragment f) => f switch
    {
        SchemaObjectName or NamedTableReference or ConvertCall or CastCall => true,
        FunctionCall fc => Functions.Contains(fc.FunctionName.Value),
        BinaryExpression be => be.BinaryExpressionType == BinaryExpressionType.Add,
        SelectScalarExpression se => se.ColumnName != null || topColumns.Contains(se),
        _ => false,
    };

    public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    static string Literal(string s) => "'" + s.Replace("'", "''") + "'";

    public string Emit(TSqlFragment f) => f == null ? "" : EmitRange(f.FirstTokenIndex, f.LastTokenIndex);

    string EmitRange(int from, int to)
    {
        var sb = new System.Text.StringBuilder();
        for (int i = from; i <= to; i++)
        {
            if (skip.Contains(i)) continue;
            if (special.TryGetValue(i, out var list))
            {
                var f = list.FirstOrDefault(x => x.LastTokenIndex <= to && !active.Contains(x));
                if (f != null)
                {
                    active.Add(f);
                    try { sb.Append(' ').Append(Rewrite(f)).Append(' '); }
                    finally { active.Remove(f); }
                    i = f.LastTokenIndex;
                    continue;
                }
            }
            var t = tokens[i];
            switch (t.TokenType)
            {
                case TSqlTokenType.SingleLineComment or TSqlTokenType.MultilineComment or TSqlTokenType.Semicolon:
                    sb.Append(' '); break;
                case TSqlTokenType.UnicodeStringLiteral:
                    sb.Append(t.Text[1..]); break;
                case TSqlTokenType.QuotedIdentifier:
                    sb.Append(t.Text[0] == '[' ? Quote(t.Text[1..^1].Replace("]]", "]")) : t.Text); break;
                case TSqlTokenType.Identifier when t.Text.StartsWith('#'):
                    sb.Append(Quote(t.Text)); break;
                case TSqlTokenType.Collate:
                    // COLLATE DATABASE_DEFAULT and the like: SQLite keeps each column's own collation.
                    do i++; while (i < to && tokens[i].TokenType == TSqlTokenType.WhiteSpace);
                    sb.Append(' '); break;
                case TSqlTokenType.Variable:
                    sb.Append(Variable(t.Text)); break;
                default:
                    sb.Append(t.Text); break;
            }
        }
        return sb.ToString();
    }

    string Variable(string name)
    {
        if (name.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase)) return session.RowCount.ToString();
        // Of the @@ variables only @@ROWCOUNT is answered; SQL Server also knows others such as
        // @@IDENTITY, which raise error 50000 here.
        if (name.StartsWith("@@")) throw new TsqlError(50000, $"The stand-in does not know {name}.");
        if (!session.Variables.ContainsKey(name)) throw new TsqlError(137, $"Must declare the scalar variable \"{name}\".");
        return name.ToUpperInvariant();
    }

    string Rewrite(TSqlFragment f)
    {
        switch (f)
        {
            case SchemaObjectName n:
                return Quote(n.BaseIdentifier.Value);
            case NamedTableReference t:
                var schema = t.SchemaObject.SchemaIdentifier?.Value;
                var name = t.SchemaObject.BaseIdentifier.Value;
                var alias = " AS " + Quote(t.Alias?.Value ?? name);
                if (string.Equals(schema, "sys", StringComparison.OrdinalIgnoreCase))
                    return name.ToLowerInvariant() switch
                    {
                        "objects" => Objects + alias,
                        "tables" => $"(SELECT * FROM {Objects} WHERE type = 'U')" + alias,
                        "databases" => "(SELECT column1 COLLATE NOCASE AS name, column2 AS database_id FROM (VALUES " +
                            string.Join(", ", session.Databases().Select((d, k) => $"({Literal(d)}, {k + 1})")) + "))" + alias,
                        _ => throw new TsqlError(208, $"Invalid object name 'sys.{name}'."),
                    };
                return Emit(t.SchemaObject) + (t.Alias != null ? alias : "");
            case ConvertCall c:
                return Convert(c.DataType, Emit(c.Parameter), c.Style);
            case CastCall c:
                return Convert(c.DataType, Emit(c.Parameter), null);
            case BinaryExpression b:
                // '+' adds numbers and joins strings: which one depends on the values, so it is decided when it runs.
                return $"tsql_add({Emit(b.FirstExpression)}, {Emit(b.SecondExpression)})";
            case SelectScalarExpression s:
                var column = s.ColumnName?.Value ?? (s.Expression is ColumnReferenceExpression cr && cr.MultiPartIdentifier != null
                    ? cr.MultiPartIdentifier.Identifiers[^1].Value : "");
                return Emit(s.Expression) + " AS " + Quote(column);
            case FunctionCall fc:
                var p = fc.Parameters.Select(Emit).ToList();
                return fc.FunctionName.Value.ToUpperInvariant() switch
                {
                    "GETDATE" => "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')",
                    "ISNULL" => $"ifnull({p[0]}, {p[1]})",
                    _ => ObjectId(fc.Parameters[0]),
                };
        }
        throw new InvalidOperationException(f.GetType().Name);
    }

    // OBJECT_ID(N'[dbo].[T]') or OBJECT_ID('tempdb..#T'): the name itself when such a table exists, else NULL.
    string ObjectId(ScalarExpression arg)
    {
        if (arg is not StringLiteral s) throw new TsqlError(50000, "The stand-in reads OBJECT_ID of a literal name only.");
        var name = s.Value.Split('.')[^1].Trim('[', ']', '"');
        var from = name.StartsWith('#') ? "sqlite_temp_master" : "sqlite_master";
        return $"(SELECT name FROM {from} WHERE type IN ('table','view') AND name = {Literal(name)} COLLATE NOCASE)";
    }

    /// <summary>
    /// Only varchar, nvarchar and float are targets here, and style is used only for the text
    /// targets; SQL Server converts to many more types.
    /// </summary>
    string Convert(DataTypeReference type, string value, ScalarExpression style)
    {
        var name = type.Name.BaseIdentifier.Value.ToLowerInvariant();
        var args = (type as ParameterizedDataTypeReference)?.Parameters ?? new List<Literal>();
        switch (name)
        {
            case "varchar" or "nvarchar":
                var text = style != null ? $"tsql_datestr({value}, {Emit(style)})" : $"CAST({value} AS TEXT)";
                return args.Count == 1 && args[0] is IntegerLiteral n ? $"substr({text}, 1, {n.Value})" : text;
            case "float":
                return $"CAST({value} AS REAL)";
        }
        throw new TsqlError(50000, $"The stand-in does not convert to {name}.");
    }

    // The whole statement; for SELECT … INTO t, a CREATE TABLE t AS SELECT (TEMP for #t).
    public string Statement(TSqlStatement statement, out string intoTable)
    {
        intoTable = null;
        if (statement is SelectStatement { Into: not null } select)
        {
            intoTable = select.Into.BaseIdentifier.Value;
            for (int i = select.Into.FirstTokenIndex; i <= select.Into.LastTokenIndex; i++) skip.Add(i);
            int k = select.Into.FirstTokenIndex - 1;
            while (tokens[k].TokenType != TSqlTokenType.Into) k--;
            skip.Add(k);
            var temp = intoTable.StartsWith('#') ? "TEMP " : "";
            return $"CREATE {temp}TABLE {Quote(intoTable)} AS " + Emit(statement);
        }
        // Unlike SQL Server's TRUNCATE TABLE, a SQLite DELETE does not reset the AUTOINCREMENT
        // counter, so identity values continue from the last one.
        if (statement is TruncateTableStatement truncate) return "DELETE FROM " + Emit(truncate.TableName);
        return Emit(statement);
    }

    // CREATE TABLE as Management Studio scripts it: types kept as declared (they give SQLite's affinity and the
    // stand-in's result types), IDENTITY as INTEGER PRIMARY KEY AUTOINCREMENT, text columns without case.
    public string CreateTable(CreateTableStatement ct)
    {
        var table = ct.SchemaObjectName.BaseIdentifier.Value;
        var definition = ct.Definition;
        var identity = definition.ColumnDefinitions.FirstOrDefault(c => c.IdentityOptions != null);
        var parts = new List<string>();
        foreach (var c in definition.ColumnDefinitions)
        {
            var column = Quote(c.ColumnIdentifier.Value);
            if (c == identity) { parts.Add(column + " INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
            if (c.DataType == null) throw new TsqlError(50000, "The stand-in does not create computed columns.");
            var type = c.DataType.Name.BaseIdentifier.Value;
            var args = (c.DataType as ParameterizedDataTypeReference)?.Parameters;
            if (args != null && args.Count > 0 && args[0] is not MaxLiteral) type += "(" + string.Join(",", args.Select(a => a.Value)) + ")";
            var sql = column + " " + type;
            if (type.Contains("char", StringComparison.OrdinalIgnoreCase) || type.Contains("text", StringComparison.OrdinalIgnoreCase))
                sql += " COLLATE NOCASE";
            foreach (var k in c.Constraints)
                sql += k switch
                {
                    NullableConstraintDefinition nc => nc.Nullable ? "" : " NOT NULL",
                    UniqueConstraintDefinition u => u.IsPrimaryKey == true && identity == null ? " PRIMARY KEY" : " UNIQUE",
                    DefaultConstraintDefinition d => " DEFAULT (" + Emit(d.Expression) + ")",
                    _ => "",
                };
            if (c.DefaultConstraint != null) sql += " DEFAULT (" + Emit(c.DefaultConstraint.Expression) + ")";
            parts.Add(sql);
        }
        foreach (var u in definition.TableConstraints.OfType<UniqueConstraintDefinition>())
        {
            var columns = u.Columns.Select(x => x.Column.MultiPartIdentifier.Identifiers[^1].Value).ToList();
            if (identity != null && columns.Count == 1 && columns[0].Equals(identity.ColumnIdentifier.Value, StringComparison.OrdinalIgnoreCase)) continue;
            parts.Add((u.IsPrimaryKey == true && identity == null ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", columns.Select(Quote)) + ")");
        }
        var temp = table.StartsWith('#') ? "TEMP " : "";
        return $"CREATE {temp}TABLE {Quote(table)} ({string.Join(", ", parts)})";
    }
}
