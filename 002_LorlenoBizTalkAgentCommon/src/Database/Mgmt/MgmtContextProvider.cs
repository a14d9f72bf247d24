/*
 * Builds one SqlContext from the connection string and one MgmtContext over it in the constructor,
 * then returns that same MgmtContext on every GetContext call.
 */
using InoSoft.Tools.Data;

namespace Lorleno.BizTalk.Agent.Common.Database.Mgmt
{
    public class MgmtContextProvider: IDbContextProvider<MgmtContext>
    {
        private readonly MgmtContext _context;

        public MgmtContextProvider(string connectionString)
        {
            _context = new MgmtContext(new SqlContext(connectionString));
        }

        public MgmtContext GetContext()
        {
            return _context;
        }
	}
}
