/*
 * Declares business operations on document types within groups: relation and existence checks,
 * lookups, id resolution by group and name, create, update and delete. The list lookups come in
 * paged, unpaged and user-entity forms. One lookup returns types for an application from a single
 * string of ids.
 */
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IDocumentTypeBiz
	{
		bool CheckDocTypeApplicationRelated(int id, int applicationId);
		bool CheckExistsDocType(int groupDocId, string docTypeName, int? userId, int? compId);
		void Delete(int id);
		/// <summary>
		/// There is no result argument here, so TResult comes only from the explicit type argument
		/// at the call site.
		/// </summary>
		TResult Get<TResult>(int id);
		TResult Get<TResult>(TResult result, int documentGroupId, int? applicationId, int? userId, ResultType resultType);
		TResult Get<TResult>(TResult result, string id, string name, string companyAlias, int? documentGroupId, int? applicationId, int? startRow, int? endRow, out int count, int? currentUserId, ResultType resultType, int? compId, string permissionName, bool showGlobal, string orderBy, string sortDir);
		TResult Get<TResult>(TResult result, string id, string name, string companyAlias, int? documentGroupId, int? applicationId, UserLoggedEntity user, ResultType resultType);
		/// <summary>
		/// Like Get by id, the output type must be given explicitly, since no argument carries it.
		/// </summary>
		TResult GetByCommand<TResult>(string command, int companyId);
		int GetCountRelated(int id);
		TResult GetDocTypeApplicationRelations<TResult>(TResult result, int? companyId, int? ownerId, int? applicationId);
		TResult GetDocTypeByIds<TResult>(TResult result, int appId, int currentUserId, string docTypeIds);
		int GetDocumentTypeId(int groupDocId, string docTypeName, int? compId);
		/// <summary>
		/// temporalityDay and compId are nullable. The update overload returns nothing, while the
		/// create overload returns int.
		/// </summary>
		void Save(int id, string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId);
		int Save(string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId);
	}
}
