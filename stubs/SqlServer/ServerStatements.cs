// Stand-in for Microsoft SQL Server, continued: the server statements 003 RemoteProtocolConnector sends, done on
// the SQLite files. master.db, attached as schema sys, keeps sys.servers (with linked logins), sys.synonyms and
// the disabled triggers; sysobjects and OBJECT_ID see the current database. A synonym's name in later statements
// becomes its target (another database is attached; a linked server in sys.servers is taken to be this stand-in).
// CREATE TRIGGER ... AFTER INSERT|UPDATE|DELETE becomes a SQLite row trigger where inserted / deleted are NEW / OLD.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

internal partial class Session
{
    private const string Name = @"\[((?:[^\]]|\]\])+)\]|(\w+)";
    private const string D = @"(?:\[?dbo\]?\.)?";
    private const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    private static readonly Regex CreateDb = new Regex(@"^\s*(?:if\s+NOT\s+EXISTS\s*\(SELECT \* FROM sys\.databases WHERE name = @(\w+)\).*QUOTENAME\(@\1\).*|CREATE\s+DATABASE\s+(?:" + Name + @")\s*;?\s*)$", Opt);
    private static readonly Regex AddServer = new Regex(@"^\s*EXEC\s+(?:master\.dbo\.)?(sp_addlinkedserver|sp_addlinkedsrvlogin)\b(.*)$", Opt);
    private static readonly Regex If = new Regex(@"^\s*IF\s*\(?\s*(NOT\s+)?EXISTS\s*\((SELECT\b[^()]*(?:\([^()]*\)[^()]*)*)\)\s*\)?\s*(?:BEGIN\b(.*)\bEND\s*;?|(.*))\s*$", Opt);
    private static readonly Regex Rename = new Regex(@"^\s*EXEC\s+sp_rename\s+N?'\[?([^'\]]+)\]?'\s*,\s*N?'([^']+)'\s*;?\s*$", Opt);
    private static readonly Regex Synonym = new Regex(@"^\s*(CREATE|DROP)\s+SYNONYM\s+" + D + @"(?:" + Name + @")(?:\s+FOR\s+(?:(?:" + Name + @")\.)?(?:" + Name + @")\.(?:\[?dbo\]?)\.(?:" + Name + @"))?\s*;?\s*$", Opt);
    private static readonly Regex Switch = new Regex(@"^\s*(DISABLE|ENABLE)\s+TRIGGER\s+(ALL|" + Name + @")\s+ON\s+" + D + @"(?:" + Name + @")\s*;?\s*$", Opt);
    private static readonly Regex Trigger = new Regex(@"^\s*CREATE\s+TRIGGER\s+" + D + @"(?:" + Name + @")\s+ON\s+" + D + @"(?:" + Name + @")\s+(?:AFTER|FOR)\s+(INSERT|UPDATE|DELETE)\s+AS\s+(?:BEGIN\b(.*)\bEND|(.*?))\s*;?\s*$", Opt);

    private SqliteConnection _prepared;

    /// <summary>Does the server statement in sql, or rewrites synonyms in it; gives the SQL left to run, null when answered with an error.</summary>
    private string Server(BinaryWriter w, string sql, Dictionary<string, object> pars, bool inProc)
    {
        try
        {
            return Server(sql, pars);
        }
        catch (Exception ex) when (ex is SqliteException || ex is InvalidOperationException)
        {
            // Every error goes out with number 50000, where SQL Server gives each of these
            // messages its own number, such as 2714 for an object name that is already in use.
            Error(w, 50000, ex.Message);
            Done(w, inProc ? (byte)0xFF : (byte)0xFD, 2, 0, 0);
            if (inProc)
            {
                w.Write((byte)0x79); w.Write(0);
                Done(w, 0xFE, 0, 0, 0);
            }
            return null;
        }
    }

