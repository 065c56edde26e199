// Stand-in for the SQL Server that holds ExamData, not SQL Server itself. It speaks just enough TDS 7.4
// on 127.0.0.1 for what index.aspx sends through System.Data.SqlClient: the login, the AddNewUser RPC
// and SqlBulkCopy into tAnswer; anything else gets an error. It keeps tUser and tAnswer in FOLDER as
// tab-separated UTF-8 files, a line a row, NULL written as NULL.
// Usage: mono SqlServer.exe FOLDER [PORT]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Every failure is sent as error 50000, state 1, class 16 with one generic text, whereas SQL
/// Server gives each error its own number and message.
/// </summary>
class SqlServer
{
    const byte IntN = 0x26, VarChar = 0xA7, NVarChar = 0xE7, VarBinary = 0xA5;
    // Chinese_PRC_CI_AS: LCID 2052 (code page 936), ignoring case, kana and width.
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    static readonly Encoding Gbk = Encoding.GetEncoding(936), Ucs2 = Encoding.Unicode;
    static readonly (string Name, byte Type, int Size)[] AnswerTable = { ("fUserID", IntN, 4), ("fQuestionID", IntN, 4), ("fAnswer", VarChar, 50) };
    const string MetadataQuery = "select @@trancount; SET FMTONLY ON select * from tAnswer SET FMTONLY OFF exec ..sp_tablecollations_100 N'.[tAnswer]'";
    static readonly object Files = new object();
    static string folder;

