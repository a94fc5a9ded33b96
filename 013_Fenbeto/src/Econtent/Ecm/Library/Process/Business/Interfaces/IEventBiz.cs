/*
 * Declares event lookups typed by TResult: a filtered query that also returns a count through out,
 * and lookups by id or by name that take the onlyPoolSuported flag.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces
{
    public interface IEventBiz
    {
        TResult Get<TResult>(TResult result, Filter filter, out int? count);
        TResult Get<TResult>(TResult result, int? id, bool? onlyPoolSuported);
        TResult GetByName<TResult>(TResult result, string name, bool? onlyPoolSuported);
    }
}
