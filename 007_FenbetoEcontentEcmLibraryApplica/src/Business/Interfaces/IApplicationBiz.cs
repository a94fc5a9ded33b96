/*
 * Declares the business-layer contract for applications. It covers lookups by id, code, uid,
 * storage, picklist and fulltext flag, structure and home tables returned as DataTable, paged
 * listing, save, document-type links, and script and configuration runs. Most reads take a generic
 * result argument and return that same type, so the caller chooses the output shape. Several
 * lookups come in pairs that differ only by a trailing isSilent flag.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IApplicationBiz
	{
		int GetApplicationId(string applicationCode, int currentUserId);
		DataTable GetHomeStructure(string filter, int? appTypeId, int? currentUserId, string permissionName, bool isSilent);
		ApplicationCollection GetByPickList(int picklistId);
		/// <summary>
		/// The four Get overloads split on key type (int id or string code) and on whether isSilent
		/// is given. Passing a string literal as the key selects the code versions.
		/// </summary>
		TResult Get<TResult>(TResult result, int id, int currentUserId, string permissionName);
		TResult Get<TResult>(TResult result, int id, int currentUserId, string permissionName, bool isSilent);
		TResult Get<TResult>(TResult result, string code, int currentUserId, string permissionName);
		TResult Get<TResult>(TResult result, string code, int currentUserId, string permissionName, bool isSilent);
		TResult GetByUid<TResult>(TResult result, Guid uid, int currentUserId, string permissionName);
		TResult GetByFulltext<TResult>(TResult result, string applictionCode, bool enabledFulltext, int currentUserId, string permissionName);
		/// <summary>
		/// count is an out int?, so every implementation must assign it on every return path,
		/// possibly to null.
		/// </summary>
		TResult GetByStorage<TResult>(TResult result, int storageId, Filter filter, out int? count);
		DataTable GetStructure(int? appId, int? compId, int? ownrId, string appName, string compName, string ownerName, int? applicationTypeId, int? currentUserId, string permissionName, bool active);
		DataTable GetStructure(int? appId, int? compId, int? ownrId, string appName, string compName, string ownerName, int? applicationTypeId, int? currentUserId, string permissionName, bool active, bool isSilent);
		DataTable GetPublic(string applicationCode);
		/// <summary>
		/// Unlike IApplicationDataAccess.GetIdAndCodeByFilter, this takes no applicationTypeId.
		/// </summary>
		DataTable GetIdAndCodeByFilter(int compId, int? ownerId, int? appId, IFenbetoConnection connection);
		/// <summary>
		/// Only id through fulltextEnable have matching parameters on IApplicationDataAccess.Save.
		/// idxInstructionsId, picturePath, propSource, script, currentUser and logInfo have none
		/// there.
		/// </summary>
		int Save(int? id, string code, string name, string alias, int ownerId, bool active, string description, bool versionControl, int applicationTypeId, bool fulltextEnable, int? idxInstructionsId, string picturePath, string propSource, string script, UserLoggedEntity currentUser, CommonLogInformation logInfo);
		void AddDocumentType(int applicationId, int documentTypeId, string userLogin);
		void AddDocumentTypeOfGroup(int applicationId, int documentGroupId, string userLogin);
		void RemoveDocumentType(int applicationId, int documentTypeId);
		void RemoveDocumentTypeOfGroup(int applicationId, int documentGroupId);
		void ExecuteScript(string filePath);
		bool HasDocumentToDocumentType(string applicationCode, int documentTypeId);
		TResult GetPaged<TResult>(TResult result, string applicationAlias, string companyAlias, string ownerAlias, Filter filter, out int? count, int currentUserId, string orderBy, string sortDir, bool? active);
		void ApplyConfiguration(string appCodes, string filePath, string contentPath);
	}
}
