// SQL Server stand-in (not SQL Server): writes the TDS tokens of one reply and sends them as
// packets of at most 4096 bytes.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    public class TokenWriter
    {
        private const byte TypeIntN = 0x26, TypeFloatN = 0x6D, TypeNVarChar = 0xE7, TypeVarBinary = 0xA5;
        public const int PacketSize = 4096;
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private MemoryStream _data = new MemoryStream();
        private BinaryWriter _writer;

        public TokenWriter()
        {
            _writer = new BinaryWriter(_data);
        }

        public void Append(TokenWriter other)
        {
            other._writer.Flush();
            other._data.WriteTo(_data);
        }

        public void Send(Stream stream)
        {
            _writer.Flush();
            byte[] data = _data.ToArray();
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length >= data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)((length + 8) & 0xFF);
                // The session id in bytes 4 and 5 of the packet header is left at zero, whereas
                // SQL Server fills it with the connection's session id.
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
            stream.Flush();
        }

        /// <summary>
        /// VERSION, ENCRYPTION (not supported), INSTOPT, THREADID and MARS (off).
        /// </summary>
        public void Prelogin()
        {
            byte[][] options = { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                _writer.Write((byte)i);
                WriteBigEndian((ushort)offset);
                WriteBigEndian((ushort)options[i].Length);
                offset += options[i].Length;
            }
            _writer.Write((byte)0xFF);
            foreach (byte[] option in options)
                _writer.Write(option);
        }

        private void WriteBigEndian(ushort value)
        {
            _writer.Write((byte)(value >> 8));
            _writer.Write((byte)(value & 0xFF));
        }

        private static byte[] BVarChar(string value)
        {
            byte[] text = Encoding.Unicode.GetBytes(value);
            byte[] result = new byte[text.Length + 1];
            result[0] = (byte)value.Length;
            text.CopyTo(result, 1);
            return result;
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            byte[] newBytes = BVarChar(newValue), oldBytes = BVarChar(oldValue);
            _writer.Write((byte)0xE3);
            _writer.Write((ushort)(1 + newBytes.Length + oldBytes.Length));
            _writer.Write(type);
            _writer.Write(newBytes);
            _writer.Write(oldBytes);
        }

        public void EnvChangeBytes(byte type, byte[] newValue)
        {
            _writer.Write((byte)0xE3);
            _writer.Write((ushort)(1 + 1 + newValue.Length + 1));
            _writer.Write(type);
            _writer.Write((byte)newValue.Length);
            _writer.Write(newValue);
            _writer.Write((byte)0);
        }

        public void LoginAck()
        {
            byte[] name = BVarChar("SQL Server stand-in");
            _writer.Write((byte)0xAD);
            _writer.Write((ushort)(1 + 4 + name.Length + 4));
            _writer.Write((byte)1);
            _writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            _writer.Write(name);
            _writer.Write(new byte[] { 12, 0, 0x07, 0xD0 });
        }

        public void Done(ushort status, ushort command, long rows)
        {
            _writer.Write((byte)0xFD);
            _writer.Write(status);
            _writer.Write(command);
            _writer.Write(rows);
        }

        public void Error(int number, byte severity, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            // The server name is always localhost and the procedure name is empty, and state and
            // line number are both written as 1. SQL Server sends its own server name and the
            // actual procedure, state and line of the error.
            byte[] server = BVarChar("localhost"), procedure = BVarChar(string.Empty);
            _writer.Write((byte)0xAA);
            _writer.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + procedure.Length + 4));
            _writer.Write(number);
            _writer.Write((byte)1);
            _writer.Write(severity);
            _writer.Write((ushort)message.Length);
            _writer.Write(text);
            _writer.Write(server);
            _writer.Write(procedure);
            _writer.Write(1);
        }

        /// <summary>
        /// One result set: each column typed by its values, whole numbers as BIGINT, other numbers
        /// as FLOAT, bytes as VARBINARY(MAX) and anything else as NVARCHAR(MAX).
        /// </summary>
        public void ResultSet(IDataReader reader)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            byte[] types = new byte[reader.FieldCount];
            for (int column = 0; column < types.Length; column++)
            {
                byte type = 0;
                foreach (object[] row in rows)
                {
                    object value = row[column];
                    // Each column's type comes only from its values, not from the query. Integers
                    // of any width share one 8-byte integer type. A mix of integers with float or
                    // decimal values becomes 8-byte FLOAT. Any other mix becomes NVARCHAR(MAX), as
                    // does a column holding only nulls or no rows. SQL Server instead reports each
                    // column's declared type, size and precision.
                    byte valueType = value is DBNull ? (byte)0 : value is long || value is int || value is short || value is byte || value is bool ? TypeIntN
                        : value is double || value is float || value is decimal ? TypeFloatN : value is byte[] ? TypeVarBinary : TypeNVarChar;
                    if (valueType == 0 || valueType == type) continue;
                    type = type == 0 || type == TypeIntN && valueType == TypeFloatN ? valueType : type == TypeFloatN && valueType == TypeIntN ? type : TypeNVarChar;
                }
                types[column] = type == 0 ? TypeNVarChar : type;
            }

            _writer.Write((byte)0x81);
            _writer.Write((ushort)types.Length);
            for (int column = 0; column < types.Length; column++)
            {
                _writer.Write((uint)0);
                _writer.Write((ushort)0x0001);
                _writer.Write(types[column]);
                if (types[column] == TypeIntN || types[column] == TypeFloatN)
                    _writer.Write((byte)8);
                else
                {
                    _writer.Write((ushort)0xFFFF);
                    if (types[column] == TypeNVarChar)
                        _writer.Write(Collation);
                }
                _writer.Write(BVarChar(reader.GetName(column)));
            }
            foreach (object[] row in rows)
            {
                _writer.Write((byte)0xD1);
                for (int column = 0; column < types.Length; column++)
                    WriteValue(types[column], row[column]);
            }
            Done(0x0011, 0xC1, rows.Count);
        }

        private void WriteValue(byte type, object value)
        {
            if (value is DBNull)
            {
                if (type == TypeIntN || type == TypeFloatN)
                    _writer.Write((byte)0);
                else
                    _writer.Write(ulong.MaxValue);
                return;
            }
            if (type == TypeIntN)
            {
                _writer.Write((byte)8);
                _writer.Write(Convert.ToInt64(value));
                return;
            }
            if (type == TypeFloatN)
            {
                _writer.Write((byte)8);
                _writer.Write(Convert.ToDouble(value));
                return;
            }
            byte[] bytes = type == TypeVarBinary ? (byte[])value : Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            _writer.Write((ulong)bytes.Length);
            if (bytes.Length > 0)
            {
                _writer.Write((uint)bytes.Length);
                _writer.Write(bytes);
            }
            _writer.Write((uint)0);
        }
    }
}
