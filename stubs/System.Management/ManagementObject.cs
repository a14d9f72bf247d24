// Stand-in for System.Management's ManagementObject (see ManagementObjectSearcher.cs): a row of its
// class's table; Put writes it back, Delete removes it.
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// A property name that is not in the row gives null here. System.Management's indexer throws a
    /// ManagementException instead.
    /// </summary>
    public class ManagementObject : IDisposable
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string scope, string className)
        {
            Scope = scope;
            ClassName = className;
        }

        internal string Scope { get; }

        internal string ClassName { get; }

        /// <summary>
        /// The row it was read from; null until it is first put.
        /// </summary>
        internal long? RowId { get; set; }

        public object this[string propertyName]
        {
            get => _properties.TryGetValue(propertyName, out var value) ? value : null;
            set => _properties[propertyName] = value;
        }

        /// <summary>
        /// Returns nothing, unlike the library's Put, which returns the ManagementPath of the
        /// object written.
        /// </summary>
        public void Put()
        {
            var names = _properties.Keys.ToArray();
            Run(RowId == null
                    ? $"INSERT INTO {ClassName} ({string.Join(", ", names)}) VALUES ({string.Join(", ", names.Select((n, i) => "@p" + i))}); SELECT last_insert_rowid();"
                    : $"UPDATE {ClassName} SET {string.Join(", ", names.Select((n, i) => n + " = @p" + i))} WHERE rowid = @rowid; SELECT @rowid;",
                names.Select(n => _properties[n]).ToArray());
        }

        public void Delete()
        {
            Run($"DELETE FROM {ClassName} WHERE rowid = @rowid; SELECT NULL;", new object[0]);
        }

        public void Dispose()
        {
        }

        private void Run(string sql, object[] values)
        {
            using (var connection = StubData.Open(ManagementObjectSearcher.DatabaseName(Scope)))
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.Parameters.AddWithValue("@rowid", RowId);
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }

                var result = command.ExecuteScalar();
                RowId = result == null || result == DBNull.Value ? (long?)null : Convert.ToInt64(result);
            }
        }
    }
}
