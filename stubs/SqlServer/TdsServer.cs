// Stand-in for SQL Server, which does not run here: a TDS 7.4 endpoint on 127.0.0.1 that Mono's SqlClient logs in to
// without encryption, with the SQL login the stand-in was started with. Each batch is answered by the Store, which
// keeps the databases' tables; results go back as TDS tokens (COLMETADATA, ROW, DONE, ERROR).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    public class TdsServer : IDisposable
    {
        private readonly TcpListener m_listener;
        private readonly string m_user;
        private readonly string m_password;
        private readonly Store m_store;
        private Thread m_thread;

        public TdsServer(int port, string user, string password, Store store)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_user = user;
            m_password = password;
            m_store = store;
        }

        public int Port
        {
            get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            m_listener.Start();
            m_thread = new Thread(Accept) { IsBackground = true, Name = "TdsListener" };
            m_thread.Start();
        }

        public void Dispose()
        {
            m_listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "TdsSession" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var session = new Session(stream, this);
                try
                {
                    session.Run();
                }
                catch (IOException)
                {
                }
            }
        }

        private class Session
        {
            private const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, BulkLoad = 0x07, Login7 = 0x10, PreLogin = 0x12;
            private readonly Stream m_stream;
            private readonly TdsServer m_server;
            private string m_database;
            private int m_packetSize = 4096;
            private string m_bulk;

            public Session(Stream stream, TdsServer server)
            {
                m_stream = stream;
                m_server = server;
            }

            public void Run()
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(out type);
                    switch (type)
                    {
                        case PreLogin:
                            Send(PreLoginReply());
                            break;
                        case Login7:
                            if (!LogIn(message))
                                return;
                            break;
                        case SqlBatch:
                            string text = BatchText(message);
                            if (Environment.GetEnvironmentVariable("TDS_TRACE") != null)
                                Console.Error.WriteLine("batch: " + text);
                            if (System.Text.RegularExpressions.Regex.IsMatch(text, @"^\s*insert\s+bulk\s", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                                m_bulk = text;
                            Send(Answer(text));
                            break;
                        case BulkLoad:
                            Send(Load(message));
                            break;
                        case Attention:
                            Send(Done(0x0020, 0, 0));
                            break;
                        // RPC requests, which SqlClient sends for commands with parameters and for
                        // stored procedures, fall to this case and get an error, where SQL Server
                        // runs them; only plain batches and bulk loads are run here.
                        default:
                            Send(Error(40000, 16, string.Format("The stand-in does not take TDS messages of type {0}.", type)).Concat(Done(0x0002, 0, 0)).ToArray());
                            break;
                    }
                }
            }

            private byte[] ReadMessage(out byte type)
            {
                var message = new MemoryStream();
                byte status;
                var header = new byte[8];
                do
                {
                    ReadExactly(header);
                    type = header[0];
                    status = header[1];
                    int length = (header[2] << 8) | header[3];
                    var payload = new byte[length - 8];
                    ReadExactly(payload);
                    message.Write(payload, 0, payload.Length);
                }
                while ((status & 0x01) == 0);
                return message.ToArray();
            }

            private void ReadExactly(byte[] buffer)
            {
                int read = 0;
                while (read < buffer.Length)
                {
                    int n = m_stream.Read(buffer, read, buffer.Length - read);
                    if (n == 0)
                        throw new EndOfStreamException();
                    read += n;
                }
            }

            private void Send(byte[] message)
            {
                int chunk = m_packetSize - 8;
                byte packet = 1;
                for (int offset = 0; offset < message.Length || offset == 0; offset += chunk)
                {
                    int length = Math.Min(chunk, message.Length - offset);
                    bool last = offset + length >= message.Length;
                    var buffer = new byte[length + 8];
                    buffer[0] = Reply;
                    buffer[1] = (byte)(last ? 0x01 : 0x00);
                    buffer[2] = (byte)((length + 8) >> 8);
                    buffer[3] = (byte)(length + 8);
                    buffer[6] = packet++;
                    Array.Copy(message, offset, buffer, 8, length);
                    m_stream.Write(buffer, 0, buffer.Length);
                    if (last)
                        break;
                }
                m_stream.Flush();
            }

            /// <summary>
            /// VERSION, ENCRYPTION (not supported: nothing is encrypted), INSTOPT, THREADID and MARS
            /// </summary>
            private static byte[] PreLoginReply()
            {
                var options = new List<KeyValuePair<byte, byte[]>>
                {
                    new KeyValuePair<byte, byte[]>(0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }),
                    new KeyValuePair<byte, byte[]>(1, new byte[] { 2 }),
                    new KeyValuePair<byte, byte[]>(2, new byte[] { 0 }),
                    new KeyValuePair<byte, byte[]>(3, new byte[0]),
                    new KeyValuePair<byte, byte[]>(4, new byte[] { 0 })
                };
                var reply = new List<byte>();
                int offset = options.Count * 5 + 1;
                foreach (var option in options)
                {
                    reply.Add(option.Key);
                    reply.Add((byte)(offset >> 8));
                    reply.Add((byte)offset);
                    reply.Add((byte)(option.Value.Length >> 8));
                    reply.Add((byte)option.Value.Length);
                    offset += option.Value.Length;
                }
                reply.Add(0xFF);
                foreach (var option in options)
                    reply.AddRange(option.Value);
                return reply.ToArray();
            }

            private static string Field(byte[] login, int at, bool password = false)
            {
                int offset = BitConverter.ToUInt16(login, at);
                int length = BitConverter.ToUInt16(login, at + 2) * 2;
                var bytes = new byte[length];
                Array.Copy(login, offset, bytes, 0, length);
                if (password)
                {
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        int b = bytes[i] ^ 0xA5;
                        bytes[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
                    }
                }
                return Encoding.Unicode.GetString(bytes);
            }

            /// <summary>
            /// Takes the SQL login the stand-in was started with, and the database the client asks for
            /// </summary>
            private bool LogIn(byte[] login)
            {
                string user = Field(login, 40);
                string password = Field(login, 44, true);
                string database = Field(login, 68);
                m_packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(login, 8)));
                if (user != m_server.m_user || password != m_server.m_password)
                {
                    Send(Error(18456, 14, string.Format("Login failed for user '{0}'.", user)).Concat(Done(0x0002, 0, 0)).ToArray());
                    return false;
                }
                if (database.Length == 0)
                    database = m_server.m_store.DefaultDatabase;
                if (!m_server.m_store.HasDatabase(database))
                {
                    Send(Error(4060, 11, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", database)).Concat(Done(0x0002, 0, 0)).ToArray());
                    return false;
                }
                m_database = database;
                var reply = new Tokens();
                reply.EnvChange(1, database, "master");
                reply.EnvChangeBytes(7, new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
                reply.EnvChange(4, m_packetSize.ToString(), "4096");
                reply.LoginAck();
                reply.Done(0, 0, 0);
                Send(reply.ToArray());
                return true;
            }

            /// <summary>
            /// The text of a SQL batch, after its ALL_HEADERS
            /// </summary>
            private static string BatchText(byte[] message)
            {
                int headers = BitConverter.ToInt32(message, 0);
                return Encoding.Unicode.GetString(message, headers, message.Length - headers);
            }

            private byte[] Answer(string sql)
            {
                var reply = new Tokens();
                try
                {
                    var results = m_server.m_store.Execute(ref m_database, sql);
                    for (int i = 0; i < results.Count; i++)
                    {
                        Result result = results[i];
                        ushort more = (ushort)(i < results.Count - 1 ? 0x0001 : 0x0000);
                        if (result.Columns != null)
                        {
                            reply.Table(result);
                            reply.Done((ushort)(0x0010 | more), 0xC1, result.Rows.Count);
                        }
                        else
                        {
                            reply.Done((ushort)(0x0010 | more), 0xC3, result.RowsAffected);
                        }
                    }
                    if (results.Count == 0)
                        reply.Done(0, 0, 0);
                }
                catch (StoreException e)
                {
                    // Any error drops the results of statements in the same batch that had already
                    // succeeded, so the client sees only the error, where SQL Server sends those
                    // earlier results before it; every error also goes out at severity 16, where
                    // SQL Server gives each error its own severity.
                    reply = new Tokens();
                    reply.Error(e.Number, 16, e.Message);
                    reply.Done(0x0002, 0, 0);
                }
                return reply.ToArray();
            }

            /// <summary>
            /// The rows of a bulk load go into the table of the insert bulk statement before it
            /// </summary>
            private byte[] Load(byte[] message)
            {
                var reply = new Tokens();
                try
                {
                    List<string> names;
                    List<object[]> rows = Tokens.ReadBulkRows(message, out names);
                    int inserted = m_server.m_store.InsertBulk(m_database, m_bulk ?? string.Empty, names, rows);
                    reply.Done(0x0010, 0xC3, inserted);
                }
                catch (StoreException e)
                {
                    reply.Error(e.Number, 16, e.Message);
                    reply.Done(0x0002, 0, 0);
                }
                return reply.ToArray();
            }

            private static byte[] Error(int number, byte severity, string message)
            {
                var tokens = new Tokens();
                tokens.Error(number, severity, message);
                return tokens.ToArray();
            }

            private static byte[] Done(ushort status, ushort command, long rows)
            {
                var tokens = new Tokens();
                tokens.Done(status, command, rows);
                return tokens.ToArray();
            }
        }
    }

    /// <summary>
    /// A TDS token stream being written
    /// </summary>
    internal class Tokens
    {
        private readonly MemoryStream m_stream = new MemoryStream();
        private readonly BinaryWriter m_writer;

        public Tokens()
        {
            m_writer = new BinaryWriter(m_stream, Encoding.Unicode);
        }

        public byte[] ToArray()
        {
            m_writer.Flush();
            return m_stream.ToArray();
        }

        private static byte[] BVarChar(string text)
        {
            var bytes = Encoding.Unicode.GetBytes(text ?? string.Empty);
            return new[] { (byte)(text ?? string.Empty).Length }.Concat(bytes).ToArray();
        }

        private void Token(byte token, byte[] body)
        {
            m_writer.Write(token);
            m_writer.Write((ushort)body.Length);
            m_writer.Write(body);
        }

        public void EnvChange(byte type, string value, string old)
        {
            Token(0xE3, new[] { type }.Concat(BVarChar(value)).Concat(BVarChar(old)).ToArray());
        }

        public void EnvChangeBytes(byte type, byte[] value)
        {
            Token(0xE3, new[] { type, (byte)value.Length }.Concat(value).Concat(new byte[] { 0 }).ToArray());
        }

        public void LoginAck()
        {
            Token(0xAD, new byte[] { 1, 0x74, 0x00, 0x00, 0x04 }.Concat(BVarChar("Microsoft SQL Server")).Concat(new byte[] { 15, 0, 7, 0xD0 }).ToArray());
        }

        public void Error(int number, byte severity, string message)
        {
            var body = new List<byte>();
            body.AddRange(BitConverter.GetBytes(number));
            body.Add(1);
            body.Add(severity);
            body.AddRange(BitConverter.GetBytes((ushort)message.Length));
            body.AddRange(Encoding.Unicode.GetBytes(message));
            body.AddRange(BVarChar("SqlServer"));
            body.AddRange(BVarChar(string.Empty));
            body.AddRange(BitConverter.GetBytes(1));
            Token(0xAA, body.ToArray());
        }

        public void Done(ushort status, ushort command, long rows)
        {
            m_writer.Write((byte)0xFD);
            m_writer.Write(status);
            m_writer.Write(command);
            m_writer.Write(rows);
        }

        /// <summary>
        /// The TDS type of a column: INTN (1, 2, 4, 8), BITN, FLTN, GUIDN, NVARCHAR or BIGVARBINARY
        /// </summary>
        internal struct ColumnType
        {
            public byte Code;
            public int Length;
            public byte Scale;

            public static ColumnType Of(string sqlType, int scale = 0)
            {
                switch (sqlType)
                {
                    case "decimal": case "numeric": return new ColumnType { Code = 0x6A, Length = 17, Scale = (byte)scale };
                    // money and smallmoney go out as decimal columns with four places, where SQL
                    // Server sends them in its money types.
                    case "money": case "smallmoney": return new ColumnType { Code = 0x6A, Length = 17, Scale = 4 };
                    case "tinyint": return new ColumnType { Code = 0x26, Length = 1 };
                    case "smallint": return new ColumnType { Code = 0x26, Length = 2 };
                    case "int": return new ColumnType { Code = 0x26, Length = 4 };
                    case "bigint": return new ColumnType { Code = 0x26, Length = 8 };
                    case "bit": return new ColumnType { Code = 0x68, Length = 1 };
                    // real goes out as an 8-byte float like float, where SQL Server sends real as
                    // a 4-byte one.
                    case "float": case "real":
                        return new ColumnType { Code = 0x6D, Length = 8 };
                    case "uniqueidentifier": return new ColumnType { Code = 0x24, Length = 16 };
                    case "binary": case "varbinary": case "image": case "timestamp": case "rowversion":
                        return new ColumnType { Code = 0xA5, Length = 8000 };
                    // Every other SQL type, dates and times among them, goes out as NVARCHAR text,
                    // so a client reads such a column as strings, where SQL Server sends each in
                    // its own type.
                    default: return new ColumnType { Code = 0xE7, Length = 8000 };
                }
            }

            public static ColumnType Of(IEnumerable<object> values)
            {
                var list = values.Where(v => v != null && v != DBNull.Value).ToList();
                if (list.Count > 0 && list.All(v => v is long || v is int))
                    return Of(list.All(v => Convert.ToInt64(v) >= int.MinValue && Convert.ToInt64(v) <= int.MaxValue) ? "int" : "bigint");
                if (list.Count > 0 && list.All(v => v is double || v is long || v is int))
                    return Of("float");
                if (list.Count > 0 && list.All(v => v is byte[]))
                    return Of("varbinary");
                return Of("nvarchar");
            }
        }

        private void Metadata(List<string> names, ColumnType[] types)
        {
            m_writer.Write((byte)0x81);
            m_writer.Write((ushort)names.Count);
            for (int c = 0; c < names.Count; c++)
            {
                m_writer.Write(0u);
                m_writer.Write((ushort)0x0009);
                m_writer.Write(types[c].Code);
                if (types[c].Code == 0xE7 || types[c].Code == 0xA5)
                    m_writer.Write((ushort)types[c].Length);
                else
                    m_writer.Write((byte)types[c].Length);
                if (types[c].Code == 0xE7)
                    m_writer.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
                if (types[c].Code == 0x6A)
                    m_writer.Write(new byte[] { 38, types[c].Scale });
                m_writer.Write(BVarChar(names[c]));
            }
        }

        private void Value(ColumnType type, object value)
        {
            if (value == DBNull.Value)
                value = null;
            switch (type.Code)
            {
                case 0xE7:
                    if (value == null)
                    {
                        m_writer.Write((ushort)0xFFFF);
                        break;
                    }
                    string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    // Text longer than 4000 characters is cut to its first 4000, where SQL Server
                    // returns the whole value of an nvarchar(max) column.
                    if (text.Length > 4000)
                        text = text.Substring(0, 4000);
                    m_writer.Write((ushort)(text.Length * 2));
                    m_writer.Write(Encoding.Unicode.GetBytes(text));
                    break;
                case 0xA5:
                    var bytes = value as byte[] ?? (value == null ? null : Encoding.UTF8.GetBytes(value.ToString()));
                    m_writer.Write(bytes == null ? (ushort)0xFFFF : (ushort)Math.Min(bytes.Length, 8000));
                    if (bytes != null)
                        m_writer.Write(bytes, 0, Math.Min(bytes.Length, 8000));
                    break;
                default:
                    if (value == null)
                    {
                        m_writer.Write((byte)0);
                        break;
                    }
                    m_writer.Write((byte)type.Length);
                    if (type.Code == 0x6A)
                    {
                        decimal number = Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
                        var scaled = new System.Numerics.BigInteger(Math.Abs(Math.Round(number * (decimal)Math.Pow(10, type.Scale))));
                        m_writer.Write((byte)(number < 0 ? 0 : 1));
                        var digits = scaled.ToByteArray();
                        m_writer.Write(digits.Concat(new byte[16]).Take(16).ToArray());
                    }
                    else if (type.Code == 0x6D)
                        m_writer.Write(Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
                    else if (type.Code == 0x24)
                        m_writer.Write(Guid.Parse(value.ToString()).ToByteArray());
                    else if (type.Code == 0x68)
                        m_writer.Write((byte)(Convert.ToBoolean(value is string ? (object)((string)value != "0" && !((string)value).Equals("false", StringComparison.OrdinalIgnoreCase)) : value) ? 1 : 0));
                    else if (type.Length == 1)
                        m_writer.Write(Convert.ToByte(value));
                    else if (type.Length == 2)
                        m_writer.Write(Convert.ToInt16(value));
                    else if (type.Length == 4)
                        m_writer.Write(Convert.ToInt32(value));
                    else
                        m_writer.Write(Convert.ToInt64(value));
                    break;
            }
        }

        /// <summary>
        /// COLMETADATA and the ROWs of a result, typed by the result's SQL types, else by its values
        /// </summary>
        public void Table(Result result)
        {
            int count = result.Columns.Count;
            var types = new ColumnType[count];
            for (int c = 0; c < count; c++)
                types[c] = result.Types != null ? ColumnType.Of(result.Types[c], result.Scales == null ? 0 : result.Scales[c]) : ColumnType.Of(result.Rows.Select(r => r[c]));
            Metadata(result.Columns, types);
            foreach (object[] row in result.Rows)
            {
                m_writer.Write((byte)0xD1);
                for (int c = 0; c < count; c++)
                    Value(types[c], row[c]);
            }
        }

        /// <summary>
        /// The rows of a bulk load: its COLMETADATA, then each ROW read by the column types
        /// </summary>
        public static List<object[]> ReadBulkRows(byte[] message, out List<string> names)
        {
            var reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            names = new List<string>();
            var types = new List<ColumnType>();
            var rows = new List<object[]>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                byte token = reader.ReadByte();
                if (token == 0x81)
                {
                    int count = reader.ReadUInt16();
                    for (int c = 0; c < count; c++)
                    {
                        reader.ReadUInt32();
                        reader.ReadUInt16();
                        var type = new ColumnType { Code = reader.ReadByte() };
                        type.Length = type.Code == 0xE7 || type.Code == 0xA5 ? reader.ReadUInt16() : reader.ReadByte();
                        if (type.Code == 0xE7)
                            reader.ReadBytes(5);
                        if (type.Code == 0x6A || type.Code == 0x6C)
                        {
                            reader.ReadByte();
                            type.Scale = reader.ReadByte();
                        }
                        types.Add(type);
                        names.Add(Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2)));
                    }
                }
                else if (token == 0xD1)
                {
                    var row = new object[types.Count];
                    for (int c = 0; c < types.Count; c++)
                        row[c] = ReadValue(reader, types[c]);
                    rows.Add(row);
                }
                else
                {
                    break;
                }
            }
            return rows;
        }

        private static object ReadValue(BinaryReader reader, ColumnType type)
        {
            if (type.Code == 0xE7 || type.Code == 0xA5)
            {
                int length = reader.ReadUInt16();
                if (length == 0xFFFF)
                    return null;
                byte[] bytes = reader.ReadBytes(length);
                return type.Code == 0xE7 ? (object)Encoding.Unicode.GetString(bytes) : bytes;
            }
            int size = reader.ReadByte();
            if (size == 0)
                return null;
            switch (type.Code)
            {
                case 0x6A:
                case 0x6C:
                    bool positive = reader.ReadByte() == 1;
                    var magnitude = new System.Numerics.BigInteger(reader.ReadBytes(size - 1).Concat(new byte[] { 0 }).ToArray());
                    double real = (double)magnitude / Math.Pow(10, type.Scale);
                    return positive ? real : -real;
                case 0x6D: return size == 8 ? reader.ReadDouble() : reader.ReadSingle();
                case 0x24: return new Guid(reader.ReadBytes(16)).ToString();
                case 0x68: return (long)reader.ReadByte();
                default:
                    switch (size)
                    {
                        case 1: return (long)reader.ReadByte();
                        case 2: return (long)reader.ReadInt16();
                        case 4: return (long)reader.ReadInt32();
                        default: return reader.ReadInt64();
                    }
            }
        }
    }
}
