// Stand-in for Microsoft SQL Server: speaks SQL Server's wire protocol (TDS 7.4, no encryption) on 127.0.0.1
// to the project's unchanged System.Data.SqlClient and Entity Framework 6 code, and keeps each database as a
// SQLite file <data>/<database>.db. SQL batches, sp_executesql and procedure calls run on SQLite for real;
// results are typed from SQLite's declared column types (or from the values of computed columns).
// A new database runs the seed scripts seed/<database>/*.sql (SQLite) in name order. A stored procedure is
// seed/<database>/procedures/<name>.sql: a SQLite batch over @parameters whose line "-- params: @a, @b"
// gives their order for positional calls (exec <name> @x, 1).
// Usage: dotnet SqlServerStandIn.dll --port <port> --data <folder> [--seed <folder>]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

internal static class Program
{
    internal static string DataDir, SeedDir;
    internal static readonly object CreateLock = new object();

    private static void Main(string[] args)
    {
        string Arg(string name, string fallback)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }

        var port = int.Parse(Arg("--port", "1433"));
        DataDir = Path.GetFullPath(Arg("--data", "data"));
        SeedDir = Arg("--seed", null) ?? Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../seed"));
        Directory.CreateDirectory(DataDir);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"Listening on 127.0.0.1:{port}, data in {DataDir}, seed from {SeedDir}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>One client connection: reads TDS messages and answers them from its SQLite database.</summary>
internal partial class Session
{
    private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private static readonly Regex Lexer = new Regex(
        @"(?:\bN)?'(?:[^']|'')*'|(?:\[dbo\]|\bdbo\b)\s*\.|\b(?:big)?int\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(?:\s+NOT\s+NULL)?(?:\s+PRIMARY\s+KEY(?:\s+CLUSTERED)?)?|\(\s*max\s*\)|\bSCOPE_IDENTITY\s*\(\s*\)",
        RegexOptions.IgnoreCase);
    private static readonly Regex Exec = new Regex(@"^\s*exec(?:ute)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?(.*?);?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private static readonly Regex ExecArg = new Regex(@"\s*(?:@(\w+)\s*=\s*)?(N?'(?:[^']|'')*'|[^,]+)\s*(?:,|$)", RegexOptions.IgnoreCase);
    private static readonly Regex Use = new Regex(@"^\s*use\s+\[?(\w+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
    private static readonly Regex DateText = new Regex(@"^\d{4}-\d\d-\d\d([ T]\d\d:\d\d(:\d\d(\.\d+)?)?)?$");

    private readonly TcpClient _client;
    private readonly NetworkStream _stream;
    private SqliteConnection _db;
    private string _dbName = "master", _seed;

    public Session(TcpClient client)
    {
        _client = client;
        _stream = client.GetStream();
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, data) = Read();
                if (data == null)
                    break;
                var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                try
                {
                    Answer(w, type, data);
                }
                catch (Exception ex) when (!(ex is IOException))
                {
                    w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    Error(w, 50000, ex.Message);
                    Done(w, 0xFD, 2, 0, 0);
                }
                Send(((MemoryStream)w.BaseStream).ToArray());
            }
        }
        catch (IOException)
        {
        }
        finally
        {
            _db?.Dispose();
            _client.Dispose();
        }
    }

    private void Answer(BinaryWriter w, byte type, byte[] data)
    {
        switch (type)
        {
            case 0x12: // PRELOGIN: version, no encryption, no instance, no MARS
                w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });
                break;
            case 0x10: // LOGIN7
                int dbOffset = BitConverter.ToUInt16(data, 68), dbLength = BitConverter.ToUInt16(data, 70);
                var db = Encoding.Unicode.GetString(data, dbOffset, dbLength * 2);
                // Only the database name is read from the login, so any user name and password is
                // accepted, where SQL Server checks them and refuses a bad login. A database that
                // does not exist is created, and seeded when it has a seed folder, where SQL
                // Server fails the login.
                Open(db.Length > 0 ? db : "master");
                EnvChange(w, 1, _dbName, "master");
                w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
                // The packet size is always 4096 whatever the login asks for, where SQL Server
                // takes the size the client requests.
                EnvChange(w, 4, "4096", "4096");
                const string prog = "SqlServerStandIn";
                w.Write((byte)0xAD); w.Write((ushort)(10 + prog.Length * 2));
                w.Write(new byte[] { 1, 0x74, 0, 0, 4 }); BVarChar(w, prog); w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
                Done(w, 0xFD, 0, 0, 0);
                break;
            case 0x01: // SQL batch
                Batch(w, Encoding.Unicode.GetString(data, BitConverter.ToInt32(data, 0), data.Length - BitConverter.ToInt32(data, 0)));
                break;
            case 0x03: // RPC
                Rpc(w, data);
                break;
            case 0x06: // attention
                // Messages are read one at a time, so an attention is answered only after the
                // previous reply has been sent. It never stops a running command, as SQL Server
                // would.
                Done(w, 0xFD, 0x20, 0, 0);
                break;
            default:
                Error(w, 0, "Request type " + type + " is not supported by the stand-in.");
                Done(w, 0xFD, 2, 0, 0);
                break;
        }
    }

    private (byte, byte[]) Read()
    {
        var message = new MemoryStream();
        var header = new byte[8];
        while (true)
        {
            if (!ReadExact(header))
                return (0, null);
            var body = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadExact(body))
                return (0, null);
            message.Write(body);
            if ((header[1] & 1) != 0)
                return (header[0], message.ToArray());
        }
    }

    private bool ReadExact(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
        {
            if ((n = _stream.Read(buffer, read, buffer.Length - read)) == 0)
                return false;
        }
        return true;
    }

    private void Send(byte[] data)
    {
        const int max = 4096 - 8;
        var offset = 0;
        byte id = 1;
        do
        {
            var n = Math.Min(max, data.Length - offset);
            _stream.Write(new byte[] { 4, (byte)(offset + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 });
            _stream.Write(data, offset, n);
            offset += n;
        } while (offset < data.Length);
    }

    /// <summary>Opens (creating and seeding when new) the SQLite file of a database.</summary>
    private void Open(string name)
    {
        var file = Path.Combine(Program.DataDir, name.ToLowerInvariant() + ".db");
        lock (Program.CreateLock)
        {
            var isNew = !File.Exists(file);
            var db = new SqliteConnection("Data Source=" + file);
            db.Open();
            db.CreateFunction("serverproperty", (string p) => p == "EngineEdition" ? (object)3 : null);
            var seed = Directory.Exists(Program.SeedDir)
                ? Directory.GetDirectories(Program.SeedDir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase))
                : null;
            if (isNew && seed != null)
            {
                foreach (var script in Directory.GetFiles(seed, "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                {
                    try
                    {
                        using var cmd = db.CreateCommand();
                        cmd.CommandText = File.ReadAllText(script);
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"Seed {script} failed: {ex.Message}");
                    }
                }
            }
            _db?.Dispose();
            _db = db;
            _dbName = name;
            _seed = seed;
        }
    }

    private void Batch(BinaryWriter w, string sql)
    {
        var use = Use.Match(sql);
        if (use.Success)
        {
            var old = _dbName;
            // USE of an unknown database also creates it, where SQL Server raises an error.
            Open(use.Groups[1].Value);
            EnvChange(w, 1, _dbName, old);
            Done(w, 0xFD, 0, 0, 0);
            return;
        }
        Run(w, sql, new Dictionary<string, object>(), false);
    }

    private void Rpc(BinaryWriter w, byte[] data)
    {
        var r = new BinaryReader(new MemoryStream(data), Encoding.Unicode);
        r.BaseStream.Position = r.ReadInt32();
        int nameLength = r.ReadUInt16();
        var name = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : new string(r.ReadChars(nameLength));
        r.ReadUInt16();
        var names = new List<string>();
        var values = new List<object>();
        while (r.BaseStream.Position < data.Length && data[r.BaseStream.Position] != 0x80 && data[r.BaseStream.Position] != 0xFF)
        {
            names.Add(new string(r.ReadChars(r.ReadByte())).TrimStart('@'));
            r.ReadByte();
            values.Add(Value(r));
        }
        name = Regex.Replace(name, @"^(\[?dbo\]?\.)?\[?|\]$", "", RegexOptions.IgnoreCase);
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var pars = new Dictionary<string, object>();
            for (var i = 2; i < names.Count; i++)
                pars[names[i]] = values[i];
            Run(w, (string)values[0], pars, true);
        }
        else
        {
            Proc(w, name, names, values);
        }
    }

    /// <summary>Reads an RPC parameter's TYPE_INFO and value.</summary>
    private static object Value(BinaryReader r)
    {
        var t = r.ReadByte();
        if (t == 0xE7 || t == 0xA7 || t == 0xEF || t == 0xAF || t == 0xA5 || t == 0xAD)
        {
            var max = r.ReadUInt16();
            var text = t != 0xA5 && t != 0xAD;
            if (text)
                r.ReadBytes(5);
            byte[] b;
            if (max == 0xFFFF)
            {
                var total = r.ReadUInt64();
                var plp = new MemoryStream();
                for (int n; total != ulong.MaxValue && (n = r.ReadInt32()) > 0;)
                    plp.Write(r.ReadBytes(n));
                b = total == ulong.MaxValue ? null : plp.ToArray();
            }
            else
            {
                var n = r.ReadUInt16();
                b = n == 0xFFFF ? null : r.ReadBytes(n);
            }
            if (b == null || !text)
                return b;
            return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
        }
        byte scale = 0;
        if (t == 0x29 || t == 0x2A)
            scale = r.ReadByte();
        else if (t == 0x6A || t == 0x6C)
        {
            r.ReadBytes(2);
            scale = r.ReadByte();
        }
        else if (t != 0x28)
            r.ReadByte();
        var len = r.ReadByte();
        if (len == 0)
            return null;
        var v = r.ReadBytes(len);
        long Int(int from, int count)
        {
            long x = 0;
            for (var i = count - 1; i >= 0; i--)
                x = (x << 8) | v[from + i];
            return x;
        }
        var day0 = new DateTime(1, 1, 1);
        switch (t)
        {
            case 0x26: return len == 1 ? v[0] : len == 2 ? BitConverter.ToInt16(v) : len == 4 ? BitConverter.ToInt32(v) : BitConverter.ToInt64(v);
            case 0x68: return (long)v[0];
            case 0x6D: return len == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
            case 0x6E: return (len == 4 ? BitConverter.ToInt32(v) : (long)BitConverter.ToInt32(v) << 32 | BitConverter.ToUInt32(v, 4)) / 10000.0;
            // A uniqueidentifier parameter becomes upper-case text, so in SQLite it equals only
            // stored text in that same case, where SQL Server compares GUID values.
            case 0x24: return new Guid(v).ToString().ToUpperInvariant();
            case 0x6F:
                return len == 4
                    ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0));
            case 0x29: return new TimeSpan(Int(0, len) * (long)Math.Pow(10, 7 - scale));
            case 0x28: return day0.AddDays(Int(0, 3));
            case 0x2A: return day0.AddDays(Int(len - 3, 3)).AddTicks(Int(0, len - 3) * (long)Math.Pow(10, 7 - scale));
            case 0x6A:
            case 0x6C:
                var m = new byte[16];
                Array.Copy(v, 1, m, 0, len - 1);
                // Decimal and money parameters become double here and lose the exactness SQL
                // Server keeps.
                return (double)new decimal(BitConverter.ToInt32(m), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), v[0] == 0, scale);
            default: throw new NotSupportedException("Parameter type " + t + " is not supported by the stand-in.");
        }
    }

    /// <summary>Runs a stored procedure of the seed with its arguments (named, or in the order of its params line).</summary>
    private void Proc(BinaryWriter w, string name, List<string> names, List<object> values)
    {
        // Procedures exist only as files in the seed folder, so one the client tries to create can
        // never be called, where SQL Server keeps procedures in the database.
        var dir = Path.Combine(_seed ?? "", "procedures");
        var file = Directory.Exists(dir)
            ? Directory.GetFiles(dir, "*.sql").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
            : null;
        if (file == null)
        {
            Error(w, 2812, $"Could not find stored procedure '{name}'.");
            Done(w, 0xFE, 2, 0, 0);
            return;
        }
        var sql = File.ReadAllText(file);
        var declared = Regex.Match(sql, @"^--\s*params:(.*)$", RegexOptions.Multiline).Groups[1].Value
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(p => p.TrimStart('@')).ToList();
        var pars = declared.ToDictionary(p => p, p => (object)null);
        // A parameter that is not given stays null, where SQL Server rejects a call that leaves
        // out a parameter with no default.
        for (var i = 0; i < names.Count; i++)
        {
            if (names[i].Length > 0)
                pars[names[i]] = values[i];
            else if (i < declared.Count)
                pars[declared[i]] = values[i];
        }
        Run(w, sql, pars, true);
    }

    /// <summary>Runs a SQL text (or an exec of a procedure) and writes its results, counts or error.</summary>
    private void Run(BinaryWriter w, string sql, Dictionary<string, object> pars, bool inProc)
    {
        if ((sql = Server(w, sql, pars, inProc)) == null)
            return;
        var exec = Exec.Match(sql);
        if (exec.Success)
        {
            var names = new List<string>();
            var values = new List<object>();
            foreach (Match a in ExecArg.Matches(exec.Groups[2].Value))
            {
                var text = a.Groups[2].Value.Trim();
                names.Add(a.Groups[1].Value);
                values.Add(text.StartsWith('@') ? pars.GetValueOrDefault(text.Substring(1))
                    : text.EndsWith('\'') ? text.Substring(text.IndexOf('\'') + 1, text.Length - text.IndexOf('\'') - 2).Replace("''", "'")
                    : text.Equals("null", StringComparison.OrdinalIgnoreCase) ? null
                    : long.TryParse(text, out var l) ? (object)l : double.Parse(text, CultureInfo.InvariantCulture));
            }
            Proc(w, exec.Groups[1].Value, names, values);
            if (!inProc)
                Done(w, 0xFD, 0, 0, 0);
            return;
        }
        byte done = inProc ? (byte)0xFF : (byte)0xFD;
        try
        {
            using var cmd = _db.CreateCommand();
            // Only these rewrites are made. Any other T-SQL that SQLite does not understand fails
            // with SQLite's error, where SQL Server would run it.
            cmd.CommandText = Lexer.Replace(sql, m =>
                m.Value.EndsWith('\'') ? m.Value.Substring(m.Value.IndexOf('\''))
                : m.Value.StartsWith('(') ? ""
                : m.Value.EndsWith('.') ? ""
                : m.Value.StartsWith("SCOPE", StringComparison.OrdinalIgnoreCase) ? "last_insert_rowid()"
                : "integer PRIMARY KEY AUTOINCREMENT");
            foreach (var p in pars)
                cmd.Parameters.AddWithValue("@" + p.Key, p.Value ?? DBNull.Value);
            using var reader = cmd.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                var decl = Enumerable.Range(0, reader.FieldCount).Select(i =>
                {
                    try { return reader.GetDataTypeName(i); } catch (InvalidOperationException) { return ""; }
                }).ToArray();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                var types = decl.Select((d, i) => Kind(d, rows.Select(row => row[i]).Where(v => v != DBNull.Value).ToList())).ToArray();
                w.Write((byte)0x81); w.Write((ushort)types.Length);
                for (var i = 0; i < types.Length; i++)
                {
                    w.Write(0); w.Write((ushort)1); w.Write(types[i].T);
                    if (types[i].T == 0xE7 || types[i].T == 0xA5)
                        w.Write((ushort)0xFFFF);
                    else
                        w.Write(types[i].L);
                    if (types[i].T == 0xE7)
                        w.Write(Collation);
                    BVarChar(w, reader.GetName(i));
                }
                foreach (var row in rows)
                {
                    w.Write((byte)0xD1);
                    for (var i = 0; i < types.Length; i++)
                        Write(w, types[i].T, types[i].L, row[i]);
                }
                Done(w, done, 0x11, 0xC1, rows.Count);
            } while (reader.NextResult());
            var count = reader.RecordsAffected;
            Done(w, done, (ushort)(count >= 0 ? 0x10 : 0), 0, Math.Max(count, 0));
        }
        catch (Exception ex)
        {
            // Every failure reaches the client as error 50000 with SQLite's message, where SQL
            // Server gives each error its own number and text.
            Error(w, 50000, ex.Message);
            Done(w, done, 2, 0, 0);
        }
        if (inProc)
        {
            // The return status is always 0, where SQL Server sends the value of the procedure's
            // RETURN.
            w.Write((byte)0x79); w.Write(0);
            Done(w, 0xFE, 0, 0, 0);
        }
    }

    /// <summary>The TDS type (and length, or scale for time) a column is sent as.</summary>
    private static (byte T, byte L) Kind(string declared, List<object> values)
    {
        var d = declared.ToLowerInvariant();
        if (declared is "" or "INTEGER" or "REAL" or "TEXT" or "BLOB")
        {
            if (values.Count > 0 && values.All(v => v is long))
                return values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? ((byte)0x26, (byte)4) : ((byte)0x26, (byte)8);
            if (values.Count > 0 && values.All(v => v is long || v is double))
                return (0x6D, 8);
            if (values.Count > 0 && values.All(v => v is byte[]))
                return (0xA5, 0);
            if (values.Count > 0 && values.All(v => v is string s && DateText.IsMatch(s)))
                return (0x6F, 8);
            return (0xE7, 0);
        }
        // Columns declared decimal, numeric or money are sent as float and date columns as
        // datetime, so a reader gets double where SQL Server would give decimal.
        return d.StartsWith("bigint") ? ((byte)0x26, (byte)8)
            : d.StartsWith("smallint") ? ((byte)0x26, (byte)2)
            : d.StartsWith("tinyint") ? ((byte)0x26, (byte)1)
            : d.StartsWith("int") ? ((byte)0x26, (byte)4)
            : d.StartsWith("bit") ? ((byte)0x68, (byte)1)
            : d.StartsWith("float") || d.StartsWith("real") || d.StartsWith("double") || d.StartsWith("decimal") || d.StartsWith("numeric") || d.StartsWith("money") ? ((byte)0x6D, (byte)8)
            : d.StartsWith("date") || d.StartsWith("smalldatetime") ? ((byte)0x6F, (byte)8)
            : d.StartsWith("time") ? ((byte)0x29, (byte)7)
            : d.StartsWith("uniqueidentifier") ? ((byte)0x24, (byte)16)
            : d.Contains("binary") || d.StartsWith("blob") || d.StartsWith("image") ? ((byte)0xA5, (byte)0)
            : ((byte)0xE7, (byte)0);
    }

    private static void Write(BinaryWriter w, byte t, byte l, object v)
    {
        if (v == DBNull.Value)
        {
            if (t == 0xE7 || t == 0xA5)
                w.Write(ulong.MaxValue);
            else
                w.Write((byte)0);
            return;
        }
        byte[] b;
        switch (t)
        {
            case 0x26: b = BitConverter.GetBytes(Convert.ToInt64(v)).Take(l).ToArray(); break;
            case 0x68: b = new[] { Convert.ToByte(Convert.ToInt64(v) != 0) }; break;
            case 0x6D: b = BitConverter.GetBytes(Convert.ToDouble(v, CultureInfo.InvariantCulture)); break;
            case 0x24: b = (v is byte[] g ? new Guid(g) : Guid.Parse((string)v)).ToByteArray(); break;
            case 0x29: b = BitConverter.GetBytes(TimeSpan.Parse((string)v, CultureInfo.InvariantCulture).Ticks).Take(5).ToArray(); break;
            case 0x6F:
                var date = DateTime.Parse((string)v, CultureInfo.InvariantCulture);
                b = BitConverter.GetBytes((int)(date.Date - new DateTime(1900, 1, 1)).TotalDays)
                    .Concat(BitConverter.GetBytes((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3))).ToArray();
                break;
            default:
                b = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                w.Write((ulong)b.Length);
                if (b.Length > 0)
                {
                    w.Write(b.Length);
                    w.Write(b);
                }
                w.Write(0);
                return;
        }
        w.Write((byte)b.Length);
        w.Write(b);
    }

    private static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    private static void EnvChange(BinaryWriter w, byte type, string value, string old)
    {
        w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * (value.Length + old.Length))); w.Write(type);
        BVarChar(w, value);
        BVarChar(w, old);
    }

    private static void Done(BinaryWriter w, byte token, ushort status, ushort command, long count)
    {
        w.Write(token); w.Write(status); w.Write(command); w.Write(count);
    }

    private static void Error(BinaryWriter w, int number, string message)
    {
        const string server = "127.0.0.1";
        w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        w.Write(number); w.Write((byte)1); w.Write((byte)16);
        w.Write((ushort)message.Length); w.Write(Encoding.Unicode.GetBytes(message));
        BVarChar(w, server);
        w.Write((byte)0);
        w.Write(0);
    }
}
