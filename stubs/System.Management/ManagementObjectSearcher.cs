// Stand-in for System.Management where it is not on Windows: Mono does not implement WMI, and the
// BizTalk WMI provider is BizTalk's own. The WQL the agent builds runs on a SQLite file per WMI
// namespace (root\MicrosoftBizTalkServer is MicrosoftBizTalkServer.db), one table per class.
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex ClassRegex = new Regex(@"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);

        private readonly string _scope;
        private readonly string _query;

        public ManagementObjectSearcher(string scope, string query)
        {
            _scope = scope;
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            // WMI refuses a namespace that is not there, as root\MicrosoftBizTalkServer without BizTalk.
            var database = DatabaseName(_scope);
            if (!IO.File.Exists(StubData.PathOf(database)))
            {
                throw new ManagementException("Invalid namespace");
            }

            var className = ClassRegex.Match(_query).Groups[1].Value;
            var sql = "SELECT rowid AS __rowid, " + ToSql(_query).Substring("SELECT ".Length);
            using (var connection = StubData.Open(database))
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                {
                    var objects = new Collections.Generic.List<ManagementObject>();
                    while (reader.Read())
                    {
                        var mo = new ManagementObject(_scope, className) { RowId = (long)reader.GetValue(0) };
                        for (var i = 1; i < reader.FieldCount; i++)
                        {
                            mo[reader.GetName(i)] = StubData.Value(reader.GetValue(i));
                        }

                        objects.Add(mo);
                    }

                    return new ManagementObjectCollection(objects);
                }
            }
        }

        public void Dispose()
        {
        }

        internal static string DatabaseName(string scope)
        {
            return scope.Split('\\').Last();
        }

        /// <summary>
        /// WQL escapes inside a string with a backslash; SQL doubles the quote.
        /// </summary>
        private static string ToSql(string wql)
        {
            var sql = new StringBuilder();
            var inString = false;
            for (var i = 0; i < wql.Length; i++)
            {
                var c = wql[i];
                if (inString && c == '\\' && i + 1 < wql.Length)
                {
                    c = wql[++i];
                    sql.Append(c == '\'' ? "''" : c.ToString());
                    continue;
                }

                if (c == '\'')
                {
                    inString = !inString;
                }

                sql.Append(c);
            }

            return sql.ToString().TrimStart();
        }
    }
}
