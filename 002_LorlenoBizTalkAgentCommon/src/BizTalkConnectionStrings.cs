/*
 * Reads a BizTalk group's settings through WMI and turns them into SQL Server connection strings
 * for the BAM, tracking and management databases.
 */
namespace Lorleno.BizTalk.Agent.Common
{
    using System.Data.SqlClient;
    using System.Linq;
    using System.Management;

    public class BizTalkConnectionStrings
    {
        public string BamConnectionString { get; private set; }
        public string DtaConnectionString { get; private set; }
        public string MgmtConnectionString { get; private set; }

        public static BizTalkConnectionStrings GetBizTalkConnectionStrings(string groupName)
        {
            // Every group setting is fetched, then filtered in code by Name with an exact,
            // case-sensitive comparison.
            const string query = @"SELECT * FROM MSBTS_GroupSetting";

            using var searcher = new ManagementObjectSearcher(@"root\MicrosoftBizTalkServer", query);
            using var settings = searcher.Get();
            // SingleOrDefault throws if more than one setting carries the name, and gives null if
            // none does.
            var setting = settings.Cast<ManagementObject>().SingleOrDefault(mo => mo["Name"].ToString() == groupName);

            // An unknown group name yields null, so callers must check before using the strings.
            if (setting == null) return null;

            // Each string is built from one server and database name pair of the group setting,
            // with IntegratedSecurity on. Connections therefore use the Windows identity of the
            // running process instead of a user name and password.
            return new BizTalkConnectionStrings
                       {
                           BamConnectionString = new SqlConnectionStringBuilder
                                                     {
                                                         DataSource = setting["BamDBServerName"].ToString(),
                                                         InitialCatalog = setting["BamDbName"].ToString(),
                                                         IntegratedSecurity = true
                                                     }.ToString(),
                           DtaConnectionString = new SqlConnectionStringBuilder
                                                     {
                                                         DataSource = setting["TrackingDBServerName"].ToString(),
                                                         InitialCatalog = setting["TrackingDBName"].ToString(),
                                                         IntegratedSecurity = true
                                                     }.ToString(),
                           MgmtConnectionString = new SqlConnectionStringBuilder
                                                      {
                                                          DataSource = setting["MgmtDBServerName"].ToString(),
                                                          InitialCatalog = setting["MgmtDbName"].ToString(),
                                                          IntegratedSecurity = true
                                                      }.ToString()
                       };
        }
    }
}
