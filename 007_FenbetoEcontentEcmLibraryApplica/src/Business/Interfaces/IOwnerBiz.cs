/*
 * Declares business operations on owners within companies: delete check, delete, enable or
 * disable, lookups and save. Write methods take the acting userId and a CommonLogInformation.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IOwnerBiz
	{
		/// <summary>
		/// Returns a DataTable rather than a bool.
		/// </summary>
		DataTable CanDelete(int id);
		void Delete(int id, int userId, CommonLogInformation logInfo);
		void Disabled(int id, bool disabled, int userId, CommonLogInformation logInfo);
		TResult Get<TResult>(TResult result, int? id, int? companyId, Filter filter, out int? count, int? currentUserId, int? permissionId, bool? showActive, string orderBy, string sortDir, ResultType resultType);
		TResult Get<TResult>(TResult result, int? id, int? companyId, Filter filter, out int? count, int? currentUserId, int? permissionId, string orderBy, string sortDir, ResultType resultType);
		/// <summary>
		/// This is the shortest Get, with no company, filter, count or permission arguments.
		/// </summary>
		TResult Get<TResult>(TResult result, int? id, int? currentUserId, string orderBy, string sortDir, ResultType resultType);
		int Save(int? id, int compId, string name, string alias, string registration, int typeId, int userId, CommonLogInformation logInfo);
	}
}
