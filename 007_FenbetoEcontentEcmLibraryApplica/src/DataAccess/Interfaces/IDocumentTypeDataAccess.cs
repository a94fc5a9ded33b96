/*
 * Declares document-type data access that mirrors IDocumentTypeBiz but returns DataTable instead
 * of generic results. Get by id takes a ResultType. Save comes in id-based, id-based with a
 * connection, and id-less forms, each returning int.
 */
using Fenbeto.Connection;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
	public interface IDocumentTypeDataAccess
	{
		bool CheckDocTypeApplicationRelated(int id, int applicationId);
		bool CheckExistsDocType(int groupDocId, string docTypeName, int? userId, int? compId);
		void Delete(int id);
		DataTable Get(int id, ResultType resultType);
		DataTable Get(string id, string name, string companyAlias, int? documentGroupId, int? applicationId, int? startRow, int? endRow, out int count, int? currentUserId, ResultType resultType, int? compId, string permissionName, bool showGlobal, string orderBy, string sortDir);
		DataTable Get(string id, string name, string companyAlias, int? documentGroupId, int? applicationId, int? currentUserId, ResultType resultType);
		DataTable GetByCommand(string command, int companyId);
		int GetCountRelated(int id);
		DataTable GetDocTypeApplicationRelations(int? companyId, int? ownerId, int? applicationId);
		/// <summary>
		/// docTypeIds is a single string, so several ids travel in one argument; this signature
		/// does not fix their format.
		/// </summary>
		DataTable GetDocTypeByIds(int appId, int currentUserId, string docTypeIds);
		int GetDocumentTypeId(int groupDocId, string docTypeName, int? compId);
		int Save(int? id, string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId);
		/// <summary>
		/// This overload lets the caller run the save on a connection it already holds.
		/// </summary>
		int Save(int? id, string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId, IFenbetoConnection connection);
		int Save(string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId);
	}
}
