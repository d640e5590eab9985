// Stand-in for SQL Server (TDS server over PostgreSQL) for the back-office application:
// one client connection, with its own PostgreSQL connection, answering logins, batches and procedure calls.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

class Session
{
    const int CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

    readonly TcpClient client;
    readonly string pgConnection;
    TdsPort port;
    NpgsqlConnection pg;

    public Session(TcpClient client, string pgConnection)
    {
        this.client = client;
        this.pgConnection = pgConnection;
    }

    public void Run()
    {
        try
        {
            port = new TdsPort(client.GetStream());
            while (port.Read(out byte type) is byte[] data)
            {
                if (type == 18) { port.Write(4, PreLogin()); continue; }
                var t = new Tokens();
                bool open = true;
                try
                {
                    switch (type)
                    {
                        case 16: open = Login(data, t); break;
                        case 1: Batch(data, t); break;
                        case 3: Rpc(data, t); break;
                        case 6: t.DoneToken(Tokens.Done, Tokens.DoneAttention, 0, 0); break;
                        default: throw new NotSupportedException("Unsupported request type " + type + ".");
                    }
                }
                catch (Exception e)
                {
                    t.Error(Message(e));
                    t.DoneToken(Tokens.Done, Tokens.DoneError, 0, 0);
                }
                port.Write(4, t.ToArray());
                if (!open) break;
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        finally
        {
            pg?.Dispose();
            client.Dispose();
        }
    }

    // VERSION, ENCRYPTION (not supported, so no TLS), INSTOPT, THREADID, MARS (off).
    static byte[] PreLogin()
    {
        var options = new (byte Id, byte[] Data)[]
        {
            (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 }),
        };
        var head = new List<byte>();
        var body = new List<byte>();
        int offset = options.Length * 5 + 1;
        foreach (var (id, data) in options)
        {
            head.AddRange(new[] { id, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)data.Length });
            body.AddRange(data);
            offset += data.Length;
        }
        head.Add(0xFF);
        head.AddRange(body);
        return head.ToArray();
    }

