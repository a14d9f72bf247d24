// Stand-in for InoSoft.Tools.Data.SqlContext, which is not served by any registry. It runs the
// T-SQL that the agent builds on the SQLite file named by the connection string's Initial Catalog.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace InoSoft.Tools.Data
{
    /// <summary>
    /// OpenRemote ignores serverName and opens the local applicationHost.config in the data folder,
    /// and no public constructor is offered, while Microsoft.Web.Administration connects to the
    /// named server and also has a public ServerManager().
    /// </summary>
    public class SqlContext
    {
        private static readonly Regex TopRegex = new Regex(@"^\s*SELECT\s+TOP\s+\(?(@?\w+)\)?\s+(.*?);?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly string _database;

        public SqlContext(string connectionString)
        {
            _database = new SqlConnectionStringBuilder(connectionString).InitialCatalog;
        }

        /// <summary>
        /// Runs the query and maps each row to a new T, column to property by name.
        /// </summary>
        public T[] Execute<T>(string sql, params SqlParameter[] parameters)
        {
            using (var connection = StubData.Open(_database))
            using (var command = connection.CreateCommand())
            {
                command.CommandText = TopRegex.Replace(sql, "SELECT $2 LIMIT $1;");
                foreach (var parameter in parameters)
                {
                    command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value));
                }

                var rows = new List<T>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = Activator.CreateInstance<T>();
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            var property = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                            property?.SetValue(row, Convert(StubData.Value(reader.GetValue(i)), property.PropertyType));
                        }

                        rows.Add(row);
                    }
                }

                return rows.ToArray();
            }
        }

        private static object Convert(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }

            if (target == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }

            if (target == typeof(DateTime))
            {
                return value is DateTime dateTime ? dateTime : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }

            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
