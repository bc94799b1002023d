// SQL Server stand-in: one client connection. Reads TDS messages, answers PRELOGIN and LOGIN7,
// and runs RPC and SQL batch requests on MariaDB through MariaDbBridge.
using System.Buffers.Binary;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn
{
    public sealed class TdsSession : IDisposable
    {
        private const byte PreLogin = 0x12, Login7 = 0x10, Rpc = 0x03, SqlBatch = 0x01, Attention = 0x06;
        private readonly Stream stream;
        private readonly MariaDbBridge bridge;
        private int packetSize = 4096;

        public TdsSession(Stream stream, string mariaDbConnection)
        {
            this.stream = stream;
            bridge = new MariaDbBridge(mariaDbConnection);
        }

        public void Dispose() => bridge.Dispose();

        public async Task RunAsync()
        {
            while (true)
            {
                (byte type, byte[] message) = await ReadMessageAsync();
                var writer = new TdsWriter();
                switch (type)
                {
                    case PreLogin: WritePreLogin(writer); break;
                    case Login7: WriteLogin(writer, message); break;
                    case Rpc: RunRpc(writer, message); break;
                    case SqlBatch: RunBatch(writer, message); break;
                    case Attention: writer.Done(0xFD, 0x0020, 0, 0); break;
                    default: writer.Error(0xFD, 50000, $"Message type 0x{type:X2} is not supported.", ""); break;
                }
                await SendAsync(writer.ToArray());
            }
        }

        private async Task<(byte, byte[])> ReadMessageAsync()
        {
            var message = new MemoryStream();
            byte[] header = new byte[8];
            while (true)
            {
                await stream.ReadExactlyAsync(header);
                int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
                byte[] payload = new byte[length - 8];
                await stream.ReadExactlyAsync(payload);
                message.Write(payload);
                if ((header[1] & 0x01) != 0)
                    return (header[0], message.ToArray());
            }
        }

        private async Task SendAsync(byte[] payload)
        {
            int chunk = packetSize - 8, offset = 0;
            byte packetId = 1;
            do
            {
                int size = Math.Min(chunk, payload.Length - offset);
                byte[] packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + size >= payload.Length ? 0x01 : 0x00);
                BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
                packet[6] = packetId++;
                Array.Copy(payload, offset, packet, 8, size);
                await stream.WriteAsync(packet);
                offset += size;
            } while (offset < payload.Length);
            await stream.FlushAsync();
        }

        private static void WritePreLogin(TdsWriter writer)
        {
            // VERSION (6 bytes), ENCRYPTION = not supported, MARS = off; then the terminator
            byte[] options = { 0x00, 0, 16, 0, 6, 0x01, 0, 22, 0, 1, 0x04, 0, 23, 0, 1, 0xFF };
            writer.Bytes(options);
            writer.Bytes(new byte[] { 15, 0, 0x07, 0xD0, 0, 0 });
            writer.Byte(0x02);
            writer.Byte(0x00);
        }

        private void WriteLogin(TdsWriter writer, byte[] login)
        {
            int requested = BinaryPrimitives.ReadInt32LittleEndian(login.AsSpan(8));
            int dbOffset = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(68));
            int dbLength = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(70));
            string database = Encoding.Unicode.GetString(login, dbOffset, dbLength * 2);
            bridge.Database = database == "" ? "admintool" : database.ToLowerInvariant();
            int newSize = requested >= 512 && requested <= 32767 ? requested : 4096;

            writer.EnvChange(1, TdsWriter.BVarChar(database), TdsWriter.BVarChar("master"));
            writer.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
            writer.EnvChange(4, TdsWriter.BVarChar(newSize.ToString()), TdsWriter.BVarChar(packetSize.ToString()));
            writer.LoginAck();
            writer.Done(0xFD, 0, 0, 0);
            packetSize = newSize;
        }

        private void RunRpc(TdsWriter writer, byte[] message)
        {
            var reader = new TdsReader(message);
            reader.SkipAllHeaders();
            string procedure = "";
            try
            {
                int nameLength = reader.UInt16();
                if (nameLength == 0xFFFF)
                    throw new NotSupportedException($"Special procedure id {reader.UInt16()} is not supported.");
                procedure = reader.UnicodeString(nameLength);
                reader.UInt16();
                var parameters = new List<RpcParameter>();
                while (!reader.End)
                    parameters.Add(reader.Parameter());
                bridge.CallProcedure(writer, procedure, parameters);
            }
            catch (MySqlException ex) { writer.Error(0xFE, ex.Number, ex.Message, procedure); }
            catch (StandInException ex) { writer.Error(0xFE, ex.Number, ex.Message, procedure); }
            catch (Exception ex) { writer.Error(0xFE, 50000, ex.Message, procedure); }
        }

        private void RunBatch(TdsWriter writer, byte[] message)
        {
            var reader = new TdsReader(message);
            reader.SkipAllHeaders();
            string text = reader.UnicodeString((message.Length - reader.Position) / 2);
            try { bridge.RunBatch(writer, text); }
            catch (MySqlException ex) { writer.Error(0xFD, ex.Number, ex.Message, ""); }
            catch (Exception ex) { writer.Error(0xFD, 50000, ex.Message, ""); }
        }
    }

    public class StandInException : Exception
    {
        public StandInException(int number, string message) : base(message) { Number = number; }
        public int Number { get; }
    }
}
