// SQL Server stand-in for Back end.
// SQL Server can't be had here, so this small console program listens where the connection string
// points (127.0.0.1:1433), speaks the part of TDS 7.4 that System.Data.SqlClient uses, and hands every
// request to MariaDB: stored procedure calls (RPC) become CALL db.Name(...), SQL batches run as they are.
// Arguments: [port] [MariaDB connection string]; or the environment variables SQLSERVER_STANDIN_PORT
// and MARIADB_CONNECTION.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT") ?? "1433");
            string mariaDb = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("MARIADB_CONNECTION")
                ?? "Server=/run/mysqld/mysqld.sock;Protocol=Unix;User ID=root;Allow User Variables=true";
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                client.NoDelay = true;
                _ = Task.Run(async () =>
                {
                    using (client)
                    using (var session = new TdsSession(client.GetStream(), mariaDb))
                    {
                        try { await session.RunAsync(); }
                        catch (Exception ex) when (ex is IOException || ex is EndOfStreamException || ex is SocketException) { }
                        catch (Exception ex) { Console.Error.WriteLine(ex); }
                    }
                });
            }
        }
    }
}
