/*
 * Declares lookups returning a caller-typed result, chosen either by a single id or by a
 * ResultType.
 */
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Business para manipular ORIGEM_INDEXACAO
    /// </summary>
    public interface IIndexTypeBiz
    {
        TResult Get<TResult>(TResult result, int id);

        TResult Get<TResult>(TResult result, ResultType resultType);
    }
}