    private string Server(string sql, Dictionary<string, object> pars)
    {
        if (_prepared != _db)
        {
            Attach("sys", "master");
            Query("CREATE TABLE IF NOT EXISTS sys.servers (name text PRIMARY KEY COLLATE NOCASE, product text);" +
                "CREATE TABLE IF NOT EXISTS sys.linked_logins (server text, useself text, locallogin text, rmtuser text, rmtpassword text);" +
                "CREATE TABLE IF NOT EXISTS sys.synonyms (db text COLLATE NOCASE, name text COLLATE NOCASE, server text, target_db text, target text);" +
                "CREATE TABLE IF NOT EXISTS sys.disabled_triggers (db text COLLATE NOCASE, tbl text COLLATE NOCASE, name text, sql text);" +
                "DROP VIEW IF EXISTS temp.sysobjects; CREATE TEMP VIEW sysobjects AS SELECT lower(name) AS id, name, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' WHEN 'trigger' THEN 'TR' ELSE 'X' END AS xtype FROM main.sqlite_master " +
                "UNION ALL SELECT lower(name), name, 'SN' FROM sys.synonyms WHERE db = '" + _dbName.Replace("'", "''") + "'", null);
            _db.CreateFunction("object_id", (string n) => Regex.Match(n, @"(?:\[((?:[^\]]|\]\])+)\]|([^.\[\]]+))$").Value.Trim('[', ']').Replace("]]", "]").ToLowerInvariant());
            _prepared = _db;
        }
        sql = Regex.Replace(sql, @"^(\s*--[^\n]*\n)+", "");
        Match m;
        if ((m = CreateDb.Match(sql)).Success)
        {
            var name = m.Groups[1].Success ? (string)pars[m.Groups[1].Value] : Unquote(m, 2);
            var current = _dbName;
            Open(name.Trim());
            Open(current);
            return ";";
        }
        if ((m = AddServer.Match(sql)).Success)
        {
            var a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Match arg in ExecArg.Matches(m.Groups[2].Value))
            {
                var text = arg.Groups[2].Value.Trim();
                a["@" + arg.Groups[1].Value] = text.StartsWith('@') ? pars.GetValueOrDefault(text.Substring(1))
                    : text.EndsWith('\'') ? Regex.Match(text, "'(.*)'").Groups[1].Value.Replace("''", "'") : null;
            }
            if (m.Groups[1].Value.Equals("sp_addlinkedserver", StringComparison.OrdinalIgnoreCase))
                Query("INSERT INTO sys.servers VALUES (@server, @srvproduct)", a);
            else
                Query("INSERT INTO sys.linked_logins VALUES (@rmtsrvname, @useself, @locallogin, @rmtuser, @rmtpassword)", a);
            return ";";
        }
        if ((m = If.Match(sql)).Success)
        {
            var found = Query(Regex.Replace(m.Groups[2].Value, @"\bN'|(?:\[dbo\]|\bdbo\b)\s*\.", x => x.Value.EndsWith('\'') ? "'" : ""), pars) != null;
            return found != m.Groups[1].Success ? Server(m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value, pars) : ";";
        }
        // Any two-argument sp_rename becomes ALTER TABLE ... RENAME TO, so it renames only tables,
        // while SQL Server also renames views and other objects this way.
        if ((m = Rename.Match(sql)).Success)
            return $"ALTER TABLE [{m.Groups[1].Value}] RENAME TO [{m.Groups[2].Value}]";
        if ((m = Synonym.Match(sql)).Success)
        {
            var s = Pars("db", _dbName, "name", Unquote(m, 2), "server", Unquote(m, 4), "target_db", Unquote(m, 6), "target", Unquote(m, 8));
            if (m.Groups[1].Value.Equals("DROP", StringComparison.OrdinalIgnoreCase))
            {
                Query("DELETE FROM sys.synonyms WHERE db = @db AND name = @name", s);
                return ";";
            }
            if (Query("SELECT 1 FROM sysobjects WHERE id = lower(@name)", s) != null)
                throw new InvalidOperationException($"There is already an object named '{s["@name"]}' in the database.");
            Query("INSERT INTO sys.synonyms VALUES (@db, @name, @server, @target_db, @target)", s);
            return ";";
        }
        if ((m = Switch.Match(sql)).Success)
        {
            var t = Pars("db", _dbName, "tbl", Unquote(m, 5), "name", m.Groups[2].Value.Equals("ALL", StringComparison.OrdinalIgnoreCase) ? null : Unquote(m, 3));
            if (Query("SELECT 1 FROM main.sqlite_master WHERE type = 'table' AND name = @tbl COLLATE NOCASE", t) == null)
                throw new InvalidOperationException($"Cannot find the object \"{t["@tbl"]}\" because it does not exist or you do not have permissions.");
            var which = " AND (@name IS NULL OR name = @name COLLATE NOCASE)";
            if (m.Groups[1].Value.Equals("DISABLE", StringComparison.OrdinalIgnoreCase))
            {
                // A disabled trigger is dropped from the database and its SQL is kept in
                // sys.disabled_triggers, so sysobjects and OBJECT_ID no longer see it; SQL Server
                // keeps a disabled trigger as an object and only marks it disabled.
                var triggers = "FROM main.sqlite_master WHERE type = 'trigger' AND tbl_name = @tbl COLLATE NOCASE" + which;
                Query("INSERT INTO sys.disabled_triggers SELECT @db, @tbl, name, sql " + triggers, t);
                foreach (var name in Rows("SELECT name " + triggers, t))
                    Query($"DROP TRIGGER main.[{name[0]}]", null);
            }
            else
            {
                foreach (var text in Rows("SELECT sql FROM sys.disabled_triggers WHERE db = @db AND tbl = @tbl" + which, t))
                    Query(text[0], null);
                Query("DELETE FROM sys.disabled_triggers WHERE db = @db AND tbl = @tbl" + which, t);
            }
            return ";";
        }
        if ((m = Trigger.Match(sql)).Success)
        {
            var table = Unquote(m, 3);
            var columns = Rows("SELECT name FROM pragma_table_info(@t)", Pars("t", table)).Select(c => c[0]);
            // SQL Server fires an AFTER trigger once per statement, with inserted and deleted
            // holding every affected row. Here the trigger fires once per row, and each table name
            // becomes a one-row subquery over NEW or OLD. For example, on table t(a, b), inserted
            // becomes (SELECT NEW.[a] AS [a], NEW.[b] AS [b]).
            var body = Regex.Replace(m.Groups[6].Success ? m.Groups[6].Value : m.Groups[7].Value, @"\b(inserted|deleted)\b", x =>
                "(SELECT " + string.Join(", ", columns.Select(c => $"{(x.Value.StartsWith('i') ? "NEW" : "OLD")}.[{c}] AS [{c}]")) + ")", RegexOptions.IgnoreCase);
            return $"CREATE TRIGGER [{Unquote(m, 1)}] AFTER {m.Groups[5].Value} ON [{table}] FOR EACH ROW BEGIN {body.Trim().TrimEnd(';')}; END";
        }
        foreach (var syn in Rows("SELECT name, server, target_db, target FROM sys.synonyms WHERE db = @db", Pars("db", _dbName)))
        {
            var use = new Regex(@"(?<![\w.\]@#'])" + D + @"(?:\[" + Regex.Escape(syn[0]) + @"\]|\b" + Regex.Escape(syn[0]) + @"\b)(?![\w\[])", RegexOptions.IgnoreCase);
            if (!use.IsMatch(sql))
                continue;
            if (syn[1] != null && Query("SELECT 1 FROM sys.servers WHERE name = @s", Pars("s", syn[1])) == null)
                throw new InvalidOperationException($"Could not find server '{syn[1]}' in sys.servers.");
            var alias = "main";
            if (!syn[2].Equals(_dbName, StringComparison.OrdinalIgnoreCase))
            {
                alias = "db_" + syn[2].ToLowerInvariant();
                Attach(alias, syn[2]);
            }
            sql = use.Replace(sql, $"[{alias}].[{syn[3].Replace("]", "]]")}]");
        }
        return sql;
    }

    /// <summary>Attaches a database's file unless it is attached already (a pooled SQLite handle keeps them).</summary>
    private void Attach(string alias, string database)
    {
        if (Query("SELECT 1 FROM pragma_database_list WHERE name = @a", Pars("a", alias)) == null)
            Query($"ATTACH DATABASE @f AS [{alias}]", Pars("f", Path.Combine(Program.DataDir, database.ToLowerInvariant() + ".db")));
    }

    private static string Unquote(Match m, int group)
    {
        return m.Groups[group].Success ? m.Groups[group].Value.Replace("]]", "]") : m.Groups[group + 1].Success ? m.Groups[group + 1].Value : null;
    }

    private static Dictionary<string, object> Pars(params object[] pairs)
    {
        var d = new Dictionary<string, object>();
        for (var i = 0; i < pairs.Length; i += 2)
            d["@" + pairs[i]] = pairs[i + 1];
        return d;
    }

    /// <summary>Runs SQL on the session's database; gives its first row, null when it has none.</summary>
    private string[] Query(string sql, Dictionary<string, object> pars)
    {
        return Rows(sql, pars).FirstOrDefault();
    }

    private List<string[]> Rows(string sql, Dictionary<string, object> pars)
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var p in pars ?? new Dictionary<string, object>())
            cmd.Parameters.AddWithValue(p.Key.StartsWith('@') ? p.Key : "@" + p.Key, p.Value ?? DBNull.Value);
        using var reader = cmd.ExecuteReader();
        var rows = new List<string[]>();
        while (reader.Read())
            rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i))).ToArray());
        return rows;
    }
}
