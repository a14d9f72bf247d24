/*
 * Asks the provider for its context once, in the constructor, and returns that same instance on
 * every GetContext call.
 */
namespace Lorleno.BizTalk.Agent.Common.Database
{
    public class DbContextManager<T>
    {
        private readonly T _context;

        public DbContextManager(IDbContextProvider<T> contextProvider)
        {
            _context = contextProvider.GetContext();
        }

        public T GetContext()
        {
            return _context;
        }
    }
}
