// Stand-in for SQL Server used for running and testing the program on Linux (SQLite storage).
// Tds.cs: the part of TDS 7.4 that System.Data.SqlClient (Mono) speaks: packets, PRELOGIN, LOGIN7 and the
// tokens of a reply (ENVCHANGE, LOGINACK, COLMETADATA, ROW, ERROR, DONE).
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// TdsStream frames messages: Read joins the packets of one client message until a header has the
/// end-of-message bit, keeping the first packet's type and status, and Write cuts a reply into
/// packets of at most PacketSize, numbering them with a counter kept across calls. Tokens appends
/// reply tokens to one buffer through a UTF-16 BinaryWriter, so a reply is built by calling its
/// methods in token order and passing ToArray to Write. Row writes values by position, so its
/// Column list must match the one given to ColMetadata.
/// </summary>
enum Kind { Int, BigInt, Float, Bit, Decimal, DateTime, NVarChar, NVarCharMax }

sealed class Column
{
    public string Name;
    public Kind Kind;
    public int Scale;
}

// Reads and writes whole TDS messages on a stream.
sealed class TdsStream(Stream net)
{
    public int PacketSize = 4096;
    byte packetId;

    // One client message: its type, the status of its first packet and the joined payload; null at end of stream.
    public (byte Type, byte Status, byte[] Data)? Read()
    {
        var body = new MemoryStream();
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            var head = ReadExact(8);
            if (head == null) return null;
            if (first) { type = head[0]; status = head[1]; }
            var data = ReadExact(BinaryPrimitives.ReadUInt16BigEndian(head.AsSpan(2)) - 8);
            if (data == null) return null;
            body.Write(data);
            if ((head[1] & 0x01) != 0) return (type, status, body.ToArray());
        }
    }

    byte[] ReadExact(int n)
    {
        var buf = new byte[n];
        for (int got = 0; got < n;)
        {
            int r = net.Read(buf, got, n - got);
            if (r <= 0) return null;
            got += r;
        }
        return buf;
    }

    // Sends a reply (type 0x04), split at the packet size.
    public void Write(byte[] payload)
    {
        int room = PacketSize - 8, pos = 0;
        do
        {
            int n = Math.Min(room, payload.Length - pos);
            var head = new byte[8];
            head[0] = 0x04;
            head[1] = (byte)(pos + n == payload.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(head.AsSpan(2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(head.AsSpan(4), 0x0033);
            head[6] = ++packetId;
            net.Write(head);
            net.Write(payload, pos, n);
            pos += n;
        } while (pos < payload.Length);
        net.Flush();
    }
}

// Builds the tokens of one reply.
sealed class Tokens
{
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    static readonly DateTime Epoch = new(1900, 1, 1);
    readonly MemoryStream ms = new();
    readonly BinaryWriter w;

    public Tokens() { w = new BinaryWriter(ms, Encoding.Unicode); }

    public bool IsEmpty => ms.Length == 0;
    public byte[] ToArray() => ms.ToArray();

    void BVarchar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    public static byte[] PreloginReply()
    {
        // VERSION at 11 (6 bytes), ENCRYPTION at 17 (1 byte: 0x02 = not supported), terminator.
        return [0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF,
                0x10, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02];
    }

    // LOGIN7: returns the database asked for ("" when none) and the packet size.
    public static (string Database, int PacketSize) ParseLogin(byte[] d)
    {
        int packet = (int)BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(8));
        int off = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(68)), len = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(70));
        return (Encoding.Unicode.GetString(d, off, len * 2), packet);
    }

    public void EnvChange(byte type, string now, string before)
    {
        var text = new Tokens();
        text.w.Write(type); text.BVarchar(now); text.BVarchar(before);
        w.Write((byte)0xE3); w.Write((ushort)text.ms.Length); w.Write(text.ToArray());
    }

    public void EnvCollation()
    {
        w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7);
        w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
    }

    public void LoginAck()
    {
        const string prog = "Microsoft SQL Server";
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
        w.Write((byte)1); w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarchar(prog);
        w.Write(new byte[] { 16, 0, 0x10, 0x00 });
    }

    public void Done(ushort status, long count)
    {
        w.Write((byte)0xFD); w.Write(status); w.Write((ushort)0); w.Write(count);
    }

    public void Error(int number, string message, int line)
    {
        if (message.Length > 4000) message = message[..4000];
        const string server = "SQLSTANDIN";
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        // State is always 1 and class always 16 here, whereas SQL Server sends each error's own
        // state and severity.
        w.Write(number); w.Write((byte)1); w.Write((byte)16);
        w.Write((ushort)message.Length); w.Write(Encoding.Unicode.GetBytes(message));
        BVarchar(server); BVarchar(""); w.Write(line);
    }

    public void ColMetadata(List<Column> cols)
    {
        w.Write((byte)0x81); w.Write((ushort)cols.Count);
        foreach (var c in cols)
        {
            w.Write(0u); w.Write((ushort)1);
            switch (c.Kind)
            {
                case Kind.Int: w.Write(new byte[] { 0x26, 4 }); break;
                case Kind.BigInt: w.Write(new byte[] { 0x26, 8 }); break;
                case Kind.Float: w.Write(new byte[] { 0x6D, 8 }); break;
                case Kind.Bit: w.Write(new byte[] { 0x68, 1 }); break;
                case Kind.DateTime: w.Write(new byte[] { 0x6F, 8 }); break;
                case Kind.Decimal: w.Write(new byte[] { 0x6A, 17, 38, (byte)c.Scale }); break;
                // Every NVarChar column is announced with a maximum of 8000 bytes, whatever its
                // declared length, where SQL Server reports the declared one.
                case Kind.NVarChar: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
                case Kind.NVarCharMax: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
            }
            BVarchar(c.Name.Length > 128 ? c.Name[..128] : c.Name);
        }
    }

    // One ROW; the values are those of SQLite (long, double, string, byte[], DBNull) already fitting each column's kind.
    public void Row(List<Column> cols, object[] values)
    {
        w.Write((byte)0xD1);
        for (int i = 0; i < cols.Count; i++)
        {
            var v = values[i];
            bool isNull = v is null || v is DBNull;
            switch (cols[i].Kind)
            {
                case Kind.Int: if (isNull) w.Write((byte)0); else { w.Write((byte)4); w.Write((int)Convert.ToInt64(v)); } break;
                case Kind.BigInt: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(v)); } break;
                case Kind.Float: if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(v)); } break;
                case Kind.Bit: if (isNull) w.Write((byte)0); else { w.Write((byte)1); w.Write((byte)(Convert.ToInt64(v) != 0 ? 1 : 0)); } break;
                case Kind.DateTime:
                    if (isNull) { w.Write((byte)0); break; }
                    var dt = Dates.Parse((string)v).Value;
                    w.Write((byte)8); w.Write((dt.Date - Epoch).Days);
                    w.Write((uint)Math.Min(25919999, Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3)));
                    break;
                case Kind.Decimal:
                    if (isNull) { w.Write((byte)0); break; }
                    var scaled = Math.Round(Convert.ToDecimal(v) * (decimal)Math.Pow(10, cols[i].Scale));
                    var bytes = new byte[16];
                    new BigInteger(Math.Abs(scaled)).TryWriteBytes(bytes, out _, isUnsigned: true);
                    w.Write((byte)17); w.Write((byte)(scaled < 0 ? 0 : 1)); w.Write(bytes);
                    break;
                case Kind.NVarChar:
                    if (isNull) { w.Write((ushort)0xFFFF); break; }
                    var b = Encoding.Unicode.GetBytes(Text(v));
                    w.Write((ushort)b.Length); w.Write(b);
                    break;
                case Kind.NVarCharMax:
                    if (isNull) { w.Write(ulong.MaxValue); break; }
                    var m = Encoding.Unicode.GetBytes(Text(v));
                    w.Write((ulong)m.Length);
                    if (m.Length > 0) { w.Write(m.Length); w.Write(m); }
                    w.Write(0);
                    break;
            }
        }
    }

    public static string Text(object v) => v switch
    {
        double d => d.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
        byte[] b => Convert.ToBase64String(b),
        _ => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture),
    };
}
