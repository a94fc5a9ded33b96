using Fenbeto.Connection;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    /// <summary>
    /// Storages das aplicações: grava e remove os arquivos na pasta corrente do storage (ParentPath + ChildPath)
    /// e mantém no banco a pasta corrente, a quantidade de arquivos e o tamanho.
    /// </summary>
    public class StorageBiz : IStorageBiz
    {
        private readonly IStorageDataAccess _dataAccess;
        private readonly IFileStorageBiz _fileStorageBiz;

        public StorageBiz(IStorageDataAccess dataAccess, IFileStorageBiz fileStorageBiz)
        {
            _dataAccess = dataAccess;
            _fileStorageBiz = fileStorageBiz;
        }

        #region IStorageBiz Members

        /// <summary>
        /// Copia (ou move, se removeSource) o arquivo para a pasta corrente do storage; retorna o caminho relativo ao ParentPath.
        /// </summary>
        public string AddFile(StorageDetailsEntity storageDetailsEntity, string sourceFilePath, long fileSize, bool removeSource)
        {
            return AddFile(storageDetailsEntity, sourceFilePath, removeSource, null);
        }

        /// <summary>
        /// Grava cada arquivo no storage; o Path de cada um passa a ser o caminho relativo ao ParentPath.
        /// </summary>
        public void AddFiles(StorageDetailsEntity storageDetailsEntity, AFileHelperCollection fileHelperCollection, bool removeSource, IFenbetoConnection connection)
        {
            foreach (AFileHelper file in fileHelperCollection)
                file.Path = AddFile(storageDetailsEntity, file.Path, removeSource, connection);
        }

        public void DeleteFile(string filePath)
        {
            if (_fileStorageBiz.FileExists(filePath))
                _fileStorageBiz.FileDelete(filePath);
        }

        public TResult Get<TResult>(TResult result, Filter filter, out int? count)
        {
            return Bind<TResult>(_dataAccess.Get(filter, out count), StorageType.Basic);
        }

        public TResult Get<TResult>(TResult result, int id)
        {
            return Get(result, id, null);
        }

        public TResult Get<TResult>(TResult result, int id, IFenbetoConnection connection)
        {
            var type = TypeOf<TResult>();
            return Bind<TResult>(_dataAccess.Get(id, null, type, connection), type);
        }

        public TResult Get<TResult>(TResult result, out int? count)
        {
            return Get(result, new Filter(true), out count);
        }

        public TResult Get<TResult>(TResult result, string parentPath)
        {
            var type = TypeOf<TResult>();
            return Bind<TResult>(_dataAccess.Get(null, parentPath, type, null), type);
        }

        public TResult GetByApplication<TResult>(TResult result, Filter filter, out int? count)
        {
            return Bind<TResult>(_dataAccess.GetByApplication(null, null, StorageType.Application, filter, out count), StorageType.Application);
        }

        public TResult GetByApplication<TResult>(TResult result, int applicationId, Filter filter, out int? count)
        {
            return Bind<TResult>(_dataAccess.GetByApplication(null, applicationId, StorageType.Application, filter, out count), StorageType.Application);
        }

        public TResult GetByApplication<TResult>(TResult result, int id, int applicationId)
        {
            int? count;
            var type = TypeOf<TResult>();
            return Bind<TResult>(_dataAccess.GetByApplication(id, applicationId, type, null, out count), type);
        }

        public TResult GetByApplication<TResult>(TResult result, int applicationId, StorageType type)
        {
            int? count;
            return Bind<TResult>(_dataAccess.GetByApplication(null, applicationId, type, null, out count), type);
        }

        public TResult GetLastStorageByApplication<TResult>(TResult result, int applicationId)
        {
            return GetLastStorageByApplication(result, applicationId, null);
        }

        public TResult GetLastStorageByApplication<TResult>(TResult result, int applicationId, IFenbetoConnection connection)
        {
            return Bind<TResult>(_dataAccess.GetLastStorageByApplication(applicationId, connection), StorageType.Details);
        }

        public void RemoveFile(int storageId, string filePath, long fileSize, IFenbetoConnection connection = null)
        {
            _dataAccess.Update(storageId, -1, -fileSize, connection);
            DeleteFile(filePath);
        }

        /// <summary>
        /// Baixa o arquivo no storage; o arquivo é apagado depois, pelo chamador (paths), após o commit.
        /// </summary>
        public void RemoveFile(int storageId, string filePath, long fileSize, ref List<string> paths, IFenbetoConnection connection = null)
        {
            _dataAccess.Update(storageId, -1, -fileSize, connection);
            paths.Add(filePath);
        }

        public void RemoveFile(StorageDetailsEntity storage, string filePath, long fileSize, IFenbetoConnection connection = null)
        {
            RemoveFile(storage.Id.Value, filePath, fileSize, connection);
        }

        public void RemoveFile(StorageDetailsEntity storage, string filePath, long fileSize, ref List<string> paths, IFenbetoConnection connection = null)
        {
            RemoveFile(storage.Id.Value, filePath, fileSize, ref paths, connection);
        }

        public void Save(int? id, string name, string alias, string description, string parentPath, string childPath, int childLevel, int folderLimit, int fileCount, double size, bool allowInsert, bool groupDate, string mirrorPath, int applicationId)
        {
            try
            {
                _dataAccess.Save(new StorageDetailsEntity(id, name, alias, parentPath, description, childPath, childLevel, folderLimit,
                    fileCount, size, allowInsert, DateTime.Now, DateTime.Now, groupDate, mirrorPath), applicationId);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        public void Update(long id, long fileCount, double size, IFenbetoConnection connection)
        {
            _dataAccess.Update(id, fileCount, size, connection);
        }

        public void Update(long id, string childPath, IFenbetoConnection connection)
        {
            _dataAccess.Update(id, childPath, connection);
        }

        #endregion

        #region Private

        private string AddFile(StorageDetailsEntity storage, string sourceFilePath, bool removeSource, IFenbetoConnection connection)
        {
            var folder = Path.Combine(storage.ParentPath, ToLocalPath(storage.ChildPath));
            _fileStorageBiz.CreateDirectory(folder);

            /* Pasta corrente cheia: passa para a próxima (0001\0001 -> 0001\0002 ... cada nível com até FolderLimit) */
            if (storage.FolderLimit > 0 && !string.IsNullOrEmpty(storage.ChildPath) && _fileStorageBiz.GetFilesFrom(folder).Length >= storage.FolderLimit)
            {
                storage.ChildPath = NextChildPath(storage.ChildPath, storage.FolderLimit);
                _dataAccess.Update((long)storage.Id.Value, storage.ChildPath, connection);
                folder = Path.Combine(storage.ParentPath, ToLocalPath(storage.ChildPath));
                _fileStorageBiz.CreateDirectory(folder);
            }

            var fileName = Guid.NewGuid().ToString("N") + Path.GetExtension(sourceFilePath);
            if (removeSource)
                _fileStorageBiz.FileMove(sourceFilePath, Path.Combine(folder, fileName));
            else
                _fileStorageBiz.FileCopy(sourceFilePath, Path.Combine(folder, fileName));

            return Path.Combine(ToLocalPath(storage.ChildPath), fileName);
        }

        private static string ToLocalPath(string childPath)
        {
            return (childPath ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar);
        }

        private static string NextChildPath(string childPath, int folderLimit)
        {
            var levels = childPath.Split('\\', '/');
            for (int i = levels.Length - 1; i >= 0; i--)
            {
                var next = levels[i].ToInt() + 1;
                var carry = i > 0 && next > folderLimit;
                levels[i] = (carry ? 1 : next).ToString(new string('0', levels[i].Length));
                if (!carry)
                    break;
            }
            return string.Join("\\", levels);
        }

        private static StorageType TypeOf<TResult>()
        {
            return typeof(TResult) == typeof(StorageDetailsEntity) ? StorageType.Details : StorageType.Basic;
        }

        private static TResult Bind<TResult>(DataTable table, StorageType type)
        {
            object data;
            var rows = table == null ? new List<DataRow>() : table.Rows.Cast<DataRow>().ToList();

            switch (typeof(TResult).Name)
            {
                case "StorageEntity":
                    data = rows.Select(BindStorageEntity).FirstOrDefault();
                    break;
                case "StorageDetailsEntity":
                    data = rows.Select(BindStorageDetailsEntity).FirstOrDefault();
                    break;
                case "StorageCollection":
                    var storages = new StorageCollection();
                    foreach (var row in rows)
                    {
                        if (type == StorageType.Application)
                            storages.Add(row["STR_ID"].ToString().ToInt(), row["STR_NAME"].ToString(), row["STR_ALIAS"].ToString(), row["STR_PARENTPATH"].ToString(),
                                row["STRAPP_ORDER"].ToString().ToInt(), row["STR_ALLOWINSERT"].ToString().ToBoolean(), row["APP_ID"].ToString().ToInt());
                        else
                            storages.Add(BindStorageEntity(row));
                    }
                    data = storages;
                    break;
                case "DataTable":
                    data = table;
                    break;
                default:
                    throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
            }

            return (TResult)data;
        }

        private static StorageEntity BindStorageEntity(DataRow row)
        {
            return new StorageEntity(row["STR_ID"].ToString().ToInt(), row["STR_NAME"].ToString(), row["STR_ALIAS"].ToString(),
                row["STR_PARENTPATH"].ToString(), row["STR_ALLOWINSERT"].ToString().ToBoolean());
        }

        private static StorageDetailsEntity BindStorageDetailsEntity(DataRow row)
        {
            return new StorageDetailsEntity(row["STR_ID"].ToString().ToInt(), row["STR_NAME"].ToString(), row["STR_ALIAS"].ToString(),
                row["STR_PARENTPATH"].ToString(), row["STR_DESCRIPTION"].ToString(), row["STR_CHILDPATH"].ToString(),
                row["STR_CHILDLEVELS"].ToString().ToInt(), row["STR_FOLDERLIMIT"].ToString().ToInt(), row["STR_FILECOUNT"].ToString().ToInt(),
                row["STR_SIZE"] == DBNull.Value ? 0 : Convert.ToDouble(row["STR_SIZE"]), row["STR_ALLOWINSERT"].ToString().ToBoolean(),
                row["STR_INSERTDATE"].ToString().ToDateTime(), row["STR_UPDATEDATE"].ToString().ToDateTime(),
                row["STR_GROUPDATE"].ToString().ToBoolean(), row["STR_MIRRORPATH"].ToString());
        }

        #endregion
    }
}
