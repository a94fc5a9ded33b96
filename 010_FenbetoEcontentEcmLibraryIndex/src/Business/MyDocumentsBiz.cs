/*
 * Keeps a per-owner tree of folders and files stored as index records, and serves reads, saves,
 * file additions, path creation, logical delete, restore, move, copy, rename, owner transfer and
 * observation updates over it. A path is a backslash-separated string, and
 * CreateFieldDataCollection splits it into numbered DirectoryLevel fields before it reaches the
 * data access layer. Most public writers hand off to a private overload that takes a connection.
 * When that connection is null, the overload opens one, begins a ReadCommitted transaction, and
 * commits, rolls back and closes it itself. When a connection is passed in, nested and recursive
 * calls join the caller's transaction instead. Most changes are recorded through _indexLogBiz on
 * the same connection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Configuration;
using Fenbeto.Connection;
using Fenbeto.CustomException;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    /// <summary>
    /// Implements both business interfaces with one set of injected collaborators. It keeps no
    /// mutable state between calls, so everything a call needs travels through its parameters and
    /// the connection it is given.
    /// </summary>
    public class MyDocumentsBiz : IMyDocumentsBiz, IMyDocumentsDeleteBiz
    {
        /// <summary>
        /// Main store for index records in this area. It runs the queries, saves, moves, logical
        /// deletes, restores, owner changes and observation updates that the methods below rely on.
        /// </summary>
        private readonly IMyDocumentsDataAccess _dataAccess;
        /// <summary>
        /// Used only by CopyDirectoryToUser, which reads an index's files directly on the shared
        /// connection instead of going through _indexFileBiz.
        /// </summary>
        private readonly IIndexFileDataAccess _indexFileDataAccess;

        /// <summary>
        /// Hands out the connections used for transactions. Each method reads FenbetoConnection
        /// once and then opens, begins, commits or rolls back, and closes that same object.
        /// </summary>
        private readonly IConnectionHelper _connectionHelper;
        private readonly IIndexFileBiz _indexFileBiz;
        /// <summary>
        /// Builds the XML payloads written into log entries for moves, copies, folder creation,
        /// imports and transfers to another user.
        /// </summary>
        private readonly IIndexLogXmlHelper _indexLogXmlHelper;
        private readonly IIndexLogDataAccess _indexLogDataAccess;
        private readonly IIndexLogBiz _indexLogBiz;
        private readonly IUserBiz _userBiz;
        /// <summary>
        /// Used only by SendFileToPool, to turn an index's document type id into a readable name
        /// for the observation of the copied file.
        /// </summary>
        private readonly Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces.IDocumentTypeBiz _documentTypeBiz;
        /// <summary>
        /// Passed to IndexFileEntity.Storage so that a stored file's ParentPath can be resolved and
        /// combined with its ChildPath into a full physical path.
        /// </summary>
        private readonly Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces.IStorageBiz _storageBiz;

        /// <summary>
        /// Only stores the collaborators and checks none of them for null. A null dependency
        /// therefore fails only when a method that uses it runs.
        /// </summary>
        public MyDocumentsBiz(IMyDocumentsDataAccess dataAccess,
            IIndexFileDataAccess indexFileDataAccess,
            IConnectionHelper connectionHelper,
            IIndexFileBiz indexFileBiz,
            IIndexLogXmlHelper indexLogXmlHelper,
            IIndexLogDataAccess indexLogDataAccess,
            IIndexLogBiz indexLogBiz,
            IUserBiz userBiz,
            Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces.IDocumentTypeBiz documentTypeBiz,
            Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces.IStorageBiz storageBiz)
        {
            _dataAccess = dataAccess;
            _connectionHelper = connectionHelper;
            _indexFileBiz = indexFileBiz;
            _indexLogXmlHelper = indexLogXmlHelper;
            _indexFileDataAccess = indexFileDataAccess;
            _indexLogDataAccess = indexLogDataAccess;
            _indexLogBiz = indexLogBiz;
            _userBiz = userBiz;
            _documentTypeBiz = documentTypeBiz;
            _storageBiz = storageBiz;
        }

        #region Getters

        /// <summary>
        /// The deleted and recived filters come straight from the caller, and the last argument is
        /// false, whereas GetFolder passes true. Only FenbetoCustomException is caught here: it is
        /// rethrown with code NotSpecified and its message kept, and any other exception passes
        /// through unchanged.
        /// </summary>
        public DataTable Get(string path, string applicationCode, int ownerId, bool? deleted, bool? recived)
        {
            DataTable ret = null;
            try
            {
                ret = _dataAccess.Get(CreateFieldDataCollection(path), applicationCode, ownerId, deleted, recived, false);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// Searches the owner's records by free text. The terms are turned into a single criteria
        /// string before the data access call.
        /// </summary>
        public DataTable Get(string appCode, int ownerId, string[] fulltext)
        {
            DataTable ret = null;
            try
            {
                // Every term becomes a quoted prefix term with a trailing asterisk, and the terms
                // are joined by "and". For the terms foo and bar, the string grows as "foo, then
                // "foo*" and "bar, and ends as "foo*" and "bar*". An empty array yields "*".
                string criterioa = "\"";
                string conector = string.Empty;
                foreach (var item in fulltext)
                {
                    criterioa += conector + item;
                    conector = "*\" and \"";
                }
                criterioa += "*\"";
                // The assembled criteria string goes to a separate Get overload. Only the
                // application code and owner narrow it further.
                ret = _dataAccess.Get(appCode, ownerId, criterioa);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// Public entry point that uses no outer connection. The private overload exists so that
        /// MoveToDirectory can list a folder's contents inside its own transaction.
        /// </summary>
        public DataTable GetFolder(string path, string applicationCode, int ownerId, bool recived)
        {
            return GetFolder(path, applicationCode, ownerId, recived, null);
        }

        /// <summary>
        /// Compared with the path-based Get, this fixes deleted to false and passes true as the
        /// last flag. The optional connection is forwarded, so the read sees rows already changed
        /// earlier in the caller's transaction.
        /// </summary>
        private DataTable GetFolder(string path, string applicationCode, int ownerId, bool recived, IFenbetoConnection connection)
        {
            DataTable ret = null;
            try
            {
                ret = _dataAccess.Get(CreateFieldDataCollection(path), applicationCode, ownerId, false, recived, true, connection);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// The parameter order here is path, ownerId, applicationCode, unlike Get. The call fixes
        /// deleted to false, recived to true and the last flag to false.
        /// </summary>
        public DataTable GetRecived(string path, int ownerId, string applicationCode)
        {
            DataTable ret = null;
            try
            {
                ret = _dataAccess.Get(CreateFieldDataCollection(path), applicationCode, ownerId, false, true, false);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// Lists the owner's logically deleted records for the application. There is no path
        /// filter, so entries from every level come back together.
        /// </summary>
        public DataTable GetDeleted(int ownerId, string applicationCode)
        {
            DataTable ret = null;
            try
            {
                ret = _dataAccess.GetDeleted(ownerId, applicationCode);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// Passes straight through to the data access layer. Only FenbetoCustomException is
        /// rewrapped, with code NotSpecified.
        /// </summary>
        public DataTable GetRecents(string applicationCode, int ownerId)
        {
            DataTable ret = null;
            try
            {
                ret = _dataAccess.GetRecents(applicationCode, ownerId);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// Callers in this class read Rows[0] of the result and its FILENAME, IND_PATH, RECIVED and
        /// OBSERVATION columns. When the record is not found, those callers fail on the row index
        /// rather than with a custom exception. DeleteFolder is the only one that checks the row
        /// count first.
        /// </summary>
        public DataTable GetIndexInfo(long indexId, int ownerId, string applicationCode)
        {
            return GetIndexInfo(indexId, ownerId, applicationCode, null);
        }

        /// <summary>
        /// The connection overload lets move, copy and ownership operations read a record's current
        /// path and file name after earlier steps in the same transaction have changed them.
        /// </summary>
        private DataTable GetIndexInfo(long indexId, int ownerId, string applicationCode, IFenbetoConnection connection)
        {
            DataTable ret = null;
            try
            {
                ret = _dataAccess.GetIndexInfo(indexId, ownerId, applicationCode, connection);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// Sums the file counts of several paths inside one ReadCommitted transaction, so every
        /// count is read over the same connection. Null or empty entries are skipped: for paths
        /// {"A", "", "A\\B"}, only two counts are added. An empty array returns 0 after an empty
        /// commit.
        /// </summary>
        public int GetTotalFiles(string[] path, int ownerId, string applicationCode)
        {
            int total = 0;

            var conn = _connectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                // The transaction only groups reads here. Nothing is written, so commit and
                // rollback differ only in ending the transaction.
                conn.BeginTransaction(IsolationLevel.ReadCommitted);
                foreach (string myPath in path)
                {
                    if (!string.IsNullOrEmpty(myPath))
                        total += _dataAccess.GetTotalFiles(myPath, ownerId, applicationCode, conn);
                }
                conn.CommitTransaction();
            }
            catch (Exception exc)
            {
                conn.RollbackTransaction();
                // Any failure, custom or not, is rethrown as a plain Exception whose message is
                // the full ToString of the original. Callers cannot catch FenbetoCustomException
                // from this method.
                throw new Exception(exc.ToString());
            }
            finally
            {
                conn.Close();
            }

            return total;
        }

        /// <summary>
        /// The raw path string is passed on without being split into level fields, together with a
        /// row limit (top) and the recived flag.
        /// </summary>
        public DataTable GetAllFilesInPath(string path, int ownerId, string applicationCode, int top, bool recived)
        {
            DataTable ret = null;
            try
            {
                ret = _dataAccess.GetAllFilesInPath(path, ownerId, applicationCode, top, recived);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// Same shape as GetAllFilesInPath, but calls the content query. The path again goes
        /// through unsplit.
        /// </summary>
        public DataTable GetAllContentInPath(string path, int ownerId, string applicationCode, int top, bool recived)
        {
            DataTable ret = null;
            try
            {
                ret = _dataAccess.GetAllContentInPath(path, ownerId, applicationCode, top, recived);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// Salva o IndexSystem para MyDocuments, caso o param indexId
        /// esteja preenchido salva no registro do IndexId
        /// </summary>
        /// <param name="indexId">Nulo = insere; Preenchido = Altera</param>
        /// <param name="path">Caminho</param>
        /// <param name="observation">Descrição</param>
        /// <param name="applicationId">ID da Aplicação</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="typeId">Tipo de documento próprio pra MyDocuments</param>
        /// <param name="indexSystemMachine">Nome da maquina do arquivo do IndexSystem</param>
        /// <param name="indexSystemBarCode">Código de barras</param>
        /// <param name="indexSystemIdentify">Código identificador</param>
        /// <param name="usingDoc">Usado no documentos</param>
        /// <param name="userId">ID do Usuário</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <returns>Inteiro do registro salvo em IndexSystem.IND_ID</returns>
        public long Save(long? indexId, string path, string observation, int applicationId, string applicationCode, int typeId,
            string indexSystemMachine, string indexSystemBarCode, string indexSystemIdentify, bool usingDoc, int userId, int? ownerId)
        {
            // Adds a null connection, so this save runs outside any transaction opened in this
            // class.
            return Save(indexId, path, observation, applicationId, applicationCode, typeId,
            indexSystemMachine, indexSystemBarCode, indexSystemIdentify, usingDoc, userId, ownerId, null);
        }

        /// <summary>
        /// Salva o IndexSystem para MyDocuments, caso o param indexId
        /// esteja preenchido salva no registro do IndexId
        /// </summary>
        /// <param name="indexId">Nulo = insere; Preenchido = Altera</param>
        /// <param name="path">Caminho</param>
        /// <param name="observation">Descrição</param>
        /// <param name="applicationId">ID da Aplicação</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="typeId">Tipo de documento próprio pra MyDocuments</param>
        /// <param name="indexSystemMachine">Nome da maquina do arquivo do IndexSystem</param>
        /// <param name="indexSystemBarCode">Código de barras</param>
        /// <param name="indexSystemIdentify">Código identificador</param>
        /// <param name="usingDoc">Usado no documentos</param>
        /// <param name="userId">ID do Usuário</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="outterConnection"></param>
        /// <returns>Inteiro do registro salvo em IndexSystem.IND_ID</returns>
        private long Save(long? indexId, string path, string observation, int applicationId, string applicationCode, int typeId,
            string indexSystemMachine, string indexSystemBarCode, string indexSystemIdentify, bool usingDoc, int userId, int? ownerId, IFenbetoConnection outterConnection)
        {
            try
            {
                // The data access argument order differs from this method's: observation comes
                // before indexId. Keep that in mind when adding parameters. The path is split into
                // level fields first.
                return _dataAccess.Save(CreateFieldDataCollection(path), observation, indexId, applicationId, applicationCode, typeId,
                indexSystemMachine, indexSystemBarCode, indexSystemIdentify, usingDoc, userId, ownerId, outterConnection);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }
        }

        /// <summary>
        /// Copies files into the user's pool area in two phases. The first phase expands each index
        /// id into its file ids and gathers each file's physical path and document type text
        /// without a transaction. The second phase calls AddFile for every file and writes two log
        /// entries per file, all inside one transaction.
        /// </summary>
        public void SendFileToPool(long[] indId, long[] fileId, string completePath, int applicationId, string applicationCode, string applicationAlias,
            string machine, UserLoggedEntity user, CommonLogInformation commonLogInformation, IIndexBiz indexBiz)
        {
            // Maps an index id to the text "Tipo de documento ... da aplicação ...". That text
            // becomes the observation of the record created in the pool.
            Dictionary<long, string> docTypeNames = new Dictionary<long, string>();

            try
            {
                // Each index's files are fetched in Loaded form. The ids of the returned
                // collection are appended to fileId, so explicit file ids come first, followed by
                // the ids found through indexes.
                IndexFileCollection col = new IndexFileCollection();

                foreach (long id in indId)
                {
                    col = _indexFileBiz.GetByIndex(col, id, applicationId, applicationCode, ResultType.Loaded);
                    if (col.Count != 0)
                    {
                        // Concat creates a new array each time, so the fileId parameter is
                        // reassigned rather than changed in place. For fileId {7} and an index
                        // holding files 10 and 11, the result is {7, 10, 11}.
                        fileId = fileId.Concat(col.Select(x => x.Id).ToArray()).ToArray();
                    }
                }

                // Storage is resolved again only when StorageId changes between consecutive files.
                // If the first file's StorageId is 0, physicalStorage stays empty, and
                // Path.Combine then returns the ChildPath alone.
                int lastStorage = 0;
                string physicalStorage = string.Empty;
                IndexSystemEntity indexSystem = new IndexSystemEntity();
                // The list is seeded with a tuple of empty strings. The write loop skips entries
                // whose fileId is empty, so the seed never reaches AddFile. Numbers are stored as
                // text here and converted back with ExtendsHelper.ToLong.
                var listValores = new List<(string fileId, string fileAlias, string filePath, string fileSize, string fileIndexId)>() { ("", "", "", "", "") };
                foreach (long fileIdLocal in fileId)
                {
                    IndexFileEntity newFile = new IndexFileEntity();
                    // The file, its storage and its document type are read before the write
                    // transaction opens. These reads do not join that transaction.
                    newFile = _indexFileBiz.Get(newFile, fileIdLocal, applicationId, applicationCode);

                    if (lastStorage != newFile.StorageId)
                    {
                        physicalStorage = newFile.Storage(_storageBiz).ParentPath;
                        lastStorage = newFile.StorageId;
                    }

                    // The index and its document type are loaded only when the index id differs
                    // from the previous file's.
                    if (indexSystem.Id != newFile.IndexId)
                    {
                        indexSystem = indexBiz.Get(indexSystem, newFile.IndexId, applicationCode, user);

                        Fenbeto.Econtent.Ecm.Library.Application.Entities.DocumentTypeCollection docType = new Fenbeto.Econtent.Ecm.Library.Application.Entities.DocumentTypeCollection();
                        // The numeric document type id is turned into a string for the filter
                        // argument of DocumentTypeBiz.Get. The first entry of the result supplies
                        // the name.
                        docType = _documentTypeBiz.Get(docType, indexSystem.DocumentTypeId.ToString(), null, null, null, applicationId, user, ResultType.Simple);

                        string value = string.Format("Tipo de documento {0} da aplicação {1}", docType[0].Name, applicationAlias);
                        // Dictionary.Add throws ArgumentException on an existing key. Files of one
                        // index must therefore be contiguous in fileId. For example, the order
                        // index 3, index 4, index 3 makes Add fail for 3 on its second appearance,
                        // and that exception is not a FenbetoCustomException.
                        docTypeNames.Add(newFile.IndexId, value);
                    }

                    // The physical path is the storage's ParentPath combined with the file's
                    // ChildPath. For example, parent X and child Y become X\Y on Windows.
                    listValores.Add((newFile.Id.ToString(), newFile.AliasFile, Path.Combine(physicalStorage, newFile.ChildPath), newFile.FileSize.ToString(), newFile.IndexId.ToString()));
                }

                // The second phase uses one connection and one transaction, so every AddFile and
                // both log inserts per file share it and commit together at the end.
                var conn = _connectionHelper.FenbetoConnection;
                try
                {
                    conn.Open();
                    conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    foreach (var fileItem in listValores)
                    {
                        // This skips the empty seed tuple added at construction.
                        if (!string.IsNullOrEmpty(fileItem.fileId))
                        {
                            string docTypeName = string.Empty; // Variavel usada pra pegar o tipo de documento da aplicação pra mostrar no log
                            // On a miss, TryGetValue sets docTypeName to null. That null is then
                            // passed as the observation of the new record.
                            docTypeNames.TryGetValue(ExtendsHelper.ToLong(fileItem.fileIndexId), out docTypeName);

                            #region "Movimentação do arquivo"

                            // Check if exists the physical file
                            if (!File.Exists(fileItem.filePath))
                                throw new FenbetoCustomException("FileNotFound", "O arquivo não existe ou não está disponível no momento.");

                            string localComplete = completePath;
                            string docTypeNameLocal = docTypeName;
                            // The pool takes the place of the application: PoolId.Value and
                            // PoolCode are the target, and user.Id is the owner. Because the owner
                            // equals the user id, the folders AddFile creates are not received
                            // ones. removeSource is false, so the stored source file stays where
                            // it is. PoolId.Value throws if the user has no pool.
                            long fileIdForLog = AddFile(localComplete, docTypeNameLocal, user.PoolId.Value, user.PoolCode, user.Id, machine, fileItem.filePath,
                                fileItem.fileAlias, ExtendsHelper.ToLong(fileItem.fileSize), IndexSources.MyDocumentEletronicSource, user, false, commonLogInformation, conn);
                            #endregion

                            #region "Gerando log"
                            // The first log goes to the source index in the source application.
                            // The second goes to the new pool index with a received XML payload.
                            // The value called fileIdForLog is the index id that AddFile returns.
                            _indexLogDataAccess.Insert(ExtendsHelper.ToLong(fileItem.fileIndexId), user.Id, applicationCode, null, conn, LogTypes.SendToPool, user.AssumedUserId, commonLogInformation);
                            _indexLogDataAccess.Insert(fileIdForLog, user.Id, user.PoolCode, string.Format("<received>Recebido da aplicação {0}</received>", applicationAlias), conn, LogTypes.ReceivedFile, user.AssumedUserId, commonLogInformation);

                            #endregion
                        }
                    }
                    conn.CommitTransaction();
                }
                catch (FenbetoCustomException isce)
                {
                    // Keeps the code, such as FileNotFound, and the message, but starts a new
                    // stack trace.
                    throw new FenbetoCustomException(isce.Code, isce.Message);
                }
                catch (Exception exc)
                {
                    conn.RollbackTransaction();
                    throw new Exception(exc.ToString());
                }
                finally
                {
                    conn.Close();
                }
            }
            catch (FenbetoCustomException sce)
            {
                // An empty code is replaced with NotSpecified. Any other code set inside passes
                // through.
                throw new FenbetoCustomException(string.IsNullOrEmpty(sce.Code) ? "NotSpecified" : sce.Code, sce.Message);
            }
        }

        /// <summary>
        /// Salva o arquivo no MyDocuments
        /// </summary>
        /// <param name="path">Caminho a ser usado</param>
        /// <param name="observation">Descrição</param>
        /// <param name="applicationId">ID da Aplicação</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="machine">Máquina que está salvando o arquivo na fonte do arquivo</param>
        /// <param name="physicalPath">Caminho físico do arquivo</param>
        /// <param name="fileAlias">Nome do arquivo</param>
        /// <param name="fileSize">Tamanho do arquivo</param>
        /// <param name="source">TIPO de fonte do arquivo no documentos</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="removeSource">Se deleta o arquivo de origem após transferir</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <returns> IndexId do registro salvo</returns>
        public long AddFile(string path, string observation, int applicationId, string applicationCode, int? ownerId, string machine, string physicalPath,
            string fileAlias, long fileSize, IndexSources source, UserLoggedEntity user, bool removeSource, CommonLogInformation commonLogInformation)
        {
            // Adds a null connection, so the innermost AddFile opens, commits and closes its own
            // transaction.
            return AddFile(path, observation, applicationId, applicationCode, ownerId, machine, physicalPath, fileAlias, fileSize, source, user, removeSource, commonLogInformation, null);
        }

        /// <summary>
        /// Salva o arquivo no MyDocuments
        /// </summary>
        /// <param name="path">Caminho a ser usado</param>
        /// <param name="observation">Descrição</param>
        /// <param name="applicationId">ID da Aplicação</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="machine">Máquina que está salvando o arquivo na fonte do arquivo</param>
        /// <param name="physicalPath">Caminho físico do arquivo</param>
        /// <param name="fileAlias">Nome do arquivo</param>
        /// <param name="fileSize">Tamanho do arquivo</param>
        /// <param name="source">TIPO de fonte do arquivo no documentos</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="removeSource">Se deleta o arquivo de origem após transferir</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <param name="connection">Conexão</param>
        /// <returns> IndexId do registro salvo</returns>
        private long AddFile(string path, string observation, int applicationId, string applicationCode, int? ownerId, string machine, string physicalPath,
            string fileAlias, long fileSize, IndexSources source, UserLoggedEntity user, bool removeSource, CommonLogInformation commonLogInformation, IFenbetoConnection connection)
        {
            // Splits the user into an id and a name. The import path can then pass a different
            // userId and userName while still handing over the full user object.
            return AddFile(path, observation, applicationId, applicationCode, ownerId, machine, physicalPath,
                fileAlias, fileSize, source, user.Id, user.Name, user, removeSource, commonLogInformation, connection);
        }


        /// <summary>
        /// Adds the file in its own transaction and then writes the import log separately. If the
        /// log fails, the file is already committed.
        /// </summary>
        public long AddFileImportService(string path, string observation, int applicationId, string applicationCode, int? ownerId, string machine, string physicalPath,
            string fileAlias, long fileSize, IndexSources source, int userId, string userName, UserLoggedEntity user, bool removeSource, CommonLogInformation commonLogInformation)
        {
            long indexId = 0;
            indexId = AddFile(path, observation, applicationId, applicationCode, ownerId, machine, physicalPath,
                fileAlias, fileSize, source, userId, userName, user, removeSource, commonLogInformation, null);

            // The log owner is ownerId when it is set and userId otherwise: ownerId null with
            // userId 12 gives 12. The logged path is path + "\\" + fileAlias, so "A\\B" with x.pdf
            // gives A\B\x.pdf, while an empty path gives \x.pdf.
            _indexLogBiz.Insert(indexId, LogTypes.ImportFileMyDocs, (int)(ownerId == null ? userId : ownerId), string.Empty, _indexLogXmlHelper.GenerateImportFileXml(path + "\\" + fileAlias), applicationCode, user, commonLogInformation);
            return indexId;
        }

        /// <summary>
        /// Método que realmente adiciona o arquivo no IndexSystem.
        /// </summary>
        /// <param name="path">Caminho a ser usado</param>
        /// <param name="observation">Descrição</param>
        /// <param name="applicationId">Id da Aplicação em que está vinculada no econtent</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="machine">Máquina que está salvando o arquivo na fonte do arquivo</param>
        /// <param name="physicalPath">Caminho físico do arquivo</param>
        /// <param name="fileAlias">Nome do arquivo</param>
        /// <param name="fileSize">Tamanho do arquivo</param>
        /// <param name="source">TIPO de fonte do arquivo no documentos</param>
        /// <param name="userId">ID do Usuário</param>
        /// <param name="userName">Descrição do Usuário</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="removeSource">Se deleta o arquivo de origem após transferir</param>
        /// <param name="connection">Conexão</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <returns>Retorna o IndexId do registro salvo</returns>
        private long AddFile(string path, string observation, int applicationId, string applicationCode, int? ownerId, string machine, string physicalPath,
            string fileAlias, long fileSize, IndexSources source, int userId, string userName, UserLoggedEntity user, bool removeSource, CommonLogInformation commonLogInformation, IFenbetoConnection connection)
        {
            #region "Controle de transação"
            // Records whether this call owns the connection. Only the owner opens, commits, rolls
            // back and closes it. A caller that passes its own connection keeps control of the
            // transaction.
            bool createConn = connection == null;
            #endregion

            try
            {
                #region "Controle de transação"
                if (createConn)
                {
                    connection = _connectionHelper.FenbetoConnection;
                    connection.Open();

                    #region "Transacional"
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    #endregion
                }
                #endregion

                #region "Se estiver deixando arquivo no pai criar se o caminho não existir"
                // Passes recived as true whenever ownerId differs from userId. Because comparing a
                // null int? with an int is false, ownerId null with userId 5 also counts as
                // received. The whole folder chain of path is created before the file's own
                // record.
                CreateFullPath(path, observation, applicationId, applicationCode, user, userId, ownerId, machine, ownerId == userId ? false : true, commonLogInformation, connection);
                #endregion

                #region "Salva o arquivo no MyDocuments"
                // Type 1 is fixed. usingDoc is true for file records, while CreateFullPath passes
                // false for folder records. Barcode and identifier are empty. The returned IND_ID
                // links the physical file in the next step.
                long indexId = Save(null, path, observation, applicationId, applicationCode, 1, machine, string.Empty, string.Empty, true, userId, ownerId, connection);
                #endregion

                #region "Salva o arquivo no MyDocuments"
                // Attaches the physical file to the new index under log type AddFileDocument.
                // removeSource decides whether the source file is deleted after the transfer.
                _indexFileBiz.AddFile(indexId, physicalPath, removeSource, fileAlias, fileSize, userName, (int)source,
                    applicationId, applicationCode, user, LogTypes.AddFileDocument, connection, null, commonLogInformation, false);
                #endregion

                if (createConn)
                {
                    connection.CommitTransaction();
                }

                return indexId;
            }
            catch (FenbetoCustomException sce)
            {
                // The code is compared case-insensitively, and FileNotFound keeps its code with a
                // fixed message. Every other custom error becomes NotSpecified with its original
                // message.
                if (string.Equals(sce.Code, "FileNotFound", StringComparison.CurrentCultureIgnoreCase))
                    throw new FenbetoCustomException("FileNotFound", "O arquivo não existe ou não está disponível no momento.");
                else
                    throw new FenbetoCustomException("NotSpecified", sce.Message);
            }
            catch (Exception exc)
            {
                if (createConn)
                {
                    connection.RollbackTransaction();
                }

                // Non-custom errors roll back only when this call owns the transaction. They are
                // rethrown as plain Exception carrying the full ToString text.
                throw new Exception(exc.ToString());
            }
            finally
            {
                if (createConn)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Checks for a folder level record at this exact path for the owner, filtered by recived.
        /// A received folder and a regular folder with the same path are checked separately.
        /// </summary>
        public bool CheckLevelExists(string path, string applicationCode, int ownerId, bool recived)
        {
            return CheckLevelExists(path, applicationCode, ownerId, recived, null);
        }

        private bool CheckLevelExists(string path, string applicationCode, int ownerId, bool recived, IFenbetoConnection connection)
        {
            bool ret = false;
            try
            {
                ret = _dataAccess.CheckLevelExists(CreateFieldDataCollection(path), applicationCode, ownerId, recived, connection);
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }

            return ret;
        }

        /// <summary>
        /// Cria os caminhos que não existem em MyDocuments (IndexSystem)
        /// </summary>
        /// <param name="path">Caminho</param>
        /// <param name="observation">Descrição</param>
        /// <param name="applicationId">Código do Econtent</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="userId">ID do Usuário</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="machine">Nome da máquina que salvou o arquivo</param>
        /// <param name="recived">Se é um recebido ou não</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <returns>
        /// TRUE = Diretório criado (pelo menos 1 nivel)
        /// FALSE = Diretório já existia
        /// </returns>
        public bool CreateFullPath(string path, string observation, int applicationId, string applicationCode,
            UserLoggedEntity user, int userId, int? ownerId, string machine, bool recived, CommonLogInformation commonLogInformation)
        {
            return CreateFullPath(path, observation, applicationId, applicationCode,
                 user, userId, ownerId, machine, recived, commonLogInformation, null);
        }

        /// <summary>
        /// Cria os caminhos que não existem em MyDocuments (IndexSystem)
        /// </summary>
        /// <param name="path">Caminho</param>
        /// <param name="observation">Descrição</param>
        /// <param name="applicationId">Código do Econtent</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="userId">ID do Usuário</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="machine">Nome da máquina que salvou o arquivo</param>
        /// <param name="recived">Se é um recebido ou não</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <param name="connection">Conexão com o banco de dados</param>
        /// <returns>
        /// True = Diretório criado (pelo menos 1 nivel)
        /// False = Diretório já existia
        /// </returns>
        private bool CreateFullPath(string path, string observation, int applicationId, string applicationCode,
          UserLoggedEntity user, int userId, int? ownerId, string machine, bool recived, CommonLogInformation commonLogInformation, IFenbetoConnection connection)
        {
            // Works recursively from the deepest level upward. For A\B\C where only A exists: C is
            // missing, so B is checked; B is missing, so A is checked and returns true. B is then
            // saved and logged, and C after it. A call that completes therefore returns true,
            // whether the level existed already or was just created.
            bool alreadyExist = false;
            bool mustCreate = false;
            // createConn is set before the empty-path return, and that return happens before any
            // connection is opened. The recursion's base case therefore never touches the
            // database.
            bool createConn = connection == null;

            // An empty path stands for the root, which needs no record. Returning true tells the
            // caller that its parent exists.
            if (string.IsNullOrEmpty(path))
                return true;

            try
            {
            if (createConn)
            {
                connection = _connectionHelper.FenbetoConnection;
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
            }

            // When ownerId is null, the existence check uses userId, but Save further down
            // receives ownerId unchanged.
            alreadyExist = CheckLevelExists(path, applicationCode, ownerId == null ? userId : (int)ownerId, recived, connection);

            if (!alreadyExist)
            {
                // The parent path is everything before the last backslash. For "A\\B", last is 1
                // and the parent is "A". For "A", with no backslash, last is 0 and the parent is
                // "", which ends the recursion.
                int last = path.LastIndexOf("\\") < 0 ? 0 : path.LastIndexOf("\\");
                mustCreate = CreateFullPath(path.Substring(0, last), observation, applicationId, applicationCode, user, userId,
                    ownerId, machine, recived, commonLogInformation, connection);
            }

            // mustCreate is true only when the level was missing and the recursion confirmed the
            // parent. An existing level skips this block.
            if (mustCreate)
            {
                long indexId = Save(null, path, observation, applicationId, applicationCode, 1, machine, string.Empty, string.Empty, false, userId, ownerId, connection);
                // The folder creation is logged under userId, not the owner, with an XML payload
                // holding the full path.
                _indexLogBiz.Insert(indexId, LogTypes.CreateFolderMyDocs, userId, string.Empty, _indexLogXmlHelper.GenerateCreateFolderXml(path), applicationCode, user, commonLogInformation, connection);
                alreadyExist = true;
            }

            if (createConn)
            {
                connection.CommitTransaction();
            }
            }
            catch (Exception)
            {
                if (createConn)
                    connection.RollbackTransaction();
                // The bare throw rethrows the original exception and keeps its stack. Unlike most
                // methods here, this one does not wrap errors.
                throw;
            }
            finally
            {
                if (createConn)
                    connection.Close();
            }

            // alreadyExist ends up true when the level was found or created.
            return alreadyExist;
        }

        /// <summary>
        /// Deleta o arquivo (apenas seta DELETED no IndexSystem)
        /// </summary>
        /// <param name="indexId">ID do registro do IndexSystem</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        public void Delete(long[] indexId, int ownerId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            // Adds a null connection, so this overload runs its own transaction.
            Delete(indexId, ownerId, applicationCode, user, commonLogInformation, null);
        }

        /// <summary>
        /// Deleta o arquivo (apenas seta DELETED no IndexSystem)
        /// </summary>
        /// <param name="indexId">ID do registro do IndexSystem</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <param name="connection"></param>
        public void Delete(long[] indexId, int ownerId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation, IFenbetoConnection connection)
        {
            // Setting a record to deleted and writing its RemovalFileLogic log happen per id, in
            // the same transaction as the other ids.
            bool createConn = connection == null;
            if (createConn)
                connection = _connectionHelper.FenbetoConnection;

            try
            {
                if (createConn)
                {
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                #region "Aplica o pool no IndexSystem"
                foreach (long id in indexId)
                {
                    // This is a logical delete by id for the given owner. The log records ownerId
                    // as the acting user.
                    _dataAccess.Delete(id, ownerId, applicationCode, connection);
                    _indexLogBiz.Insert(id, LogTypes.RemovalFileLogic, ownerId, string.Empty, string.Empty, applicationCode, user, commonLogInformation, connection);
                }
                #endregion

                if (createConn)
                    connection.CommitTransaction();
            }
            catch (FenbetoCustomException sce)
            {
                if (createConn)
                    connection.RollbackTransaction();

                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }
            finally
            {
                if (createConn)
                    connection.Close();
            }
        }

        /// <summary>
        /// Metodo para restore dos itens deletados
        /// </summary>
        /// <param name="indexId"></param>
        /// <param name="user"></param>
        /// <param name="applicationCode"></param>
        /// <param name="applicationId"></param>
        /// <param name="machine"></param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        public void Restore(long[] indexId, UserLoggedEntity user, string applicationCode, int applicationId, string machine, CommonLogInformation commonLogInformation)
        {
            // Restores each id and then makes sure its folder chain is visible again, all inside
            // one transaction.
            var conn = _connectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);

                #region "Aplica o pool no IndexSystem"
                foreach (long id in indexId)
                {
                    // Restore and the following GetIndexInfo both use user.Id as the owner. Only
                    // the user's own records can be restored this way.
                    _dataAccess.Restore(id, user.Id, applicationCode, conn);

                    // The trailing backslash is trimmed, so "A\\B\\" becomes "A\\B". This matches
                    // the path format that CheckLevelExists and RestorePath split on.
                    string myPath = _dataAccess.GetIndexInfo(id, user.Id, applicationCode, conn).Rows[0]["IND_PATH"].ToString().TrimEnd('\\');
                    // Ancestor folders are restored only when the record's own path level is
                    // missing from the non-received folders.
                    if (!CheckLevelExists(myPath, applicationCode, user.Id, false, conn))
                        RestorePath(myPath, applicationCode, user.Id, conn);

                    _indexLogBiz.Insert(id, LogTypes.RestoreFile, user.Id, string.Empty, string.Empty, applicationCode, user, commonLogInformation, conn);
                }
                #endregion

                conn.CommitTransaction();
            }
            catch (FenbetoCustomException sce)
            {
                conn.RollbackTransaction();
                // throw sce rethrows the same object. Type and code are kept, but the stack trace
                // restarts here.
                throw sce;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Calls RestorePath for the path and then for each shorter prefix. A\B\C becomes three
        /// calls: A\B\C, A\B, A. When the only backslash is at position 0, as in \A, the loop stops
        /// after the first call.
        /// </summary>
        private void RestorePath(string path, string applicationCode, int ownerId, IFenbetoConnection connection)
        {
            while (!string.IsNullOrEmpty(path))
            {
                _dataAccess.RestorePath(path, applicationCode, ownerId, connection);

                // The test last > 0 ends the walk both when there is no backslash (-1) and when
                // the backslash is the first character.
                int last = path.LastIndexOf("\\");
                if (last > 0)
                    path = path.Substring(0, last);
                else
                    path = string.Empty;
            }
        }

        /// <summary>
        /// Move um arquivo do MyDocuments
        /// </summary>
        /// <param name="indexId">ID do registro do IndexSystem</param>
        /// <param name="currentPath">Caminho Atual</param>
        /// <param name="destPath">Caminho Destino</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="isToOtherUser">Se o dono é outro usuario ou não</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="url">Endereço do sistema</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        public void MoveToDirectory(long[] indexId, string currentPath, string destPath, int ownerId, string applicationCode, bool isToOtherUser, UserLoggedEntity user, string url, CommonLogInformation commonLogInformation)
        {
            // The caller's path is a regular move: received and receivedToMyDoc are both false, so
            // the nesting guard applies.
            MoveToDirectory(indexId, currentPath, destPath, ownerId, applicationCode, isToOtherUser, false, user, url, commonLogInformation, null, false);
        }

        /// <summary>
        /// Move um arquivo do MyDocuments
        /// </summary>
        /// <param name="indexId">ID do registro do IndexSystem</param>
        /// <param name="currentPath">Caminho Atual</param>
        /// <param name="destPath">Caminho Destino</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="isToOtherUser">Se o dono é outro usuario ou não</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="url">Endereço do sistema</param>
        /// <param name="receivedToMyDoc"></param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        public void MoveToDirectory(long[] indexId, string currentPath, string destPath, int ownerId, string applicationCode,
            bool isToOtherUser, UserLoggedEntity user, string url, bool receivedToMyDoc, CommonLogInformation commonLogInformation)
        {
            // Same as the previous overload, except that the caller chooses receivedToMyDoc.
            // Passing true skips the nesting guard.
            MoveToDirectory(indexId, currentPath, destPath, ownerId, applicationCode, isToOtherUser, false, user, url, commonLogInformation, null, receivedToMyDoc);
        }

        /// <summary>
        /// Move um arquivo nas áreas de MyDocuments lado DOCS
        /// </summary>
        /// <param name="indexId">ID do registro do IndexSystem</param>
        /// <param name="currentPath">Caminho Atual</param>
        /// <param name="destPath">Caminho Destino</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="url">Endereço do sistema</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        public void MoveToMyDocuments(long[] indexId, string currentPath, string destPath, int ownerId, string applicationCode, UserLoggedEntity user, string url, CommonLogInformation commonLogInformation)
        {
            // Sets received and receivedToMyDoc to true and isToOtherUser to false. This moves
            // items out of the received area without the nesting guard and without folder move
            // logs.
            MoveToDirectory(indexId, currentPath, destPath, ownerId, applicationCode, false, true, user, url, commonLogInformation, null, true);
        }

        /// <summary>
        /// Move um arquivo do MyDocuments
        /// </summary>
        /// <param name="indexId">ID do IndexSystem</param>
        /// <param name="currentPath">Caminho Atual</param>
        /// <param name="destPath">Caminho Destino</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="isToOtherUser">Se o dono é outro usuario ou não</param>
        /// <param name="received">Se é um recebido ou não</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="url">Endereço do sistema</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <param name="connection">Conexão com o banco de dados</param>
        private void MoveToDirectory(long[] indexId, string currentPath, string destPath, int ownerId, string applicationCode, bool isToOtherUser, bool received,
            UserLoggedEntity user, string url, CommonLogInformation commonLogInformation, IFenbetoConnection connection)
        {
            // Used by SetNewOwner: receivedToMyDoc is false, so the nesting guard still runs while
            // the move shares the caller's connection.
            MoveToDirectory(indexId, currentPath, destPath, ownerId, applicationCode, isToOtherUser, received, user, url, commonLogInformation, connection, false);
        }

        /// <summary>
        /// Move um arquivo do MyDocuments
        /// </summary>
        /// <param name="indexId">ID do IndexSystem</param>
        /// <param name="currentPath">Caminho Atual</param>
        /// <param name="destPath">Caminho Destino</param>
        /// <param name="ownerId">Carteira do Usuário</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="isToOtherUser">Se o dono é outro usuario ou não</param>
        /// <param name="received">Se é um recebido ou não</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="url">Endereço do sistema</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <param name="connection">Conexão com o banco de dados</param>
        /// <param name="receivedToMyDoc"></param>
        private void MoveToDirectory(long[] indexId, string currentPath, string destPath, int ownerId, string applicationCode, bool isToOtherUser, bool received,
            UserLoggedEntity user, string url, CommonLogInformation commonLogInformation, IFenbetoConnection connection, bool receivedToMyDoc)
        {
            // Moves each record. A file record is moved by id. A folder record first moves its
            // children recursively, then moves itself by path. The whole batch shares one
            // connection and transaction.
            bool createConn = connection == null;
            if (createConn)
                connection = _connectionHelper.FenbetoConnection;
            try
            {
                if (createConn)
                {
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                List<long> sendToIndex = new List<long>();
                foreach (long index in indexId)
                {
                    DataTable dt = GetIndexInfo(index, ownerId, applicationCode, connection);
                    // The flag named file is true when FILENAME is DBNull. Such records take the
                    // folder branch below.
                    bool file = dt.Rows[0]["FILENAME"] == DBNull.Value;
                    string indexPath = dt.Rows[0]["IND_PATH"].ToString().TrimEnd('\\');

                    #region "Verifica de "
                    // CheckPaths returns false only for equal paths. The StartsWith test catches a
                    // destination inside the folder. The trailing backslashes keep A\BC from
                    // matching A\B: "A\\BC\\" does not start with "A\\B\\", while "A\\B\\C\\" does
                    // and throws SamePath.
                    if ((!CheckPaths(indexPath, destPath) || (file && (destPath + "\\").StartsWith(indexPath + "\\", StringComparison.CurrentCultureIgnoreCase))) && !receivedToMyDoc)
                    {
                        throw new FenbetoCustomException("SamePath", "O caminho de destino não pode ser dentro da pasta de origem.");
                    }
                    #endregion

                    // Every occurrence of currentPath in indexPath is replaced. The folder branch
                    // recomputes newPath from destPath and the folder name anyway.
                    string newPath = string.IsNullOrEmpty(currentPath) ? destPath :
                        indexPath.Replace(currentPath, destPath);

                    #region "Verifica se é sub-pasta"
                    if (!file)
                    {
                        IndexFieldDataCollection idxImgFld = CreateFieldDataCollection(destPath);

                        #region "Move"
                        // File records move to destPath as a whole, with destPath split into level
                        // fields. The file keeps its own id.
                        _dataAccess.MoveToFile(index, idxImgFld, ownerId, applicationCode, connection);
                        #endregion

                        if (user != null)
                        {
                            // The log type follows the record's RECIVED flag. The XML joins each
                            // path and the file name with a backslash only when the path is
                            // non-empty, so an empty currentPath with x.pdf gives x.pdf.
                            _indexLogBiz.Insert(index, ExtendsHelper.ToBoolean(dt.Rows[0]["RECIVED"].ToString(), false) ? LogTypes.ReceivedMoveMyDoc : LogTypes.MoveMyDocuments, user.Id, url,
                                _indexLogXmlHelper.GenerateMoveXml(currentPath + (string.IsNullOrEmpty(currentPath) ? string.Empty : "\\") + dt.Rows[0]["FILENAME"],
                                destPath + (string.IsNullOrEmpty(destPath) ? string.Empty : "\\") + dt.Rows[0]["FILENAME"], ExtendsHelper.ToBoolean(dt.Rows[0]["RECIVED"].ToString(), false)),
                                user.PoolCode, user, commonLogInformation, connection);
                        }
                    }
                    else
                    {
                        // Takes the last path segment: A\B\C gives C, and a single-level C stays
                        // C.
                        string folderName = indexPath.LastIndexOf('\\') == -1 ? indexPath : indexPath.Substring(indexPath.LastIndexOf('\\') + 1, indexPath.Length - indexPath.LastIndexOf('\\') - 1);
                        // With destPath X and folder C the new path is X\C. With an empty destPath
                        // it is just C.
                        newPath = destPath + (string.IsNullOrEmpty(destPath) ? string.Empty : "\\") + folderName.TrimStart('\\');

                        // The number of segments is compared with NumberLevelsPool. With a limit
                        // of 5, A\B\C\D\E\F has 6 segments and is refused.
                        if (newPath.Split('\\').Length > ExtendsHelper.ToInt(ConfigurationManager.AppSettings["NumberLevelsPool"]))
                        {
                            throw new FenbetoCustomException("NumberLevelsPoolExceeded", "Caminho informado excede o limite de " + ExtendsHelper.ToInt(ConfigurationManager.AppSettings["NumberLevelsPool"]) + " subpastas.");
                        }

                        // Refuses the move when a non-received folder with the same path already
                        // exists at the destination.
                        if (CheckLevelExists(newPath, applicationCode, ownerId, false, connection))
                        {
                            throw new FenbetoCustomException("FolderExist", "Pasta já existente no diretório de destino.");
                        }

                        // Lists the folder's contents at currentPath\folderName and moves each
                        // entry into destPath\folderName on the shared connection before the
                        // folder itself moves.
                        foreach (DataRow row in GetFolder(currentPath + (string.IsNullOrEmpty(currentPath) ? string.Empty : "\\") + folderName, applicationCode, ownerId, received, connection).Rows)
                        {
                            // The level column holding the moved folder's name is one deeper than
                            // currentPath. For currentPath A and folder A\B this is
                            // DirectoryLevel_02. The child therefore recurses with currentPath A\B
                            // and destination X\B.
                            int numberlevel = string.IsNullOrEmpty(currentPath) ? 1 : currentPath.Split('\\').Length + 1;
                            string levelName = string.Format("DirectoryLevel_{0}", numberlevel.ToString("00"));
                            MoveToDirectory(new long[] { ExtendsHelper.ToLong(row["IND_ID"].ToString()) },
                                currentPath + (string.IsNullOrEmpty(currentPath) ? string.Empty : "\\") + row[levelName].ToString(),
                                (string.IsNullOrEmpty(destPath) ? destPath : destPath + "\\") + folderName,
                                ownerId, applicationCode, isToOtherUser, received, user, url, commonLogInformation, connection, receivedToMyDoc);
                        }

                        IndexFieldDataCollection idxImgFld = CreateFieldDataCollection(newPath);

                        #region "Move"
                        // Moves the folder by its old path string to the new level fields, passing
                        // isToOtherUser and received to the data access layer.
                        _dataAccess.MoveToFolder(indexPath, idxImgFld, ownerId, applicationCode, isToOtherUser, received, connection);
                        #endregion

                        #region "Log"
                        // No log is written when received is true, so SetNewOwner and
                        // MoveToMyDocuments moves leave no folder move entry here. The log uses
                        // ownerId and applicationCode, while the file branch uses user.Id and
                        // PoolCode.
                        if (!received)
                        {
                            _indexLogBiz.Insert(index, ExtendsHelper.ToBoolean(dt.Rows[0]["RECIVED"].ToString(), false) ? LogTypes.ReceivedMoveFolder : LogTypes.MoveFolder, ownerId, url,
                                _indexLogXmlHelper.GenerateMoveXml(indexPath, newPath, ExtendsHelper.ToBoolean(dt.Rows[0]["RECIVED"].ToString(), false)), applicationCode, user, commonLogInformation, connection);
                        }
                        #endregion
                    }
                    #endregion
                }

                if (createConn)
                    connection.CommitTransaction();
            }
            catch (FenbetoCustomException sce)
            {
                if (createConn)
                    connection.RollbackTransaction();

                throw new FenbetoCustomException(sce.Code, sce.Message);
            }
            finally
            {
                if (createConn)
                    connection.Close();
            }
        }

        /// <summary>
        /// Verifica se o caminho de destino não for dentro do caminho de origem
        /// </summary>
        /// <param name="indexPath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        private bool CheckPaths(string indexPath, string destPath)
        {
            // Returns false for case-insensitively equal paths. Every other pair returns true: the
            // first loop marks a shorter or different destination, and the second loop marks a
            // longer one.
            if (indexPath.Equals(destPath, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            bool entered = false;

            // Splitting on backslashes compares whole segments, so A\B and A\BC differ at the
            // second segment rather than by prefix.
            var indexPathSplit = indexPath.Split('\\');
            var destPathSplit = destPath.Split('\\');

            for (int i = 0; i < indexPathSplit.Length; i++)
            {
                if (i >= destPathSplit.Length)
                {
                    entered = true;
                    break;
                }

                if (!indexPathSplit[i].Equals(destPathSplit[i], StringComparison.CurrentCultureIgnoreCase))
                {
                    entered = true;
                    break;
                }
            }

            if (entered)
                return entered;

            // Reached only when the destination has every segment of indexPath as its prefix. A
            // longer destination, such as A\B\C against A\B, returns true here.
            for (int i = 0; i < destPathSplit.Length; i++)
            {
                if (i >= indexPathSplit.Length)
                {
                    entered = true;
                    break;
                }

                if (!destPathSplit[i].Equals(indexPathSplit[i], StringComparison.CurrentCultureIgnoreCase))
                {
                    entered = true;
                    break;
                }
            }

            return entered;
        }

        /// <summary>
        /// Copia um arquivo do MyDocuments
        /// </summary>
        /// <param name="indexId">ID do registro do IndexSystem</param>
        /// <param name="currentPath">Caminho Atual</param>
        /// <param name="destPath">Caminho Destino</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="machine">Nome da máquina local</param>
        /// <param name="url">Endereço do sistema</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        public void CopyToDirectory(long[] indexId, string currentPath, string destPath,
            UserLoggedEntity user, string machine, string url, CommonLogInformation commonLogInformation)
        {
            // Adds a null connection, so the copy runs in its own transaction.
            CopyToDirectory(indexId, currentPath, destPath, user, machine, url, commonLogInformation, null);
        }

        /// <summary>
        /// Copia um arquivo do MyDocuments
        /// </summary>
        /// <param name="indexId">ID do registro do IndexSystem</param>
        /// <param name="currentPath">Caminho Atual</param>
        /// <param name="destPath">Caminho Destino</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="machine">Nome da máquina local</param>
        /// <param name="url">Endereço do sistema</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <param name="connection">Conexão com o banco de dados</param>
        private void CopyToDirectory(long[] indexId, string currentPath, string destPath,
            UserLoggedEntity user, string machine, string url, CommonLogInformation commonLogInformation, IFenbetoConnection connection)
        {
            // Copies each record. A file record is added again under destPath from its stored
            // physical file. A folder copies its children recursively and then creates its own
            // path. The user's id and PoolCode stand in as owner and application.
            bool createConn = connection == null;
            if (createConn)
                connection = _connectionHelper.FenbetoConnection;

            try
            {
                if (createConn)
                {
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                foreach (long index in indexId)
                {
                    // The record is read with user.Id as owner and PoolCode as the application.
                    // Only the user's own pool records can be copied.
                    DataTable dt = GetIndexInfo(index, user.Id, user.PoolCode, connection);
                    bool file = dt.Rows[0]["FILENAME"] == DBNull.Value;
                    string indexPath = dt.Rows[0]["IND_PATH"].ToString().TrimEnd('\\');
                    string observation = dt.Rows[0]["OBSERVATION"].ToString();

                    string newPath = string.IsNullOrEmpty(currentPath) ? destPath :
                        indexPath.Replace(currentPath, destPath);

                    if (!file)
                    {
                        IndexFieldDataCollection idxImgFld = CreateFieldDataCollection(destPath);

                        IndexFileCollection fileColl = null;
                        // Reads the index's files on the shared connection, using PoolId.Value as
                        // the application id. Only the first file of the collection is copied.
                        fileColl = _indexFileBiz.GetByIndex(fileColl, index, user.PoolId.Value, user.PoolCode, ResultType.Loaded, connection);

                        if (fileColl.Count != 0)
                        {
                            #region "Salva o arquivo no MyDocuments"
                            IndexFileEntity indexFile = (IndexFileEntity)fileColl[0];
                            // AddFile also creates destPath through CreateFullPath with owner
                            // user.Id, so the copied folders are not received ones. removeSource
                            // is false, which leaves the original stored file untouched.
                            AddFile(destPath, observation, user.PoolId.Value, user.PoolCode, user.Id, machine,
                                Path.Combine(indexFile.Storage(_storageBiz).ParentPath, indexFile.ChildPath), dt.Rows[0]["FILENAME"].ToString(),
                                ExtendsHelper.ToLong(dt.Rows[0]["IDXIMG_FILESIZE"].ToString()), IndexSources.MyDocumentEletronicSource, user,
                                false, commonLogInformation, connection);
                            #endregion

                            #region "Log"
                            if (user != null)
                            {
                                // The copy is logged against the source index, with
                                // destPath\FILENAME in the XML.
                                _indexLogBiz.Insert(index, LogTypes.CopyToDirectoryMyDocs, user.Id, url,
                                    _indexLogXmlHelper.GenerateMyDocumentCopy(destPath + "\\" + dt.Rows[0]["FILENAME"]),
                                    user.PoolCode, user, commonLogInformation, connection);
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        string folderName = indexPath.LastIndexOf('\\') == -1 ? indexPath : indexPath.Substring(indexPath.LastIndexOf('\\') + 1, indexPath.Length - indexPath.LastIndexOf('\\') - 1);
                        newPath = destPath + (string.IsNullOrEmpty(destPath) ? string.Empty : "\\") + folderName.TrimStart('\\');

                        // The level check runs before any child is copied. A path that is too deep
                        // throws NumberLevelsPoolExceeded with no writes for this folder.
                        if (newPath.Split('\\').Length > ExtendsHelper.ToInt(ConfigurationManager.AppSettings["NumberLevelsPool"]))
                        {
                            throw new FenbetoCustomException("NumberLevelsPoolExceeded", "Caminho informado excede o limite de " + ExtendsHelper.ToInt(ConfigurationManager.AppSettings["NumberLevelsPool"]) + " subpastas.");
                        }

                        if (CheckLevelExists(newPath, user.PoolCode, user.Id, false, connection))
                        {
                            throw new FenbetoCustomException("FolderExist", "Pasta já existente no diretório de destino.");
                        }

                        // Lists non-deleted entries under the folder, with recived passed as null
                        // and the last flag false, on the shared connection. Each entry then
                        // recurses into destPath\folderName.
                        DataTable levelRows = _dataAccess.Get(CreateFieldDataCollection(currentPath +
                                (string.IsNullOrEmpty(currentPath) ? string.Empty : "\\") + folderName), user.PoolCode, user.Id, false, null, false, connection);
                        foreach (DataRow row in levelRows.Rows)
                        {
                            int numberlevel = string.IsNullOrEmpty(currentPath) ? 1 : currentPath.Split('\\').Length + 1;
                            string levelName = string.Format("DirectoryLevel_{0}", numberlevel.ToString("00"));
                            CopyToDirectory(new long[] { ExtendsHelper.ToLong(row["IND_ID"].ToString()) },
                                currentPath + (string.IsNullOrEmpty(currentPath) ? string.Empty : "\\") + row[levelName].ToString(),
                                (string.IsNullOrEmpty(destPath) ? destPath : destPath + "\\") + folderName,
                                user, machine, url, commonLogInformation, connection);
                        }

                        // Child files already create this path through AddFile. This call also
                        // creates it for a folder with no files, as a non-received folder owned by
                        // the user.
                        CreateFullPath(newPath, string.Empty, (int)user.PoolId, user.PoolCode, user, user.Id, user.Id, machine, false, commonLogInformation, connection);

                        #region "Log"
                        if (user != null)
                        {
                            // Folder copy logs carry only destPath in their XML, without the
                            // folder name.
                            _indexLogBiz.Insert(index, LogTypes.CopyToDirectoryMyDocs, user.Id, url,
                                _indexLogXmlHelper.GenerateMyDocumentCopy(destPath), user.PoolCode, user, commonLogInformation, connection);
                        }
                        #endregion
                    }
                }

                if (createConn)
                    connection.CommitTransaction();
            }
            catch (FenbetoCustomException sce)
            {
                if (createConn)
                    connection.RollbackTransaction();

                throw new FenbetoCustomException(sce.Code, sce.Message);
            }
            finally
            {
                if (createConn)
                    connection.Close();
            }
        }

        /// <summary>
        /// Delete Folder
        /// </summary>
        public void DeleteFolder(long[] indexList, int ownerId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation)
        {
            // Deletes each folder by its path inside one transaction and logs every record the
            // data access layer reports as removed.
            var conn = _connectionHelper.FenbetoConnection;
            try
            {
                DataTable dt = null;
                // An empty list opens no transaction and commits nothing. The loop does no work.
                if (indexList.Length > 0)
                {
                    conn.Open();
                    conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                for (int i = 0; i < indexList.Length; i++)
                {
                    dt = GetIndexInfo(indexList[i], ownerId, applicationCode, conn);
                    // Ids with no matching row, or with an empty IND_PATH, are skipped quietly
                    // instead of failing.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        string path = dt.Rows[0]["IND_PATH"].ToString();
                        bool recived = ExtendsHelper.ToBoolean(dt.Rows[0]["RECIVED"].ToString(), false);
                        if (!string.IsNullOrEmpty(path))
                        {
                            // The RECIVED flag read from the record decides which folder tree is
                            // deleted. The returned table lists the IND_ID of each affected
                            // record.
                            var logTable = _dataAccess.DeleteFolder(path, ownerId, applicationCode, recived, conn);

                            if (logTable != null && logTable.Rows.Count > 0)
                            {
                                var logs = logTable.Rows;

                                foreach (DataRow row in logs)
                                {
                                    // Writes one RemovalFileLogic log per affected record, with
                                    // ownerId as the acting user.
                                    _indexLogBiz.Insert(ExtendsHelper.ToLong(row["IND_ID"].ToString()), LogTypes.RemovalFileLogic, ownerId, string.Empty, string.Empty, applicationCode, user,
                                        commonLogInformation, conn);
                                }
                            }
                        }
                    }
                }

                if (indexList.Length > 0)
                    conn.CommitTransaction();
            }
            catch (Exception exc)
            {
                conn.RollbackTransaction();
                // Every exception, custom or not, becomes FenbetoCustomException with code
                // NotSpecified and only the original message.
                throw new FenbetoCustomException("NotSpecified", exc.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Rename items of the application.
        /// </summary>
        /// <param name="applicationCode">Application of the items.</param>
        /// <param name="indexId">Id of the item of index file when an file is renamed.</param>
        /// <param name="fileId">Id of the item of index directory when an file is renamed.</param>
        /// <param name="ownerId">Pool of the files or folders.</param>
        /// <param name="oldAlias">Last name of the item.</param>
        /// <param name="newAlias">New name of the item.</param>
        /// <param name="isFile">Boolean wich files and folders is renamed.</param>
        /// <param name="directoryLevelReplace">Index of the level.</param>
        /// <param name="assumeUserId">Id of the user that is assuming.</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        public void Rename(string applicationCode, long indexId, long fileId, int ownerId, string oldAlias,
            string newAlias, bool isFile, int directoryLevelReplace, int? assumeUserId, CommonLogInformation commonLogInformation)
        {
            // Opens no connection here: a file goes to UpdateFileAlias by index and file id, and a
            // folder goes to UpdateDirectoryLevel by level.
            try
            {
                if (isFile)
                {
                    _indexFileBiz.UpdateFileAlias(indexId, fileId, applicationCode, oldAlias, newAlias, commonLogInformation);
                }
                else
                {
                    // The level number is written with two digits after the pDirectoryLevel_
                    // prefix, so level 3 becomes pDirectoryLevel_03. The numbering is 1-based,
                    // like the DirectoryLevel fields built by CreateFieldDataCollection.
                    _dataAccess.UpdateDirectoryLevel(applicationCode, indexId, ownerId, "pDirectoryLevel_" + directoryLevelReplace.ToString("00"), oldAlias, newAlias, assumeUserId, commonLogInformation);
                }
            }
            catch (FenbetoCustomException sce)
            {
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }
        }

        /// <summary>
        /// Seta o novo dono do arquivo pra manda pra ARQUIVO DE outro usuario
        /// </summary>
        /// <param name="indexesIds">Lista de IndexId</param>
        /// <param name="newOwnerId">ID do novo dono do arquivo/pasta</param>
        /// <param name="ownerId">Atual dono do arquivo/pasta</param>
        /// <param name="applicationCode">Código do documentos da aplicação</param>
        /// <param name="user">Objeto com dados do usuario</param>
        /// <param name="url">Endereço do sistema</param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        public void SetNewOwner(long[] indexesIds, int newOwnerId, int ownerId, string applicationCode, UserLoggedEntity user, string url, CommonLogInformation commonLogInformation)
        {
            // Hands each record to newOwnerId within one transaction. A folder is reassigned by
            // path and then moved to the root of the new owner's received area. A file gets a
            // sender line in its observation and a new owner by id.
            var conn = _connectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);

                foreach (long indexId in indexesIds)
                {
                    // The record is read under the current owner. For folders this must come
                    // before SetOwner changes the owner.
                    DataTable dt = GetIndexInfo(indexId, (int)ownerId, applicationCode, conn);
                    bool file = dt.Rows[0]["FILENAME"] == DBNull.Value;
                    string indexPath = dt.Rows[0]["IND_PATH"].ToString().TrimEnd('\\');
                    UserEntity newOwner = null;
                    // The new owner is loaded only to build the log XML. The same user is fetched
                    // again on every iteration.
                    newOwner = _userBiz.Get(newOwner, newOwnerId, null, null);

                    if (file)
                    {
                        // A folder with the same path already in the new owner's received area
                        // stops the transfer with FolderExist.
                        if (CheckLevelExists(indexPath, applicationCode, newOwnerId, true, conn))
                        {
                            throw new FenbetoCustomException("FolderExist", "Pasta já existente no diretório de destino.");
                        }

                        // The sender line "Arquivo enviado por: name" followed by CRLF goes with
                        // the reassignment by path.
                        _dataAccess.SetOwner(indexPath, string.Format("Arquivo enviado por: {0}\r\n", user.Name), ownerId, newOwnerId, applicationCode, conn);

                        _indexLogBiz.Insert(indexId, ExtendsHelper.ToBoolean(dt.Rows[0]["RECIVED"].ToString(), false) ? LogTypes.ReceivedMoveFolder : LogTypes.MoveFolderToUserMyDocs,
                            user.Id, url, _indexLogXmlHelper.GenerateMoveToUserXml(indexPath, user, newOwner, file), user.PoolCode, user, commonLogInformation, conn);

                        // Takes the parent path: A\B gives A, and a single-level B gives an empty
                        // string.
                        int lastIndex = indexPath.LastIndexOf('\\') == -1 ? 0 : indexPath.LastIndexOf('\\');
                        string currentPath = indexPath.Substring(0, lastIndex);

                        // Runs after SetOwner, so the nested GetIndexInfo finds the record under
                        // newOwnerId. The destination is empty, and received is true, which skips
                        // the folder move log. For A\B this places the folder at B.
                        MoveToDirectory(new long[] { indexId }, currentPath, string.Empty, newOwnerId, applicationCode, true, true, user, url, commonLogInformation, conn);
                    }
                    else
                    {
                        // The sender line comes before the existing observation. The new text is
                        // saved first, under the current user, before ownership moves.
                        _dataAccess.UpdateObservation(indexId, string.Format("Arquivo enviado por: {0}\r\n{1}", user.Name, dt.Rows[0]["OBSERVATION"]), user.Id, user.PoolCode, conn);
                        _dataAccess.SetOwner(indexId, user.Id, newOwnerId, applicationCode, conn);

                        _indexLogBiz.Insert(indexId, LogTypes.MoveFileToUserMyDocs, user.Id, url,
                            _indexLogXmlHelper.GenerateMoveToUserXml(dt.Rows[0]["FILENAME"].ToString(), user, newOwner, file), user.PoolCode, user, commonLogInformation, conn);
                    }
                }
                conn.CommitTransaction();
            }
            catch (FenbetoCustomException sce)
            {
                conn.RollbackTransaction();
                throw new FenbetoCustomException(string.IsNullOrEmpty(sce.Code) ? "NotSpecified" : sce.Code, sce.Message);
            }
            finally
            {
                conn.Close();
            }

        }

        /// <summary>
        /// Copia o arquivo para um usuario
        /// </summary>
        /// <param name="indexesIds"></param>
        /// <param name="user"></param>
        /// <param name="newOwnerId"></param>
        /// <param name="newOwnerName"></param>
        /// <param name="machine"></param>
        /// <param name="url"></param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        public void CopyToNewOwner(long[] indexesIds, UserLoggedEntity user, int newOwnerId, string newOwnerName, string machine, string url, CommonLogInformation commonLogInformation)
        {
            // Copies each record to the root of newOwnerId's area in one transaction. The record's
            // parent path is passed as the current path.
            var conn = _connectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);

                foreach (long indexId in indexesIds)
                {
                    DataTable dt = GetIndexInfo(indexId, user.Id, user.PoolCode, conn);

                    bool file = dt.Rows[0]["FILENAME"] == DBNull.Value;
                    string indexPath = dt.Rows[0]["IND_PATH"].ToString().TrimEnd('\\');
                    // Parent path of the record. For A\B\C, lastIndex is 3 and name is A\B. With
                    // no backslash, name is empty.
                    int lastIndex = indexPath.LastIndexOf('\\') == -1 ? 0 : indexPath.LastIndexOf('\\');
                    string name = indexPath.Substring(0, lastIndex);

                    // An empty destination puts the copy at the new owner's root, and the shared
                    // connection keeps every nested copy in this transaction.
                    CopyDirectoryToUser(new long[] { indexId }, name, string.Empty, user, newOwnerId,
                        newOwnerName, machine, url, commonLogInformation, conn);
                }
                conn.CommitTransaction();
            }
            catch (FenbetoCustomException sce)
            {
                conn.RollbackTransaction();
                throw new FenbetoCustomException(string.IsNullOrEmpty(sce.Code) ? "NotSpecified" : sce.Code, sce.Message);
            }
            finally
            {
                conn.Close();
            }

        }

        /// <summary>
        /// Copia a pasta para um usuario
        /// </summary>
        /// <param name="indexId">ID do registro do IndexSystem</param>
        /// <param name="currentPath">Caminho Atual</param>
        /// <param name="destPath">Caminho Destino</param>
        /// <param name="user"></param>
        /// <param name="newOwnerId"></param>
        /// <param name="newOwnerName"></param>
        /// <param name="machine"></param>
        /// <param name="url"></param>
        /// <param name="commonLogInformation">Dados comuns para salvar o log.</param>
        /// <param name="connection"></param>
        private void CopyDirectoryToUser(long[] indexId, string currentPath, string destPath,
            UserLoggedEntity user, int newOwnerId, string newOwnerName, string machine, string url, CommonLogInformation commonLogInformation, IFenbetoConnection connection)
        {
            // Like CopyToDirectory, but the target owner is newOwnerId and observations are
            // prefixed with the sender. Files are read directly through _indexFileDataAccess on
            // the same connection.
            bool createConn = connection == null;
            if (createConn)
                connection = _connectionHelper.FenbetoConnection;

            try
            {
                if (createConn)
                {
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                foreach (long index in indexId)
                {
                    DataTable dt = GetIndexInfo(index, user.Id, user.PoolCode, connection);
                    bool file = dt.Rows[0]["FILENAME"] == DBNull.Value;
                    string indexPath = dt.Rows[0]["IND_PATH"].ToString().TrimEnd('\\');
                    string observation = dt.Rows[0]["OBSERVATION"].ToString();

                    string newPath = string.IsNullOrEmpty(currentPath) ? destPath :
                        indexPath.Replace(currentPath, destPath);

                    if (!file)
                    {
                        CreateFieldDataCollection(newPath);

                        IndexFileCollection fileColl = null;
                        // Reads the index's files through the data access layer on this connection
                        // and binds them in Loaded form. The total count from the out parameter is
                        // not used.
                        fileColl = _indexFileBiz.BindCollection(_indexFileDataAccess.Get(null, index, null, user.PoolCode, ResultType.Loaded, false, out int? total, connection), ResultType.Loaded);

                        if (fileColl.Count != 0)
                        {
                            IndexFileEntity indexFile = (IndexFileEntity)fileColl[0];

                            // Example: sender Ana and observation "x" give "Arquivo enviado por:
                            // Ana", then CRLF, then "x".
                            string obs = "Arquivo enviado por: " + user.Name + "\r\n" + observation;
                            // When newOwnerId differs from user.Id, AddFile's CreateFullPath puts
                            // the file into received folders. A copy to oneself lands in regular
                            // folders. Storage is resolved on the shared connection.
                            AddFile(destPath, obs, (int)user.PoolId, user.PoolCode, newOwnerId, machine,
                                Path.Combine(indexFile.Storage(connection, _storageBiz).ParentPath, indexFile.ChildPath), dt.Rows[0]["FILENAME"].ToString(),
                                ExtendsHelper.ToLong(dt.Rows[0]["IDXIMG_FILESIZE"].ToString()), IndexSources.MyDocumentEletronicSource, user, false, commonLogInformation, connection);

                            #region "Log"
                            if (user != null)
                            {
                                _indexLogBiz.Insert(index, LogTypes.CopyToUserMyDocs, user.Id, url,
                                    _indexLogXmlHelper.GenerateMyDocumentCopy(newOwnerName), user.PoolCode, user, commonLogInformation, connection);
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        string folderName = indexPath.LastIndexOf('\\') == -1 ? indexPath : indexPath.Substring(indexPath.LastIndexOf('\\') + 1, indexPath.Length - indexPath.LastIndexOf('\\') - 1);
                        newPath = destPath + (string.IsNullOrEmpty(destPath) ? string.Empty : "\\") + folderName.TrimStart('\\');

                        // Checks the new owner's received area, because that is where
                        // CreateFullPath below creates the folder.
                        if (CheckLevelExists(newPath, user.PoolCode, newOwnerId, true, connection))
                        {
                            throw new FenbetoCustomException("FolderExist", "Pasta já existente no diretório de destino.");
                        }

                        // Lists the sender's entries under the folder and copies each into
                        // destPath\folderName for the new owner before this folder's own path is
                        // created.
                        DataTable levelRows = _dataAccess.Get(CreateFieldDataCollection(currentPath +
                                (string.IsNullOrEmpty(currentPath) ? string.Empty : "\\") + folderName), user.PoolCode, user.Id, false, null, false, connection);
                        foreach (DataRow row in levelRows.Rows)
                        {
                            int numberlevel = string.IsNullOrEmpty(currentPath) ? 1 : currentPath.Split('\\').Length + 1;
                            string levelName = string.Format("DirectoryLevel_{0}", numberlevel.ToString("00"));
                            CopyDirectoryToUser(new long[] { ExtendsHelper.ToLong(row["IND_ID"].ToString()) },
                                currentPath + (string.IsNullOrEmpty(currentPath) ? string.Empty : "\\") + row[levelName].ToString(),
                                (string.IsNullOrEmpty(destPath) ? destPath : destPath + "\\") + folderName,
                                user, newOwnerId, newOwnerName, machine, url, commonLogInformation, connection);
                        }

                        // This check runs after the children are copied. A path that is too deep
                        // throws NotSpecified, and the children's writes are undone only by the
                        // enclosing transaction's rollback.
                        if (newPath.Split('\\').Length > ExtendsHelper.ToInt(ConfigurationManager.AppSettings["NumberLevelsPool"]))
                        {
                            throw new FenbetoCustomException("NotSpecified", "Caminho informado excede o limite de " + ExtendsHelper.ToInt(ConfigurationManager.AppSettings["NumberLevelsPool"]) + " subpastas.");
                        }

                        // Creates the folder chain as received folders owned by newOwnerId, with
                        // the sender line before the original observation.
                        CreateFullPath(newPath, "Arquivo enviado por: " + user.Name + "\r\n" + observation, (int)user.PoolId, user.PoolCode, user, user.Id, newOwnerId, machine, true, commonLogInformation, connection);

                        #region "Log"
                        if (user != null)
                        {
                            _indexLogBiz.Insert(index, LogTypes.CopyToUserMyDocs, user.Id, url,
                                _indexLogXmlHelper.GenerateMyDocumentCopy(newOwnerName), user.PoolCode, user, commonLogInformation, connection);
                        }
                        #endregion
                    }
                }

                if (createConn)
                    connection.CommitTransaction();
            }
            catch (FenbetoCustomException sce)
            {
                if (createConn)
                    connection.RollbackTransaction();

                throw new FenbetoCustomException(string.IsNullOrEmpty(sce.Code) ? "NotSpecified" : sce.Code, sce.Message);
            }
            finally
            {
                if (createConn)
                    connection.Close();
            }
        }

        /// <summary>
        /// Atualiza a observação em todos arquivos dentro da pasta
        /// </summary>
        public void UpdateObservation(long[] indexesIds, string observation, UserLoggedEntity user)
        {
            // Writes the same observation text to each given index id in one transaction, under
            // the user's id and PoolCode, without a log entry.
            var conn = this._connectionHelper.FenbetoConnection;
            try
            {
                conn.Open();
                conn.BeginTransaction(IsolationLevel.ReadCommitted);
                foreach (long indexId in indexesIds)
                {
                    this._dataAccess.UpdateObservation(indexId, observation, user.Id, user.PoolCode, conn);
                }
                conn.CommitTransaction();
            }
            catch (FenbetoCustomException sce)
            {
                conn.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", sce.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        #endregion

        /// <summary>
        /// Builds exactly maxLevels fields named DirectoryLevel_01 onward from a backslash path.
        /// With 5 levels, A\B gives A and B followed by three nulls, and an empty path gives five
        /// nulls.
        /// </summary>
        private IndexFieldDataCollection CreateFieldDataCollection(string path)
        {
            IndexFieldDataCollection Columns = new IndexFieldDataCollection();
            // When NumberLevelsPool is unset or empty, 5 levels are used. Other methods read the
            // same setting without that fallback.
            int maxLevels = string.IsNullOrEmpty(ConfigurationManager.AppSettings["NumberLevelsPool"]) ?
                5 : ExtendsHelper.ToInt(ConfigurationManager.AppSettings["NumberLevelsPool"]);
            string[] levels = null;
            if (!string.IsNullOrEmpty(path))
            {
                levels = path.Split('\\');
            }

            // Segments beyond maxLevels are dropped without error. With a limit of 5, a 7-segment
            // path keeps only the first five.
            for (int i = 0; i < maxLevels; i++)
            {
                if (levels != null && i < levels.Length)
                {
                    // An empty segment, as between two adjacent backslashes in A\\B, becomes null.
                    // It is never stored as an empty string.
                    Columns.Add("DirectoryLevel_" + (i + 1).ToString("00"), string.IsNullOrEmpty(levels[i]) ? null : levels[i]);
                }
                else
                {
                    Columns.Add("DirectoryLevel_" + (i + 1).ToString("00"), null);
                }
            }

            return Columns;
        }
    }
}
