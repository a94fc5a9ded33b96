/*
 * Declares business operations on queues and their links to applications, parallel to
 * IPendencyBiz. The user is always identified by an int, and one extra lookup returns relations
 * filtered by company, owner and application.
 */
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Connection;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IQueueBiz
	{
		bool ApplicationIsAssociated(int queueId, int applicationId);
        bool CheckExists(int? compId, string queueName);
        void Delete(int queueId);
		TResult Get<TResult>(TResult result, Filter filter, int? applicationId, out int? count, int? compId, bool showGlobal, int userId, string orderBy, string sortDir, ResultType type);
		TResult Get<TResult>(TResult result, Filter filter, out int? count, int currentUserId, ResultType type);
		TResult Get<TResult>(TResult result, Filter filter, out int? count, int? compId, bool showGlobal, int userId, string orderBy, string sortDir, ResultType type);
		TResult Get<TResult>(TResult result, int id, int currentUserId);
		TResult Get<TResult>(TResult result, int id, int currentUserId, IFenbetoConnection connection);
		/// <summary>
		/// These two overloads are told apart only by argument order. Get(r, 7, "a") matches
		/// currentUserId then alias, while Get(r, "a", 7) matches name then currentUserId, so
		/// swapping arguments switches lookups.
		/// </summary>
		TResult Get<TResult>(TResult result, int currentUserId, string alias);
		TResult Get<TResult>(TResult result, string name, int currentUserId);
		/// <summary>
		/// currentUserId is an int placed after count, whereas IPendencyBiz.GetByApplication takes
		/// an int? userId as its third argument.
		/// </summary>
		TResult GetByApplication<TResult>(TResult result, int? applicationId, int? compId, string permissionName, Filter filter, out int? count, int currentUserId, string orderBy, string sortDir, ResultType type);
		TResult GetByName<TResult>(string name, int compId);
		DataTable GetQueueApplication(int applicationId);
		TResult GetQueueApplicationRelations<TResult>(TResult result, int? companyId, int? ownerId, int? applicationId);
		int GetQueueId(string queueName, int? compId);
		bool IsAssociated(int queueId);
		int Save(int? id, string name, string alias, string description, int? companyId, string userLogin);
		bool SaveAssociate(int queueId, int applicationId, string userLogin, bool associate);
	}
}