    // Any login is accepted; the database named in it is only reported back.
    bool Login(byte[] d, Tokens t)
    {
        int packetSize = BitConverter.ToInt32(d, 8);
        string database = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), BitConverter.ToUInt16(d, 70) * 2);
        try
        {
            pg = new NpgsqlConnection(pgConnection);
            pg.Open();
            using var cmd = new NpgsqlCommand("SET DateStyle = 'ISO, MDY'", pg);
            cmd.ExecuteNonQuery();
        }
        catch (Exception e)
        {
            t.Error("Login failed: " + e.Message, 18456, 14);
            t.DoneToken(Tokens.Done, Tokens.DoneError, 0, 0);
            return false;
        }
        port.PacketSize = packetSize < 512 || packetSize > 32767 ? 4096 : packetSize;
        t.EnvChange(1, database == "" ? "master" : database, "master");
        t.CollationChange();
        t.LoginAck();
        t.EnvChange(4, port.PacketSize.ToString(), "4096");
        t.DoneToken(Tokens.Done, 0, 0, 0);
        return true;
    }

    void Batch(byte[] d, Tokens t)
    {
        int headers = BitConverter.ToInt32(d, 0);
        string sql = Encoding.Unicode.GetString(d, headers, d.Length - headers);
        Execute(t, Tokens.Done, TSql.Translate(sql), null, null);
        if (!t.HasDone) t.DoneToken(Tokens.Done, 0, 0, 0);
    }

    // A procedure by name, or sp_executesql (by name or as procedure id 10).
    void Rpc(byte[] d, Tokens t)
    {
        var r = new RpcReader(d, BitConverter.ToInt32(d, 0));
        int nameLength = r.U16();
        string name = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "") : r.Chars(nameLength);
        r.U16(); // option flags
        try
        {
            var ps = new List<(string Name, object Value)>();
            while (r.AtParam) ps.Add(r.Param());
            name = name.Replace("[", "").Replace("]", "");
            name = name.Substring(name.LastIndexOf('.') + 1);
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                ExecuteSql(t, ps);
            else
                CallProcedure(t, name, ps);
            t.ReturnStatus(0);
            t.DoneToken(Tokens.DoneProc, 0, 0, 0);
        }
        catch (Exception e)
        {
            t.Error(Message(e));
            t.DoneToken(Tokens.DoneProc, Tokens.DoneError, 0, 0);
        }
    }

    // @stmt, @params (the declaration, not needed), then the values; @name becomes $n.
    void ExecuteSql(Tokens t, List<(string Name, object Value)> ps)
    {
        var values = ps.Skip(2).ToList();
        var numbers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < values.Count; i++) numbers[values[i].Name.TrimStart('@')] = i + 1;
        Execute(t, Tokens.DoneInProc, TSql.Translate((string)ps[0].Value, numbers), values.Select(v => v.Value), null);
    }

    // The PostgreSQL function of that name, parameters by name, in one transaction: one result set per
    // refcursor it returns, none for void, else its rows.
    void CallProcedure(Tokens t, string name, List<(string Name, object Value)> ps)
    {
        string function = name.ToLowerInvariant();
        string call = function + "(" + string.Join(", ", ps.Select((p, i) => p.Name.TrimStart('@').ToLowerInvariant() + " => $" + (i + 1))) + ")";
        var values = ps.Select(p => p.Value).ToList();
        using var tx = pg.BeginTransaction();
        string returns;
        using (var lookup = new NpgsqlCommand("SELECT prorettype::regtype::text FROM pg_proc WHERE proname = $1 AND pg_function_is_visible(oid) LIMIT 1", pg, tx))
        {
            lookup.Parameters.Add(new NpgsqlParameter { Value = function });
            returns = lookup.ExecuteScalar() as string ?? throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");
        }
        if (returns == "refcursor")
        {
            var cursors = new List<string>();
            using (var cmd = Command("SELECT * FROM " + call, values, tx))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read()) cursors.Add(reader.GetString(0));
            foreach (string cursor in cursors)
                Execute(t, Tokens.DoneInProc, "FETCH ALL FROM \"" + cursor.Replace("\"", "\"\"") + "\"", null, tx);
        }
        else if (returns == "void")
        {
            using var cmd = Command("SELECT " + call, values, tx);
            cmd.ExecuteNonQuery();
        }
        else
            Execute(t, Tokens.DoneInProc, "SELECT * FROM " + call, values, tx);
        tx.Commit();
    }

    NpgsqlCommand Command(string sql, IEnumerable<object> values, NpgsqlTransaction tx)
    {
        var cmd = new NpgsqlCommand(sql, pg, tx);
        foreach (var v in values ?? Enumerable.Empty<object>())
            cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = Text(v) });
        return cmd;
    }

    // Each result set, then the row counts of inserts, updates and deletes.
    void Execute(Tokens t, byte done, string sql, IEnumerable<object> values, NpgsqlTransaction tx)
    {
        using var cmd = Command(sql, values, tx);
        using var reader = cmd.ExecuteReader();
        do
        {
            if (reader.FieldCount > 0) WriteResult(t, done, reader);
        } while (reader.NextResult());
#pragma warning disable CS0618 // per-statement counts of a multi-statement command
        foreach (var s in reader.Statements)
#pragma warning restore CS0618
        {
            int cmdCode = s.StatementType switch
            {
                StatementType.Insert => CmdInsert, StatementType.Update => CmdUpdate, StatementType.Delete => CmdDelete, _ => 0,
            };
            if (cmdCode != 0) t.DoneToken(done, Tokens.DoneCount, cmdCode, s.RecordsAffected);
        }
    }

    // Column kinds: 2, 4, 8 integers, N numeric, F float, B bool, D date and time, X bytea, S text (and the rest).
    static void WriteResult(Tokens t, byte done, NpgsqlDataReader r)
    {
        int n = r.FieldCount;
        var kinds = new char[n];
        var scales = new int[n];
        var plp = new bool[n];
        for (int i = 0; i < n; i++)
        {
            kinds[i] = r.GetPostgresType(i).InternalName switch
            {
                "int2" => '2', "int4" => '4', "int8" => '8', "numeric" => 'N', "float4" or "float8" => 'F', "bool" => 'B',
                "timestamp" or "timestamptz" or "date" => 'D', "bytea" => 'X', _ => 'S',
            };
            var typmod = Regex.Match(r.GetDataTypeName(i), @"\((\d+)(?:,\s*(\d+))?\)");
            scales[i] = !typmod.Success ? -1 : typmod.Groups[2].Success ? int.Parse(typmod.Groups[2].Value) : 0;
        }
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++)
            {
                object v = r.IsDBNull(i) ? null : r.GetValue(i);
                if (v != null && kinds[i] == 'S') v = Text(v);
                row[i] = v;
            }
            rows.Add(row);
        }
        // numeric without a declared scale: the largest scale among the values, at most 10;
        // text longer than 4000 characters: nvarchar(max).
        for (int i = 0; i < n; i++)
        {
            if (kinds[i] == 'N' && scales[i] < 0)
                scales[i] = Math.Min(10, rows.Select(row => row[i] is decimal m ? (int)m.Scale : 0).DefaultIfEmpty(0).Max());
            if (kinds[i] == 'S') plp[i] = rows.Any(row => row[i] is string s && s.Length > 4000);
        }

        t.U8(0x81);
        t.U16(n);
        for (int i = 0; i < n; i++)
        {
            t.I32(0);      // user type
            t.U16(1);      // nullable
            switch (kinds[i])
            {
                case '2': case '4': case '8': t.U8(0x26); t.U8(kinds[i] - '0'); break;
                case 'N': t.U8(0x6A); t.U8(17); t.U8(38); t.U8(scales[i]); break;
                case 'F': t.U8(0x6D); t.U8(8); break;
                case 'B': t.U8(0x68); t.U8(1); break;
                case 'D': t.U8(0x6F); t.U8(8); break;
                case 'X': t.U8(0xA5); t.U16(0xFFFF); break;
                default: t.U8(0xE7); t.U16(plp[i] ? 0xFFFF : 8000); t.Bytes(Tokens.Collation); break;
            }
            t.BVarChar(r.GetName(i));
        }
        foreach (var row in rows)
        {
            t.U8(0xD1);
            for (int i = 0; i < n; i++)
            {
                object v = row[i];
                if (v == null && kinds[i] != 'S' && kinds[i] != 'X') { t.U8(0); continue; }
                switch (kinds[i])
                {
                    case '2': t.U8(2); t.U16(Convert.ToInt16(v)); break;
                    case '4': t.U8(4); t.I32(Convert.ToInt32(v)); break;
                    case '8': t.U8(8); t.I64(Convert.ToInt64(v)); break;
                    case 'N': t.DecimalN((decimal)v, scales[i]); break;
                    case 'F': t.U8(8); t.F64(Convert.ToDouble(v)); break;
                    case 'B': t.U8(1); t.U8((bool)v ? 1 : 0); break;
                    case 'D': t.DateTimeN(v is DateOnly day ? day.ToDateTime(TimeOnly.MinValue) : ((DateTime)v).Kind == DateTimeKind.Utc ? ((DateTime)v).ToLocalTime() : (DateTime)v); break;
                    case 'X': t.Plp((byte[])v); break;
                    default:
                        var bytes = v == null ? null : Encoding.Unicode.GetBytes((string)v);
                        if (plp[i]) t.Plp(bytes);
                        else if (bytes == null) t.U16(0xFFFF);
                        else { t.U16(bytes.Length); t.Bytes(bytes); }
                        break;
                }
            }
        }
        t.DoneToken(done, Tokens.DoneCount, CmdSelect, rows.Count);
    }

    // A value as PostgreSQL text: dates as ISO, bools as t/f, numbers in invariant culture.
    static object Text(object v) => v switch
    {
        null => DBNull.Value,
        string s => s,
        bool b => b ? "t" : "f",
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => v.ToString(),
    };

    static string Message(Exception e) => e is PostgresException pe ? pe.MessageText : e.Message;
}
