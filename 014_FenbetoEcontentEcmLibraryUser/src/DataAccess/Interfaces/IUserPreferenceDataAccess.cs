/*
 * Declares deleting, reading and saving user preferences with the same keys as IUserPreferenceBiz.
 * Get returns a DataTable.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IUserPreferenceDataAccess
    {
        void Delete(int? userId, int? processId, int? profileId, int? pickListId, string searchType);

        DataTable Get(int userId, int? processId, int? profileId, int? pickListId, string searchType);

        void Save(int userId, int? processId, int? profileId, int? pickListId, string value, string searchType);
    }
}
