/*
 * Declares document-group data access returning DataTable or plain values. Save comes in three
 * forms: with a nullable id, the same plus a caller-supplied connection, and without an id. All
 * three return int.
 */
using Fenbeto.Connection;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
	public interface IDocumentGroupDataAccess
	{
		bool CheckExists(string name, int? compId, int userId, string permissionName);
		void Delete(int id);
		DataTable Get(int id, ResultType resultType);
		DataTable Get(string id, string name, int? applicationId, int? currentUserId, ResultType resultType);
		/// <summary>
		/// startRow and endRow are int? here, and count is an out int.
		/// </summary>
		DataTable Get(string id, string name, string groupCompAlias, int? docTypeId, string docTypeName, string typeCompAlias, int? applicationId, int? startRow, int? endRow, out int count, int? currentUserId, ResultType resultType, int? compId, string permissionName, bool showGlobal, string orderBy, string sortDir);
		int GetDocumentGroupId(string name, int? compId);
		int Save(int? id, string name, string description, string userLogin, int? compId);
		int Save(int? id, string name, string description, string userLogin, int? compId, IFenbetoConnection connection);
		int Save(string name, string description, string userLogin, int? compId);
	}
}
