// SQL Server stand-in: reads the parameters of an RPC request (TYPE_INFO and values) into .NET values.
// A table-valued parameter becomes a JSON array of rows, each row an array of values in column order.
using System.Buffers.Binary;
using System.Numerics;
using System.Text;
using System.Text.Json;

namespace SqlServerStandIn
{
    public sealed class RpcParameter
    {
        public string Name;
        public object Value;
        public bool Passed;
    }

    public sealed class TdsReader
    {
        private readonly byte[] data;

        public TdsReader(byte[] data) { this.data = data; }

        public int Position { get; private set; }
        public bool End => Position >= data.Length;

        public byte Byte() => data[Position++];
        public ushort UInt16() { ushort v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Position)); Position += 2; return v; }
        public uint UInt32() { uint v = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(Position)); Position += 4; return v; }
        public ulong UInt64() { ulong v = BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(Position)); Position += 8; return v; }
        public byte[] Bytes(int count) { byte[] v = data.AsSpan(Position, count).ToArray(); Position += count; return v; }
        public string UnicodeString(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
        public string BVarChar() => UnicodeString(Byte());

        public void SkipAllHeaders()
        {
            uint total = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(Position));
            Position += (int)total;
        }

        public RpcParameter Parameter()
        {
            var parameter = new RpcParameter { Name = BVarChar().TrimStart('@') };
            byte status = Byte();
            TypeInfo type = ReadTypeInfo();
            parameter.Value = type.Code == 0xF3 ? ReadTable() : ReadValue(type);
            parameter.Passed = (status & 0x02) == 0;
            return parameter;
        }

        private sealed class TypeInfo
        {
            public byte Code;
            public int Length;
            public byte Scale;
        }

        private TypeInfo ReadTypeInfo()
        {
            var type = new TypeInfo { Code = Byte() };
            switch (type.Code)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: case 0x6E:
                    type.Length = Byte(); break;
                case 0x6A: case 0x6C:
                    type.Length = Byte(); Byte(); type.Scale = Byte(); break;
                case 0xE7: case 0xA7: case 0xEF: case 0xAF:
                    type.Length = UInt16(); Bytes(5); break;
                case 0xA5: case 0xAD:
                    type.Length = UInt16(); break;
                case 0x2A: case 0x29: case 0x2B:
                    type.Scale = Byte(); break;
                case 0x28: case 0xF3:
                    break;
                case 0x30: type.Length = 1; break;
                case 0x34: type.Length = 2; break;
                case 0x38: type.Length = 4; break;
                case 0x7F: type.Length = 8; break;
                case 0x32: type.Length = 1; break;
                default: throw new NotSupportedException($"TDS type 0x{type.Code:X2} is not supported.");
            }
            return type;
        }

        private object ReadValue(TypeInfo type)
        {
            switch (type.Code)
            {
                case 0x30: return (long)Byte();
                case 0x34: return (long)(short)UInt16();
                case 0x38: return (long)(int)UInt32();
                case 0x7F: return (long)UInt64();
                case 0x32: return Byte() != 0;
            }
            if (type.Code == 0xE7 || type.Code == 0xA7 || type.Code == 0xEF || type.Code == 0xAF || type.Code == 0xA5 || type.Code == 0xAD)
            {
                byte[] bytes = type.Length == 0xFFFF ? ReadPlp() : ReadShortBytes();
                if (bytes == null) return DBNull.Value;
                if (type.Code == 0xA5 || type.Code == 0xAD) return bytes;
                return type.Code == 0xE7 || type.Code == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
            }
            int length = Byte();
            if (length == 0) return DBNull.Value;
            byte[] value = Bytes(length);
            switch (type.Code)
            {
                case 0x26:
                    return length switch { 1 => value[0], 2 => BinaryPrimitives.ReadInt16LittleEndian(value), 4 => BinaryPrimitives.ReadInt32LittleEndian(value), _ => (object)BinaryPrimitives.ReadInt64LittleEndian(value) };
                case 0x68: return value[0] != 0;
                case 0x6D: return length == 4 ? BinaryPrimitives.ReadSingleLittleEndian(value) : BinaryPrimitives.ReadDoubleLittleEndian(value);
                case 0x6F:
                    if (length == 4)
                        return new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadUInt16LittleEndian(value)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(value.AsSpan(2)));
                    return new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadInt32LittleEndian(value)).AddMilliseconds(Math.Round(BinaryPrimitives.ReadUInt32LittleEndian(value.AsSpan(4)) * 10 / 3.0));
                case 0x6A: case 0x6C:
                    var magnitude = new BigInteger(value.AsSpan(1), isUnsigned: true);
                    decimal number = (decimal)magnitude / (decimal)Math.Pow(10, type.Scale);
                    return value[0] == 1 ? number : -number;
                case 0x24: return new Guid(value);
                case 0x28: return DateFromDays(value, 0);
                case 0x2A: case 0x29:
                    int timeLength = length - (type.Code == 0x2A ? 3 : 0);
                    var ticks = new BigInteger(value.AsSpan(0, timeLength), isUnsigned: true) * (long)Math.Pow(10, 7 - type.Scale);
                    return type.Code == 0x29 ? new TimeSpan((long)ticks) : (object)DateFromDays(value, timeLength).AddTicks((long)ticks);
            }
            throw new NotSupportedException($"TDS type 0x{type.Code:X2} is not supported.");
        }

        private static DateTime DateFromDays(byte[] value, int offset) =>
            new DateTime(1, 1, 1).AddDays(value[offset] | value[offset + 1] << 8 | value[offset + 2] << 16);

        private byte[] ReadShortBytes()
        {
            ushort length = UInt16();
            return length == 0xFFFF ? null : Bytes(length);
        }

        private byte[] ReadPlp()
        {
            ulong total = UInt64();
            if (total == ulong.MaxValue) return null;
            var bytes = new MemoryStream();
            for (uint chunk = UInt32(); chunk != 0; chunk = UInt32())
                bytes.Write(Bytes((int)chunk));
            return bytes.ToArray();
        }

        private string ReadTable()
        {
            BVarChar(); BVarChar(); BVarChar();
            int count = UInt16();
            var columns = new List<TypeInfo>();
            if (count != 0xFFFF)
            {
                for (int i = 0; i < count; i++)
                {
                    UInt32(); UInt16();
                    columns.Add(ReadTypeInfo());
                    BVarChar();
                }
            }
            for (byte token = Byte(); token != 0x00; token = Byte())
                Bytes(UInt16() * (token == 0x10 ? 3 : 2));
            var rows = new List<List<object>>();
            for (byte token = Byte(); token == 0x01; token = Byte())
                rows.Add(columns.Select(c => { object v = ReadValue(c); return v is DBNull ? null : v; }).ToList());
            return JsonSerializer.Serialize(rows);
        }
    }
}
