/*
 * Declares storage operations: adding and removing files, storage lookups by id, filter, parent
 * path or application, the last storage of an application, and saving or updating storage records.
 * Several members accept an IFenbetoConnection so a call can run on a connection the caller
 * already holds.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Collections.Generic;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces
{
	public interface IStorageBiz
	{
		string AddFile(StorageDetailsEntity storageDetailsEntity, string sourceFilePath, long fileSize, bool removeSource);
		void AddFiles(StorageDetailsEntity storageDetailsEntity, AFileHelperCollection fileHelperCollection, bool removeSource, IFenbetoConnection connection);
		void DeleteFile(string filePath);
		TResult Get<TResult>(TResult result, Filter filter, out int? count);
		TResult Get<TResult>(TResult result, int id);
		TResult Get<TResult>(TResult result, int id, IFenbetoConnection connection);
		TResult Get<TResult>(TResult result, out int? count);
		TResult Get<TResult>(TResult result, string parentPath);
		TResult GetByApplication<TResult>(TResult result, Filter filter, out int? count);
		TResult GetByApplication<TResult>(TResult result, int applicationId, Filter filter, out int? count);
		TResult GetByApplication<TResult>(TResult result, int id, int applicationId);
		/// <summary>
		/// A call such as GetByApplication(r, 5, 0) picks the (id, applicationId) overload, not
		/// this one. The int-to-int conversion is an identity match, while a literal 0 only
		/// converts implicitly to the enum.
		/// </summary>
		TResult GetByApplication<TResult>(TResult result, int applicationId, Enumerators.StorageType type);
		TResult GetLastStorageByApplication<TResult>(TResult result, int applicationId);
		TResult GetLastStorageByApplication<TResult>(TResult result, int applicationId, IFenbetoConnection connection);
		/// <summary>
		/// The connection defaults to null. Interface defaults apply only when calling through
		/// IStorageBiz; calls through the implementing class use that class's defaults.
		/// </summary>
		void RemoveFile(int storageId, string filePath, long fileSize, IFenbetoConnection connection = null);
		/// <summary>
		/// paths is passed by ref, so the caller must pass an assigned List&lt;string&gt; variable,
		/// and the callee may replace it.
		/// </summary>
		void RemoveFile(int storageId, string filePath, long fileSize, ref List<string> paths, IFenbetoConnection connection = null);
		void RemoveFile(StorageDetailsEntity storage, string filePath, long fileSize, IFenbetoConnection connection = null);
		void RemoveFile(StorageDetailsEntity storage, string filePath, long fileSize, ref List<string> paths, IFenbetoConnection connection = null);
		void Save(int? id, string name, string alias, string description, string parentPath, string childPath, int childLevel, int folderLimit, int fileCount, double size, bool allowInsert, bool groupDate, string mirrorPath, int applicationId);
		/// <summary>
		/// Both Update overloads take a long id, while the Get overloads take an int.
		/// </summary>
		void Update(long id, long fileCount, double size, IFenbetoConnection connection);
		void Update(long id, string childPath, IFenbetoConnection connection);
	}
}
