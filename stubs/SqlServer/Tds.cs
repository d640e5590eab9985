// Stand-in for SQL Server (TDS server over PostgreSQL) for the back-office application:
// TDS packets, the tokens of a response and the parameters of an RPC request.
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

// Messages split into packets of the negotiated size.
class TdsPort
{
    readonly Stream stream;
    public int PacketSize = 4096;

    public TdsPort(Stream stream) => this.stream = stream;

    // One whole message, or null when the client has gone. A reset-connection status bit needs nothing here:
    // each request already runs on its own.
    public byte[] Read(out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadExact(header)) return null;
            type = header[0];
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!ReadExact(body)) return null;
            message.Write(body);
            if ((header[1] & 1) != 0) return message.ToArray();
        }
    }

    public void Write(byte type, byte[] data)
    {
        int chunk = PacketSize - 8, offset = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(chunk, data.Length - offset);
            var packet = new byte[n + 8];
            packet[0] = type;
            packet[1] = (byte)(offset + n == data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(n + 8));
            // Bytes 4 and 5 of the header, the session id, stay zero here, whereas SQL Server
            // fills them with the session's id.
            packet[6] = id++;
            Array.Copy(data, offset, packet, 8, n);
            stream.Write(packet);
            offset += n;
        } while (offset < data.Length);
        stream.Flush();
    }

    bool ReadExact(byte[] buffer)
    {
        for (int got = 0, n; got < buffer.Length; got += n)
            if ((n = stream.Read(buffer, got, buffer.Length - got)) == 0) return false;
        return true;
    }
}

// The tokens of one response, little-endian.
class Tokens
{
    public const ushort DoneMore = 1, DoneError = 2, DoneCount = 0x10, DoneAttention = 0x20;
    public const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    // SQL_Latin1_General_CP1_CI_AS
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly MemoryStream ms = new();
    readonly BinaryWriter w;
    int lastDone = -1;

    public Tokens() => w = new BinaryWriter(ms);

    public bool HasDone => lastDone >= 0;
    public byte[] ToArray() { w.Flush(); return ms.ToArray(); }

    public void U8(int v) => w.Write((byte)v);
    public void U16(int v) => w.Write((ushort)v);
    public void I32(int v) => w.Write(v);
    public void I64(long v) => w.Write(v);
    public void F64(double v) => w.Write(v);
    public void Bytes(byte[] v) => w.Write(v);
    public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    // DONE, DONEPROC or DONEINPROC; the one before it gets DONE_MORE.
    public void DoneToken(byte token, int status, int curCmd, long rows)
    {
        w.Flush();
        if (lastDone >= 0) ms.GetBuffer()[lastDone] |= (byte)DoneMore;
        U8(token);
        lastDone = (int)ms.Position;
        U16(status);
        U16(curCmd);
        I64(rows);
    }

    public void Error(string message, int number = 50000, int cls = 16)
    {
        if (message.Length > 4000) message = message.Substring(0, 4000);
        U8(0xAA);
        U16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + 1 + 4);
        I32(number);
        U8(1);
        U8(cls);
        UsVarChar(message);
        // The server name goes out empty and the state and line number are fixed at 1, whereas SQL
        // Server sends its own server name and the real state and line.
        BVarChar("");
        BVarChar("");
        I32(1);
    }

    public void EnvChange(int type, string value, string old)
    {
        U8(0xE3);
        U16(3 + (value.Length + old.Length) * 2);
        U8(type);
        BVarChar(value);
        BVarChar(old);
    }

    public void CollationChange()
    {
        U8(0xE3);
        U16(8);
        U8(7);
        U8(Collation.Length);
        Bytes(Collation);
        U8(0);
    }

    public void LoginAck()
    {
        const string program = "Microsoft SQL Server";
        U8(0xAD);
        U16(1 + 4 + 1 + program.Length * 2 + 4);
        U8(1);
        Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarChar(program);
        Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
    }

    public void ReturnStatus(int value) { U8(0x79); I32(value); }

    // PLP: total length, one chunk, terminator; null as all ones.
    public void Plp(byte[] data)
    {
        if (data == null) { I64(-1); return; }
        I64(data.Length);
        if (data.Length > 0) { I32(data.Length); Bytes(data); }
        I32(0);
    }

    // A DECIMALN value of precision 38 at the given scale.
    public void DecimalN(decimal d, int scale)
    {
        d = Math.Round(d, Math.Min(scale, 28));
        int[] bits = decimal.GetBits(d);
        var magnitude = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
        magnitude *= BigInteger.Pow(10, scale - d.Scale);
        var bytes = new byte[16];
        magnitude.TryWriteBytes(bytes, out _, isUnsigned: true);
        U8(17);
        U8(d < 0 ? 0 : 1);
        Bytes(bytes);
    }

    // A DATETIME value: days since 1900-01-01 and 1/300 seconds since midnight.
    public void DateTimeN(DateTime dt)
    {
        int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
        long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 3 / 100000.0);
        if (ticks >= 25920000) { days++; ticks = 0; }
        U8(8);
        I32(days);
        I32((int)ticks);
    }
}

