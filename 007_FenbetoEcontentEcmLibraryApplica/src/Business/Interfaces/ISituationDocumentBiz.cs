/*
 * Declares business operations on document situations and their links to applications, parallel to
 * IPendencyBiz and IQueueBiz. Users are identified by an int currentUserId. Filter is written as
 * Library.Helper.Filter because the Helper namespace is not imported here.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface ISituationDocumentBiz
	{
		bool ApplicationIsAssociated(int situationId, int applicationId);
        bool CheckSituation(int? compId, string situationName);
        void Delete(int situationId);
		/// <summary>
		/// This short filter overload puts currentUserId before count, while the matching IQueueBiz
		/// and IPendencyBiz overloads put it after.
		/// </summary>
		TResult Get<TResult>(TResult result, Library.Helper.Filter filter, int currentUserId, out int? count, ResultType type);
		TResult Get<TResult>(TResult result, Library.Helper.Filter filter, int? applicationId, out int? count, int? compId, bool showGlobal, int currentUserId, string orderBy, string sortDir, ResultType type);
		TResult Get<TResult>(TResult result, Library.Helper.Filter filter, out int? count, int? compId, bool showGlobal, int currentUserId, string orderBy, string sortDir, ResultType type);
		TResult Get<TResult>(TResult result, int id, int? applicationId, int currentUserId);
		TResult Get<TResult>(TResult result, int id, int? applicationId, int currentUserId, IFenbetoConnection connection);
		/// <summary>
		/// As in IPendencyBiz, the alias and name lookups differ only in the order of the int?
		/// applicationId and string arguments.
		/// </summary>
		TResult Get<TResult>(TResult result, int? applicationId, string alias, int currentUserId);
		TResult Get<TResult>(TResult result, string name, int? applicationId, int currentUserId);
		/// <summary>
		/// userId is a non-nullable int here but int? in IPendencyBiz.GetByApplication.
		/// </summary>
		TResult GetByApplication<TResult>(TResult result, int? applicationId, int userId, string permissionName, int? compId, Library.Helper.Filter filter, out int? count, string orderBy, string sortDir, ResultType type);
		TResult GetByName<TResult>(string name, int compId);
		DataTable GetSituationDocApplication(int applicationId);
		int GetSituationId(string situationName, int? compId);
		bool IsAssociated(int situationId);
		int Save(int? id, string name, string alias, string description, int? companyId, string userLogin);
		bool SaveAssociate(int situationId, int applicationId, string userLogin, bool associate);
	}
}
