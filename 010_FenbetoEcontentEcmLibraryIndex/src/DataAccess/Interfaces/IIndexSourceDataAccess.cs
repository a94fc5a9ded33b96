/*
 * Declares index source reads, one paged through a Filter with a nullable count and one by
 * optional arguments defaulting to null, plus a Save.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface IIndexSourceDataAccess
    {
        DataTable Get(ResultType resultType, Filter filter, out int? count);
        DataTable Get(ResultType resultType, int? id = null, string name = null, bool? systemDefault = null, int? eventId = null, string eventName = null);
        void Save(string name, string alias, string description, int eventId);
    }
}