// Reads the name and parameters of an RPC request.
class RpcReader
{
    readonly byte[] b;
    int p;

    public RpcReader(byte[] data, int start) { b = data; p = start; }

    public bool AtParam => p < b.Length && b[p] != 0x80 && b[p] < 0xFE;
    public int U8() => b[p++];
    public int U16() { p += 2; return BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(p - 2)); }
    int I32() { p += 4; return BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(p - 4)); }
    byte[] Take(int n) { p += n; return b.AsSpan(p - n, n).ToArray(); }
    public string Chars(int n) => Encoding.Unicode.GetString(Take(n * 2));
    string BVarChar() => Chars(U8());

    byte[] Plp()
    {
        if (BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(p)) == ulong.MaxValue) { p += 8; return null; }
        p += 8;
        var data = new MemoryStream();
        for (int n; (n = I32()) != 0;) data.Write(Take(n));
        return data.ToArray();
    }

    // A parameter as name and CLR value (string, long, bool, double, decimal, DateTime or null).
    public (string Name, object Value) Param()
    {
        string name = BVarChar();
        U8(); // status flags
        int type = U8();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
                U8();
                int len = U8();
                return (name, len == 0 ? null : Fixed(type, len));
            case 0x30: return (name, Fixed(type, 1)); // INT1
            case 0x34: return (name, Fixed(type, 2)); // INT2
            case 0x38: return (name, Fixed(type, 4)); // INT4
            case 0x7F: return (name, Fixed(type, 8)); // INT8
            case 0x32: return (name, Fixed(0x68, 1)); // BIT
            case 0x3B: return (name, Fixed(0x6D, 4)); // FLT4
            case 0x3E: return (name, Fixed(0x6D, 8)); // FLT8
            case 0x3D: return (name, Fixed(0x6F, 8)); // DATETIME
            case 0x3A: return (name, Fixed(0x6F, 4)); // DATETIM4
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
            {
                U8(); U8();
                int scale = U8(), n = U8();
                if (n == 0) return (name, null);
                bool negative = U8() == 0;
                var m = Take(n - 1);
                var d = new decimal(BitConverter.ToInt32(m, 0), n > 5 ? BitConverter.ToInt32(m, 4) : 0,
                    n > 9 ? BitConverter.ToInt32(m, 8) : 0, negative, (byte)scale);
                return (name, d);
            }
            case 0x28: // DATEN
            {
                int n = U8();
                if (n == 0) return (name, null);
                var d = Take(3);
                return (name, new DateTime(1, 1, 1).AddDays(d[0] | d[1] << 8 | d[2] << 16));
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, VARCHAR, CHAR
            {
                int max = U16();
                // The five collation bytes are skipped, so the code page a client names there has
                // no effect. Non-Unicode text is always read as Latin-1, whereas SQL Server
                // decodes it by the collation's code page.
                Take(5);
                byte[] data;
                if (max == 0xFFFF) data = Plp();
                else { int n = U16(); data = n == 0xFFFF ? null : Take(n); }
                if (data == null) return (name, null);
                return (name, type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
            }
            case 0xF1: // XML
            {
                if (U8() != 0) { BVarChar(); BVarChar(); Chars(U16()); }
                var data = Plp();
                return (name, data == null ? null : Encoding.Unicode.GetString(data).TrimStart('\uFEFF'));
            }
            // Parameters of any other type, such as binary, money or uniqueidentifier, end the
            // request with this exception, whereas SQL Server accepts them.
            default:
                throw new NotSupportedException("Parameter " + name + " has an unsupported type (0x" + type.ToString("X2") + ").");
        }
    }

    object Fixed(int type, int len)
    {
        var d = Take(len);
        switch (type)
        {
            case 0x68: return d[0] != 0;
            case 0x6D: return len == 4 ? BitConverter.ToSingle(d) : BitConverter.ToDouble(d);
            case 0x6F:
                var day0 = new DateTime(1900, 1, 1);
                if (len == 4) return day0.AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2));
                return day0.AddDays(BitConverter.ToInt32(d, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, 4) * 10 / 3.0));
            default:
                return len switch { 1 => d[0], 2 => BitConverter.ToInt16(d), 4 => BitConverter.ToInt32(d), _ => (object)BitConverter.ToInt64(d) };
        }
    }
}
