/*
 * Declares business operations on document groups: existence check, lookups, id resolution,
 * create, update, delete, and an update that also receives document types. The list lookups take
 * the id as a string, while Delete and Save use int.
 */
using Fenbeto.Econtent.Ecm.Library.Application.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IDocumentGroupBiz
	{
		bool CheckExists(string name, int? compId, int userId, string permissionName);
		void Delete(int id);
		TResult Get<TResult>(int id);
		/// <summary>
		/// This is the paged form. startRow and endRow are plain int here but int? in the
		/// data-access Get. count is an out int that must always be assigned.
		/// </summary>
		TResult Get<TResult>(TResult result, string id, string name, string groupCompAlias, int? docTypeId, string docTypeName, string typecompAlias, int? applicationId, int startRow, int endRow, out int count, int? currentUserId, ResultType resultType, int? compId, string permissionName, bool showGlobal, string orderBy, string sortDir);
		TResult Get<TResult>(TResult result, string id, string name, string groupCompAlias, int? docTypeId, string docTypeName, string typecompAlias, int? applicationId, int? currentUserId, ResultType resultType, int? compId, string permissionName, bool showGlobal, string orderBy, string sortDir);
		int GetDocumentGroupId(string name, int? compId);
		/// <summary>
		/// The Save overload with an id returns nothing, and the one without an id returns int.
		/// </summary>
		void Save(int id, string name, string description, string userLogin, int? compId);
		int Save(string name, string description, string userLogin, int? compId);
		void UpdateDocumentGroupAndDocType(int id, string name, string description, string userLogin, int? compId, DocumentTypeCollection documentTypeCollection);
	}
}
