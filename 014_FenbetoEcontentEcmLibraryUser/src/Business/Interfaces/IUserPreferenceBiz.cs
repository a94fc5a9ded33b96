/*
 * Declares deleting, reading and saving a user preference. Each is keyed by user, optional
 * process, profile and pick-list ids, and a search type. Get returns a caller-chosen TResult.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IUserPreferenceBiz
    {
        void Delete(int? userId, int? processId, int? profileId, int? pickListId, string searchType);

        TResult Get<TResult>(TResult result, int userId, int? processId, int? profileId, int? pickListId, string searchType);

        void Save(int userId, int? processId, int? profileId, int? pickListId, string value, string searchType);
    }
}
