/*
 * Declares business operations on pendencies and their links to applications. These are existence
 * and association checks, lookups by filter, id, alias or name, id resolution, save, delete, and
 * setting an association. IQueueBiz and ISituationDocumentBiz have closely parallel members, but
 * here several lookups take a UserLoggedEntity rather than an int user id.
 */
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Connection;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IPendencyBiz
	{
		bool ApplicationIsAssociated(int pendencyId, int applicationId);
		bool CheckPendencyExist(int? compId, string pendencyName);
		void Delete(int pendencyId);
		TResult Get<TResult>(TResult result, Filter filter, int? applicationId, out int? count, int? compId, bool showGlobal, int userId, string orderBy, string sortDir, ResultType type);
		TResult Get<TResult>(TResult result, Filter filter, out int? count, int userId, ResultType type);
		TResult Get<TResult>(TResult result, Filter filter, out int? count, int? compId, bool showGlobal, int userId, string orderBy, string sortDir, ResultType type);
		/// <summary>
		/// These three id lookups take either an int userId or a UserLoggedEntity, with or without
		/// a caller-supplied connection.
		/// </summary>
		TResult Get<TResult>(TResult result, int id, int? applicationId, int userId, IFenbetoConnection connection);
		TResult Get<TResult>(TResult result, int id, int? applicationId, UserLoggedEntity user);
		TResult Get<TResult>(TResult result, int id, int? applicationId, UserLoggedEntity user, IFenbetoConnection connection);
		/// <summary>
		/// The alias and name lookups differ only in argument order. Get(r, 5, "x", user) binds 5
		/// to applicationId and "x" to alias, while Get(r, "x", 5, user) binds "x" to name.
		/// </summary>
		TResult Get<TResult>(TResult result, int? applicationId, string alias, UserLoggedEntity user);
		TResult Get<TResult>(TResult result, string name, int? applicationId, UserLoggedEntity user);
		TResult GetByApplication<TResult>(TResult result, int? applicationId, int? userId, string permissionName, int? compId, Filter filter, out int? count, string orderBy, string sortDir, ResultType type);
		TResult GetByName<TResult>(string name, int compId);
		DataTable GetPendencyApplication(int applicationId);
		int GetPendencyId(string pendencyName, int? compId);
		bool IsAssociated(int pendencyId);
		int Save(int? id, string name, string alias, string description, int? companyId, string userLogin);
		/// <summary>
		/// associate is passed as a flag on one method rather than split into two; the call returns
		/// a bool.
		/// </summary>
		bool SaveAssociate(int pendencyId, int applicationId, string userLogin, bool associate);
	}
}
