/*
 * Declares application data access, returning DataTable or plain values instead of generic
 * results. One Get takes id, code and uid in a single signature, where IApplicationBiz has
 * separate overloads for each. isSilent is a bool? here, while the business layer passes a bool.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
	public interface IApplicationDataAccess : IBaseDataAccess
	{
		/// <summary>
		/// uid is a non-nullable Guid, unlike id, so every call must supply some Guid value.
		/// </summary>
		DataTable Get(int? id, string code, Guid uid, int currentUserId, string permissionName, ResultType resultType, bool? isSilent);
		DataTable GetByFulltext(int? id, string code, int currentUserId, string permissionName, bool? fulltext);
		DataTable Get(string applicationAlias, string companyAlias, string ownerAlias, Filter filter, out int? count, int currentUserId, string orderBy, string sortDir, bool? active);
		DataTable GetPublic(string applicationCode);
		DataTable GetByStorage(int storageId, Filter filter, out int? count);
		DataTable GetStructure(int? appId, int? compId, int? ownrId, string appName, string compName, string ownerName, int? applicationTypeId, int? currentUserId, string permissionName, bool active, bool? isSilent);
		DataTable GetByPickList(int picklistId);
		int GetApplicationId(string applicationCode, int currentUserId);
		DataTable GetHomeStructure(string filter, int? appTypeId, int? currentUserId, string permissionName, bool? isSilent);
		/// <summary>
		/// Requires an int applicationTypeId, which IApplicationBiz.GetIdAndCodeByFilter does not
		/// take.
		/// </summary>
		DataTable GetIdAndCodeByFilter(int companyId, int? ownerId, int? applicationId, int applicationTypeId, IFenbetoConnection connection);
		/// <summary>
		/// Has no parameters for the user, log information, picture, script or index instructions
		/// that IApplicationBiz.Save takes.
		/// </summary>
		int Save(int? id, string code, string name, string alias, int ownerId, bool active, string description, bool versionControl, int appTypeId, bool fulltextEnable);
		/// <summary>
		/// The parameter is named script here but filePath on IApplicationBiz.ExecuteScript.
		/// </summary>
		void ExecuteScript(string script);
		void AddDocumentType(int applicationId, int documentTypeId, string userLogin);
		void AddDocumentTypeOfGroup(int applicationId, int documentGroupId, string userLogin);
		void RemoveDocumentType(int applicationId, int documentTypeId);
		void RemoveDocumentTypeOfGroup(int applicationId, int documentGroupId);
		bool HasDocumentToDocumentType(string applicationCode, int documentTypeId);
	}
}