    static void Main(string[] args)
    {
        folder = args[0];
        Directory.CreateDirectory(folder);
        var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 1433);
        listener.Start();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)).Start();
        }
    }

    // Reads each message, whose last packet has status bit 1, and answers it in one packet.
    static void Serve(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
            try
            {
                var net = new BinaryReader(stream);
                while (true)
                {
                    var message = new MemoryStream();
                    byte type, status;
                    do
                    {
                        type = net.ReadByte();
                        status = net.ReadByte();
                        int length = net.ReadByte() << 8 | net.ReadByte();
                        net.ReadBytes(4);
                        byte[] body = net.ReadBytes(length - 8);
                        message.Write(body, 0, body.Length);
                    } while ((status & 1) == 0);
                    byte[] reply = Reply(type, new BinaryReader(new MemoryStream(message.ToArray())));
                    stream.Write(new byte[] { 4, 1, (byte)((reply.Length + 8) >> 8), (byte)(reply.Length + 8), 0, 0, 1, 0 }.Concat(reply).ToArray(), 0, reply.Length + 8);
                }
            }
            catch (IOException)
            {
            }
    }

    static byte[] Reply(byte type, BinaryReader r)
    {
        var w = new BinaryWriter(new MemoryStream());
        string unknown;
        try
        {
            unknown = Respond(type, r, w);
        }
        catch (Exception e)
        {
            unknown = e.Message;
        }
        if (unknown != null)
        {
            string text = "The ExamData stand-in does not know: " + unknown;
            w = new BinaryWriter(new MemoryStream());
            Token(w, 0xAA, b => { b.Write(50000); b.Write(new byte[] { 1, 16 }); b.Write((ushort)text.Length); b.Write(Ucs2.GetBytes(text)); b.Write(new byte[6]); });
            Done(w, 0xFD, 2, 0);
        }
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    // Writes the answer to one message and gives null, or gives what it does not know.
    static string Respond(byte type, BinaryReader r, BinaryWriter w)
    {
        if (type == 0x12) // PRELOGIN: version 9.0, encryption not supported, so no TLS
            w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 9, 0, 0, 0, 0, 0, 2 });
        else if (type == 0x10) // LOGIN7: any login is taken
        {
            Token(w, 0xE3, b => { b.Write((byte)1); BVarChar(b, "ExamData"); BVarChar(b, "master"); });
            Token(w, 0xE3, b => { b.Write(new byte[] { 7, 5 }); b.Write(Collation); b.Write((byte)0); });
            Token(w, 0xAD, b => { b.Write(new byte[] { 1, 0x74, 0, 0, 4 }); BVarChar(b, "ExamData stand-in"); b.Write(new byte[] { 9, 0, 0, 0 }); });
            Done(w, 0xFD, 0, 0);
        }
        else if (type == 0x07) // the rows of a bulk load, after its column metadata
        {
            r.ReadByte();
            var columns = Enumerable.Range(0, r.ReadUInt16()).Select(i => { r.ReadBytes(6); byte t = TypeInfo(r); return (Name: ReadBVarChar(r), Type: t); }).ToArray();
            int rows = 0;
            for (; r.ReadByte() == 0xD1; rows++)
            {
                var row = columns.ToDictionary(c => c.Name, c => Value(r, c.Type));
                // Bulk rows are matched to tAnswer by column name only: unknown names are dropped
                // and missing ones are stored as NULL, with none of SQL Server's checks of types,
                // lengths or constraints.
                Append("tAnswer", AnswerTable.Select(c => row.TryGetValue(c.Name, out object v) ? v : null).ToArray());
            }
            Done(w, 0xFD, 0x10, rows);
        }
        else if (type == 0x01 || type == 0x03)
        {
            r.ReadBytes(r.ReadInt32() - 4); // ALL_HEADERS
            return type == 0x01 ? Batch(r, w) : Rpc(r, w);
        }
        else
            return "packet type " + type;
        return null;
    }

    static string Batch(BinaryReader r, BinaryWriter w)
    {
        string sql = Ucs2.GetString(r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position)));
        if (sql.StartsWith("insert bulk tAnswer "))
        {
            // The insert bulk statement is accepted without reading its column list or options,
            // which SQL Server would check against the table.
            Done(w, 0xFD, 0, 0);
            return null;
        }
        // Any batch other than this exact metadata text comes back as an error, where SQL Server
        // would run it.
        if (sql != MetadataQuery)
            return sql;
        var tranCount = new[] { ("", IntN, 4) };
        Columns(w, tranCount);
        Row(w, tranCount, 0);
        Done(w, 0xFD, 0x11, 1);
        Columns(w, AnswerTable);
        Done(w, 0xFD, 0x01, 0);
        var collations = new[] { ("colid", IntN, 4), ("name", NVarChar, 256), ("tds_collation_100", VarBinary, 5), ("collation_name", NVarChar, 256) };
        Columns(w, collations);
        for (int i = 0; i < AnswerTable.Length; i++)
        {
            bool text = AnswerTable[i].Type == VarChar;
            Row(w, collations, i + 1, AnswerTable[i].Name, text ? Collation : null, text ? "Chinese_PRC_CI_AS" : null);
        }
        Done(w, 0xFD, 0x10, AnswerTable.Length);
        return null;
    }

    static string Rpc(BinaryReader r, BinaryWriter w)
    {
        string procedure = Ucs2.GetString(r.ReadBytes(r.ReadUInt16() * 2));
        if (procedure != "AddNewUser")
            return "procedure " + procedure;
        r.ReadUInt16();
        var parameters = new Dictionary<string, object>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = ReadBVarChar(r);
            r.ReadByte();
            parameters[name] = Value(r, TypeInfo(r));
        }
        int id;
        lock (Files)
        {
            string users = Path.Combine(folder, "tUser.tsv");
            id = File.Exists(users) ? File.ReadAllLines(users).Length + 1 : 1;
            Append("tUser", id, parameters["@fUserName"], parameters["@fPhone"], parameters["@fIDCard"]);
        }
        w.Write((byte)0x79); // RETURNSTATUS 0, then RETURNVALUE @fUserID
        w.Write(0);
        w.Write(new byte[] { 0xAC, 3, 0 });
        BVarChar(w, "@fUserID");
        w.Write(new byte[] { 1, 0, 0, 0, 0, 1, 0, IntN, 4, 4 });
        w.Write(id);
        Done(w, 0xFE, 0, 1);
        return null;
    }

    static void Append(string table, params object[] values)
    {
        lock (Files)
            File.AppendAllText(Path.Combine(folder, table + ".tsv"), string.Join("\t", values.Select(v => v ?? "NULL")) + "\n");
    }

    static byte TypeInfo(BinaryReader r)
    {
        byte type = r.ReadByte();
        if (type != IntN && type != VarChar)
            throw new NotSupportedException("type " + type);
        r.ReadBytes(type == IntN ? 1 : 7);
        return type;
    }

    static object Value(BinaryReader r, byte type)
    {
        if (type == IntN)
            return r.ReadByte() == 0 ? null : (object)r.ReadInt32();
        int length = r.ReadUInt16();
        return length == 0xFFFF ? null : Gbk.GetString(r.ReadBytes(length));
    }

    static void Columns(BinaryWriter w, (string Name, byte Type, int Size)[] columns)
    {
        w.Write((byte)0x81);
        w.Write((ushort)columns.Length);
        foreach (var c in columns)
        {
            w.Write(new byte[] { 0, 0, 0, 0, 1, 0, c.Type });
            if (c.Type == IntN)
                w.Write((byte)c.Size);
            else
                w.Write((ushort)c.Size);
            if (c.Type == VarChar || c.Type == NVarChar)
                w.Write(Collation);
            BVarChar(w, c.Name);
        }
    }

    static void Row(BinaryWriter w, (string Name, byte Type, int Size)[] columns, params object[] values)
    {
        w.Write((byte)0xD1);
        for (int i = 0; i < columns.Length; i++)
            if (columns[i].Type == IntN)
            {
                w.Write((byte)4);
                w.Write((int)values[i]);
            }
            else
            {
                byte[] bytes = values[i] as byte[] ?? (values[i] == null ? null : Ucs2.GetBytes((string)values[i]));
                w.Write((ushort)(bytes?.Length ?? 0xFFFF));
                w.Write(bytes ?? new byte[0]);
            }
    }

    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
    {
        var b = new BinaryWriter(new MemoryStream());
        body(b);
        byte[] bytes = ((MemoryStream)b.BaseStream).ToArray();
        w.Write(token);
        w.Write((ushort)bytes.Length);
        w.Write(bytes);
    }

    static void Done(BinaryWriter w, byte token, ushort status, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(rows);
    }

    static void BVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Ucs2.GetBytes(text));
    }

    static string ReadBVarChar(BinaryReader r) => Ucs2.GetString(r.ReadBytes(r.ReadByte() * 2));
}
