// SQL Server stand-in: writes the TDS tokens of a reply (ENVCHANGE, LOGINACK, COLMETADATA, ROW, DONE,
// RETURNSTATUS, ERROR). Every result column is sent as a nullable TDS type chosen from its .NET type.
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    public sealed class TdsWriter
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream buffer = new MemoryStream();

        public byte[] ToArray() => buffer.ToArray();
        public void Byte(byte value) => buffer.WriteByte(value);
        public void Bytes(byte[] value) => buffer.Write(value);
        public void UInt16(int value) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)value); buffer.Write(b); }
        public void Int32(int value) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, value); buffer.Write(b); }
        public void Int64(long value) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, value); buffer.Write(b); }

        public static byte[] BVarChar(string value) => new[] { (byte)value.Length }.Concat(Encoding.Unicode.GetBytes(value)).ToArray();
        private void UsVarChar(string value) { UInt16(value.Length); Bytes(Encoding.Unicode.GetBytes(value)); }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UInt16(1 + newValue.Length + oldValue.Length);
            Byte(type);
            Bytes(newValue);
            Bytes(oldValue);
        }

        public void LoginAck()
        {
            byte[] name = BVarChar("Microsoft SQL Server");
            Byte(0xAD);
            UInt16(1 + 4 + name.Length + 4);
            Byte(1);
            Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            Bytes(name);
            Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        }

        public void Done(byte token, int status, int command, long count)
        {
            Byte(token);
            UInt16(status);
            UInt16(command);
            Int64(count);
        }

        public void ReturnStatus(int value)
        {
            Byte(0x79);
            Int32(value);
        }

        public void Error(byte doneToken, int number, string message, string procedure)
        {
            byte[] server = BVarChar("standin"), proc = BVarChar(procedure);
            Byte(0xAA);
            UInt16(4 + 1 + 1 + 2 + message.Length * 2 + server.Length + proc.Length + 4);
            Int32(number);
            Byte(1);
            Byte(16);
            UsVarChar(message);
            Bytes(server);
            Bytes(proc);
            Int32(1);
            Done(doneToken, 0x0002, 0, 0);
        }

        /// <summary>The TYPE_INFO a column of this .NET type is sent as</summary>
        public static byte[] TypeInfo(Type t, int scale)
        {
            if (t == typeof(int) || t == typeof(short) || t == typeof(sbyte) || t == typeof(byte) || t == typeof(ushort)) return new byte[] { 0x26, 4 };
            if (t == typeof(long) || t == typeof(uint) || t == typeof(ulong)) return new byte[] { 0x26, 8 };
            if (t == typeof(bool)) return new byte[] { 0x68, 1 };
            if (t == typeof(double) || t == typeof(float)) return new byte[] { 0x6D, 8 };
            if (t == typeof(decimal)) return new byte[] { 0x6C, 17, 38, (byte)scale };
            if (t == typeof(DateTime)) return new byte[] { 0x6F, 8 };
            if (t == typeof(byte[])) return new byte[] { 0xA5, 0xFF, 0xFF };
            return new byte[] { 0xE7, 0xFF, 0xFF }.Concat(Collation).ToArray();
        }

        public void ColumnMetadata(IList<(string Name, byte[] TypeInfo)> columns)
        {
            Byte(0x81);
            UInt16(columns.Count);
            foreach (var column in columns)
            {
                Int32(0);
                UInt16(0x0001);
                Bytes(column.TypeInfo);
                Bytes(BVarChar(column.Name));
            }
        }

        public void Row(IList<(string Name, byte[] TypeInfo)> columns, object[] values)
        {
            Byte(0xD1);
            for (int i = 0; i < columns.Count; i++)
            {
                byte[] type = columns[i].TypeInfo;
                object v = values[i];
                bool isNull = v == null || v is DBNull;
                if (type[0] == 0xA5 || type[0] == 0xE7)
                {
                    if (isNull) { Int64(-1); continue; }
                    byte[] bytes = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    Int64(bytes.Length);
                    if (bytes.Length > 0) { Int32(bytes.Length); Bytes(bytes); }
                    Int32(0);
                    continue;
                }
                if (isNull) { Byte(0); continue; }
                switch (type[0])
                {
                    case 0x26 when type[1] == 4: Byte(4); Int32(Convert.ToInt32(v)); break;
                    case 0x26: Byte(8); Int64(Convert.ToInt64(v)); break;
                    case 0x68: Byte(1); Byte((byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
                    case 0x6D: Byte(8); Int64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); break;
                    case 0x6C: WriteDecimal(Convert.ToDecimal(v), type[3]); break;
                    default:
                        var date = Convert.ToDateTime(v);
                        var sinceBase = date - new DateTime(1900, 1, 1);
                        Byte(8);
                        Int32((int)Math.Floor(sinceBase.TotalDays));
                        Int32((int)Math.Round((date - date.Date).Ticks / (TimeSpan.TicksPerMillisecond * 10 / 3.0)));
                        break;
                }
            }
        }

        private void WriteDecimal(decimal value, int scale)
        {
            var magnitude = new BigInteger(Math.Round(Math.Abs(value) * (decimal)Math.Pow(10, scale)));
            byte[] bytes = new byte[16];
            magnitude.TryWriteBytes(bytes, out _, isUnsigned: true);
            Byte(17);
            Byte((byte)(value < 0 ? 0 : 1));
            Bytes(bytes);
        }
    }
}
