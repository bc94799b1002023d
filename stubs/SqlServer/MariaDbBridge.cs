// SQL Server stand-in: runs a request on MariaDB. "Db..Name", "Db.dbo.Name" and "Name" map to the
// lower-case database and the procedure; named parameters match the procedure's IN parameters
// case-insensitively (information_schema.PARAMETERS), NULL for those not passed. Values are converted
// as SQL Server converts them ('' is 0 for a number, 'True'/'False' are 1/0).
using System.Data;
using MySqlConnector;

namespace SqlServerStandIn
{
    public sealed class MariaDbBridge : IDisposable
    {
        private readonly MySqlConnection connection;

        public MariaDbBridge(string connectionString) { connection = new MySqlConnection(connectionString); }

        public string Database { get; set; }

        public void Dispose() => connection.Dispose();

        private MySqlConnection Open()
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            return connection;
        }

        public void CallProcedure(TdsWriter writer, string procedure, List<RpcParameter> parameters)
        {
            string[] parts = procedure.Replace("[", "").Replace("]", "").Split('.');
            string database = parts.Length > 1 ? parts[0].ToLowerInvariant() : Database;
            string name = parts[^1];
            var declared = new List<(string Name, string Type)>();
            using (var lookup = new MySqlCommand(
                "SELECT r.ROUTINE_NAME, p.PARAMETER_NAME, p.DATA_TYPE FROM information_schema.ROUTINES r " +
                "LEFT JOIN information_schema.PARAMETERS p ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.ROUTINE_NAME " +
                "AND p.ROUTINE_TYPE = 'PROCEDURE' AND p.ORDINAL_POSITION > 0 " +
                "WHERE r.ROUTINE_SCHEMA = @db AND r.ROUTINE_NAME = @name AND r.ROUTINE_TYPE = 'PROCEDURE' ORDER BY p.ORDINAL_POSITION", Open()))
            {
                lookup.Parameters.AddWithValue("@db", database);
                lookup.Parameters.AddWithValue("@name", name);
                using var reader = lookup.ExecuteReader();
                bool found = false;
                while (reader.Read())
                {
                    found = true;
                    name = reader.GetString(0);
                    if (!reader.IsDBNull(1))
                        declared.Add((reader.GetString(1), reader.GetString(2)));
                }
                if (!found)
                    throw new StandInException(2812, $"Could not find stored procedure '{procedure}'.");
            }
            foreach (var parameter in parameters.Where(p => p.Passed))
                if (!declared.Any(d => d.Name.Equals(parameter.Name, StringComparison.OrdinalIgnoreCase)))
                    throw new StandInException(8145, $"@{parameter.Name} is not a parameter for procedure {name}.");

            using var command = new MySqlCommand { Connection = connection, CommandTimeout = 180 };
            var placeholders = new List<string>();
            for (int i = 0; i < declared.Count; i++)
            {
                var passed = parameters.FirstOrDefault(p => p.Passed && p.Name.Equals(declared[i].Name, StringComparison.OrdinalIgnoreCase));
                command.Parameters.AddWithValue("@p" + i, passed == null ? DBNull.Value : Convert(passed.Value, declared[i].Type));
                placeholders.Add("@p" + i);
            }
            command.CommandText = $"CALL `{database}`.`{name}`({string.Join(", ", placeholders)})";
            int affected = WriteResults(writer, command, 0xFF);
            writer.ReturnStatus(0);
            writer.Done(0xFE, 0x0010, 0xE0, Math.Max(0, affected));
        }

        public void RunBatch(TdsWriter writer, string text)
        {
            using var command = new MySqlCommand(text, Open()) { CommandTimeout = 180 };
            if (!string.IsNullOrEmpty(Database) && connection.Database != Database)
                connection.ChangeDatabase(Database);
            int affected = WriteResults(writer, command, 0xFD);
            writer.Done(0xFD, 0x0010, 0xC3, Math.Max(0, affected));
        }

        private static int WriteResults(TdsWriter writer, MySqlCommand command, byte doneToken)
        {
            using var reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0) continue;
                var schema = reader.GetColumnSchema();
                var columns = Enumerable.Range(0, reader.FieldCount)
                    .Select(i => (reader.GetName(i), TdsWriter.TypeInfo(reader.GetFieldType(i), schema[i].NumericScale ?? 0))).ToList();
                writer.ColumnMetadata(columns);
                long rows = 0;
                object[] values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    for (int i = 0; i < values.Length; i++)
                        values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    writer.Row(columns, values);
                    rows++;
                }
                writer.Done(doneToken, 0x0011, 0xC1, rows);
            } while (reader.NextResult());
            return reader.RecordsAffected;
        }

        private static object Convert(object value, string dataType)
        {
            bool numeric = dataType is "int" or "tinyint" or "smallint" or "mediumint" or "bigint" or "decimal" or "double" or "float" or "bit";
            if (value is string text && numeric)
            {
                text = text.Trim();
                if (text == "") return 0;
                if (text.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1;
                if (text.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0;
                return text;
            }
            if (value is string date && date.Trim() == "" && dataType is "datetime" or "date" or "timestamp")
                return new DateTime(1900, 1, 1);
            return value;
        }
    }
}
