// SQL Server stand-in (not SQL Server): listens on a loopback TCP port and speaks the parts of
// TDS 7.4 that System.Data.SqlClient uses for a SQL login and plain SQL batches: PRELOGIN
// (encryption not supported), LOGIN7 (SQL authentication, any user; the database must be one of
// those served), and SQL batches answered with COLMETADATA, ROW, DONE and ERROR tokens.
//
// Usage: mono SqlServerStandIn.exe <port> <database script.sql> [<database script.sql> ...]
// Each script, batches split by GO lines, builds one database named after its file.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        private const byte PacketSqlBatch = 0x01, PacketAttention = 0x06, PacketLogin = 0x10, PacketPrelogin = 0x12;

        private Dictionary<string, StandInDatabase> _databases = new Dictionary<string, StandInDatabase>(StringComparer.OrdinalIgnoreCase);
        private TcpListener _listener;

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: SqlServerStandIn.exe <port> <database script.sql> [...]");
                Environment.Exit(2);
            }
            string[] scripts = new string[args.Length - 1];
            Array.Copy(args, 1, scripts, 0, scripts.Length);
            Start(int.Parse(args[0]), scripts);
            Console.WriteLine("Listening on 127.0.0.1:{0}", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Serves one database a script on the loopback port, in the background.
        /// </summary>
        public static TdsServer Start(int port, params string[] scripts)
        {
            TdsServer server = new TdsServer();
            foreach (string script in scripts)
            {
                StandInDatabase database = new StandInDatabase(script);
                server._databases[database.Name] = database;
                Console.WriteLine("Serving database {0}", database.Name);
            }
            server._listener = new TcpListener(IPAddress.Loopback, port);
            server._listener.Start();
            Thread accept = new Thread(delegate()
            {
                while (true)
                {
                    TcpClient client = server._listener.AcceptTcpClient();
                    Thread session = new Thread(delegate() { server.Serve(client); });
                    session.IsBackground = true;
                    session.Start();
                }
            });
            accept.IsBackground = true;
            accept.Start();
            return server;
        }

        private void Serve(TcpClient client)
        {
            StandInDatabase database = null;
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        TokenWriter reply = new TokenWriter();
                        switch (type)
                        {
                            case PacketPrelogin:
                                reply.Prelogin();
                                break;
                            case PacketLogin:
                                database = Login(message, reply);
                                break;
                            case PacketSqlBatch:
                                Batch(database, message, reply);
                                break;
                            case PacketAttention:
                                reply.Done(0x0020, 0, 0);
                                break;
                            default:
                                // Any other request, including the RPC requests SqlClient sends
                                // for parameterized commands and stored procedure calls, is
                                // refused here, where SQL Server would run it.
                                reply.Error(50000, 16, "The stand-in runs SQL batches only; this request is not supported.");
                                reply.Done(0x0002, 0, 0);
                                break;
                        }
                        reply.Send(stream);
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadFully(stream, header, 8))
                    return null;
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, body, body.Length))
                    return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        private StandInDatabase Login(byte[] login, TokenWriter reply)
        {
            string databaseName = LoginField(login, 68);
            string userName = LoginField(login, 40);
            StandInDatabase database = null;
            if (databaseName.Length == 0)
            {
                foreach (StandInDatabase first in _databases.Values) { database = first; break; }
            }
            else
                _databases.TryGetValue(databaseName, out database);
            // The password is never read, so any password logs in, and an empty database name
            // picks whichever served database the dictionary yields first rather than the login's
            // default database; SQL Server checks the password and reports a failed login (18456)
            // at severity 14, not 11.
            if (database == null || userName.Length == 0)
            {
                reply.Error(database == null ? 4060 : 18456, 11, database == null
                    ? string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", databaseName)
                    : "Login failed: the stand-in takes SQL logins only.");
                reply.Done(0x0002, 0, 0);
                return null;
            }
            reply.EnvChange(1, database.Name, "master");
            reply.EnvChangeBytes(7, TokenWriter.Collation);
            reply.EnvChange(4, TokenWriter.PacketSize.ToString(), TokenWriter.PacketSize.ToString());
            reply.LoginAck();
            reply.Done(0, 0, 0);
            return database;
        }

        private static string LoginField(byte[] login, int position)
        {
            int offset = login[position] | (login[position + 1] << 8);
            int length = login[position + 2] | (login[position + 3] << 8);
            return Encoding.Unicode.GetString(login, offset, length * 2);
        }

        private static void Batch(StandInDatabase database, byte[] message, TokenWriter reply)
        {
            // TDS 7.2 and later start a batch with ALL_HEADERS, whose first DWORD is its length.
            int headers = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            try
            {
                TokenWriter results = new TokenWriter();
                int changed = database.Execute(sql, delegate(IDataReader reader) { results.ResultSet(reader); });
                reply.Append(results);
                // The whole batch ends with one DONE carrying a single row count, and any failure
                // becomes error 50000 with SQLite's message; SQL Server sends a DONE for each
                // statement and uses its own error numbers.
                reply.Done(0x0010, 0, changed);
            }
            catch (Exception ex)
            {
                reply.Error(50000, 16, ex.Message);
                reply.Done(0x0002, 0, 0);
            }
        }
    }
}
