/*
 * Hands out a context of type T to callers that need the database.
 */
namespace Lorleno.BizTalk.Agent.Common.Database
{
    public interface IDbContextProvider<T>
    {
        T GetContext();
    }
}
