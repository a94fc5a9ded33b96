using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using  Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Security.Criptography;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    /// <summary>
    /// Data access for index files. Every call goes through Execute with "p_IndexFile" and a
    /// procedure name; names built from "{0}" are per application, taking applicationCode. Methods
    /// taking an IFenbetoConnection follow one rule. When it is null, they open their own
    /// connection and transaction, then commit or roll back and close it themselves. When it is
    /// given, they only execute on it and leave the transaction and closing to the caller.
    /// </summary>
    public class IndexFileDataAccess : BaseDataAccess, IIndexFileDataAccess
    {
        private readonly IIndexLogDataAccess _logDataAccess;
        private readonly IIndexContentData _indexContentData;
        private readonly IIndexLogXmlHelper _indexLogXmlHelper;

        public IndexFileDataAccess(
            IConnectionHelper connectionHelper,
            IIndexContentData indexContentData,
            IIndexLogDataAccess logDataAccess, 
            IIndexLogXmlHelper indexLogXmlHelper
            ) : base(connectionHelper)
        {
            _indexContentData = indexContentData;
            _logDataAccess = logDataAccess;
            _indexLogXmlHelper = indexLogXmlHelper;
        }
        
        /// <summary>
        /// Carrega IndexFiles dos Index
        /// </summary>
        /// <param name="id">Identificador do Idx_File</param>
        /// <param name="indexId">Identificador do Index para carregar Index_Files</param>
        /// <param name="filter">Filtro para resultado ordenado</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="type">Tipo de Resultado</param>
        /// <param name="showDeleted">Exibir recupera??o de arquivos deletados</param>
        /// <param name="count">Quantidade de registros</param>
        public DataTable Get(long? id, long? indexId, Filter filter, string applicationCode, ResultType type, bool showDeleted, out int? count)
        {
            // A null connection makes the full overload open and close a connection of its own.
            return Get(id, indexId, filter, applicationCode, type, showDeleted, out count, null);
        }

        /// <summary>
        /// Carrega IndexFiles dos Index
        /// </summary>
        /// <param name="id">Identificador do Idx_File</param>
        /// <param name="indexId">Identificador do Index para carregar Index_Files</param>
        /// <param name="filter">Filtro para resultado ordenado</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="type">Tipo de Resultado</param>
        /// <param name="showDeleted">Exibir recupera??o de arquivos deletados</param>
        /// <param name="count">Quantidade de registros</param>
        /// <param name="connection">Conexão atual herdada da Execução do serviço</param>
        public DataTable Get(long? id, long? indexId, Filter filter, string applicationCode, ResultType type, bool showDeleted, out int? count, IFenbetoConnection connection)
        {
            // True when the caller passed no connection. This flag alone decides whether this
            // method opens, rolls back and closes. A connection passed in is never closed here.
            var connectionInternal = connection == null;

            DataTable result = null;
            var parameters = new ParameterCollection { 
                { "indexFileId", ParameterDirection.Input, id, DbType.Int64, false }, 
                { "indexId", ParameterDirection.Input, indexId, DbType.Int64, false }, 
                { "startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true },
                { "endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true }, 
                { "applicationCode", ParameterDirection.Input, applicationCode, DbType.String, true }, 
                { "cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false }, 
                { "deleted", ParameterDirection.Input, showDeleted, DbType.Boolean, false } 
            };
            
            // The "detailed" parameter is added only for ResultType.Detailed. For any other type
            // it is left out of the call rather than sent as false.
            if (type == ResultType.Detailed)
                parameters.Add("detailed", ParameterDirection.Input, true, DbType.Boolean, true);

            if (connectionInternal)
                connection = ConnectionHelper.FenbetoConnection;

            try
            {
                if (connectionInternal)
                {
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }
                result = connection.Execute(result, "p_IndexFile", "spGetIndexFile", parameters);

                // The total comes from TOTALRECORDS on the first row, not from Rows.Count. It is
                // whatever total the procedure reports, and with paging it need not equal the
                // number of rows returned. A null or empty result gives 0.
                count = (result?.Rows.Count > 0) ? Convert.ToInt32(result.Rows[0]["TOTALRECORDS"]) : 0;
            }
            catch (FenbetoCustomException  x)
            {
                if (connectionInternal)
                    connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", x.Message);
            }
            finally
            {
                if (connectionInternal)
                    connection.Close();
            }

            // Rows are sorted by IDXIMG_ORDER in memory, and the empty filter keeps every row.
            // With startRow/endRow only the rows of this page are sorted. The count > 0 guard is
            // needed because CopyToDataTable throws InvalidOperationException on an empty row set.
            // With a count of 0 the table is returned as it came back, possibly null.
            return count > 0 ? result.Select("", "IDXIMG_ORDER").CopyToDataTable() : result;
        }

        /// <summary>
        /// Carrega lista de IndexFiles de um Index para exportar a Ordem e Id
        /// </summary>
        /// <param name="indexId">Identificador do Index para carregar Index_Files</param>
        public DataTable GetOrderAndIdFiles(long indexId, string applicationCode) {
            DataTable result = null;
            var parameters = new ParameterCollection { 
                { "appCode", ParameterDirection.Input, applicationCode, DbType.String, true }, 
                { "indexId", ParameterDirection.Input, indexId, DbType.Int64, false } 
            };

            // Opens its own connection without a transaction and always ignores any caller's
            // connection.
            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute(result, "p_IndexFile", "spGetOrderAndIdFiles", parameters);
            connection.Close();
            return result;
        }

        /// <summary>
        /// Carrega as vers?es dos Indexfiles
        /// </summary>
        /// <param name="id">indexFileId</param>
        /// <param name="indexId">indexId</param>
        public DataTable GetFileVerionToRemove(long? id, long? indexId, string applicationCode) {
            DataTable result = null;
            var parameters = new ParameterCollection { 
                { "indexFileId", ParameterDirection.Input, id, DbType.Int64, false }, 
                { "indexId", ParameterDirection.Input, indexId, DbType.Int64, false }, 
                { "appCode", ParameterDirection.Input, applicationCode, DbType.String, true }
            };

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute(result, "p_IndexFile", "spGetVersionFilesToDelete", parameters);
            connection.Close();
            return result;
        }

        /// <summary>
        /// Deleta os Index_Files e a todos os interdependentes, se id = 0 indexId ser? utilizado
        /// </summary>
        /// <param name="id">Identificador do Documento Index</param>
        /// <param name="indexId">Identificador do Index a remover</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="permanent">Se a exclus?o sera permanente ou n?o</param>
        /// <param name="connection">Conexao atual herdada da Execucao do servico</param>
        /// <param name="fileVersionId"></param>
        public void Delete(long? id, long? indexId, List<string> fileVersionId, string applicationCode, bool permanent, IFenbetoConnection connection)
        {
            int result = 0;

            long? indexFileId = null;
            long? indexIdParam = null;

            // A null or zero id switches the delete to the whole index. Exactly one of indexFileId
            // and indexIdParam is sent with a value; the other goes as null. In that case indexId
            // must have a value, otherwise .Value throws InvalidOperationException.
            if (id == 0 || id == null)
                indexIdParam = indexId.Value;
            else
                indexFileId = id;

            var parameters = new ParameterCollection();
            parameters.Clear();

            parameters.Add("indexFileId", ParameterDirection.Input, indexFileId, DbType.Int64, true);
            parameters.Add("indexId", ParameterDirection.Input, indexIdParam, DbType.Int64, true);
            parameters.Add("permanent", ParameterDirection.Input, permanent, DbType.Boolean, false);
            parameters.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, false);
            // Version ids travel as one comma-separated string; for example, ["12", "15"] becomes
            // "12,15". The parameter is left out when the list is null or empty.
            if (fileVersionId != null && fileVersionId.Count > 0)
                parameters.Add("sListFileVersionIds", ParameterDirection.Input, string.Join(",", fileVersionId.ToArray()), DbType.String, false);

            // This runs only on the caller's connection, which must already be open. The method
            // neither begins, commits nor closes anything, and a null connection throws
            // NullReferenceException here.
            result = connection.Execute(result, "p_IndexFile", "spDel_IdxFile", parameters);

        }
        
        /// <summary>
        /// Reordena os Index_Files restantes apos a exclusao
        /// </summary>
        /// <param name="indexId">Identificador do Index a reordenar</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="connection">Conexao atual herdada da Execucao do servico</param>
        public void ReOrderAfterDelete(long indexId, string applicationCode, IFenbetoConnection connection)
        {
            int result = 0;
            var parameters = new ParameterCollection();

            int? count;
            // Reads every file of the index, deleted ones included, on the caller's connection, so
            // Get opens and closes nothing itself. Get returns the rows sorted by IDXIMG_ORDER,
            // and that is the sequence the new numbers follow.
            var arquivos = Get(null, indexId, null, applicationCode, ResultType.Simple, true, out count, connection);
            // Orders are rewritten as 1..n in that sequence, closing the gaps: remaining orders 1,
            // 3, 7 become 1, 2, 3.
            int orden = 1;
            foreach (DataRow arquivo in arquivos.Rows)
            {
                parameters.Clear();
                parameters.Add("@indexFileId", ParameterDirection.Input, arquivo["IDXIMG_ID"].ToString(), DbType.Int64, false);
                // Position is sent as DBNull, and the explicit @indexFileOrder carries the new
                // number.
                parameters.Add("@position", ParameterDirection.Input, DBNull.Value, DbType.Int64, false);
                parameters.Add("@indexFileOrder", ParameterDirection.Input, orden, DbType.Int32, false);
                parameters.Add("@appCode", ParameterDirection.Input, applicationCode, DbType.String, false);

                result = connection.Execute(result, "p_IndexFile", "spReOrder_Index", parameters);

                orden++;
            }
        }

        /// <summary>
        /// Grava o Log dos arquivos removidos do Index
        /// </summary>
        /// <param name="indexId">Identificador do Index</param>
        /// <param name="indexSourceFileCollection">Arquivos removidos</param>
        /// <param name="applicationId">Identificador da aplicacao</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="user">Usuario que esta alterando as informacoes</param>
        /// <param name="logType">Tipo de Log</param>
        /// <param name="connection">Conexao atual herdada da Execucao do servico</param>
        /// <param name="commonLogInformation">Informa??o comum aos logs gravadas</param>
        public void LogAfterDelete(long indexId, IndexSourceFileCollection indexSourceFileCollection, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, IFenbetoConnection connection, CommonLogInformation commonLogInformation)
        {
            string xml = null;
            IndexSystemInputEntity systemInput = new IndexSystemInputEntity();
            systemInput.SetSourceFileCollection(indexSourceFileCollection);
            // Only the removed source files go into the log XML; the other GenerateXml arguments
            // are null. user must not be null, since user.Id and user.AssumedUserId are read
            // unconditionally.
            xml = _indexLogXmlHelper.GenerateXml(null, systemInput, null, null);
            _logDataAccess.Insert(indexId, user.Id, applicationCode, xml, connection, logType, user.AssumedUserId, commonLogInformation);
        }

        /// <summary>
        /// Faz a reordena??o dos arquivos do Index
        /// </summary>
        /// <param name="indId">Identificador do Index</param>
        /// <param name="fileIndexIds">Identificadores dos arquivos do Index que ser? reordenado</param>
        /// <param name="order">Se ordena??o for por ordem, define o valor</param>
        /// <param name="position">Se ordena??o for por param?tro, define para qual, se identificador, qual o identificador para substituir</param>
        /// <param name="applicationId">Identificador da aplica??o</param>
        /// <param name="applicationCode">Codigo da aplica??o</param>
        /// <param name="user">Usuario que esta alterando as informacoes</param>
        /// <param name="logType">Protocolo TDA</param>        
        /// <param name="singleMessageXml">Mensagem especifica para o populando no Log</param>
        /// <param name="commonLogInformation">Informa??o comum aos logs gravadas</param>
        /// <param name="indexFileBiz">Bal?o de acessos a dados dos IndexFiles</param>
        public void ReOrder(long indId, long[] fileIndexIds, int? order, FilePositions? position, int applicationId, string applicationCode, 
                            UserLoggedEntity user, LogTypes? logType, string singleMessageXml, CommonLogInformation commonLogInformation, IIndexFileBiz indexFileBiz)
        {
            IndexSystemInputEntity systemInput = new IndexSystemInputEntity();
            IndexSourceFileCollection sourceCollection = new IndexSourceFileCollection();
            int result = 0;
            // The FilePositions value is sent as its int value; a null position stays null.
            int? position2 = position != null ? (int)position : (int?)null;

            // Always opens its own connection and transaction; no connection is taken from the
            // caller.
            var connection = ConnectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                // Ids go to spReOrder_Index from last to first, one call per id, each with the
                // same position and order values. The final relative order of several files moved
                // together depends on this sequence. fileIndexIds must not be null; an empty array
                // commits without any call, and the log is still written when a user is given.
                foreach (var indexFile in fileIndexIds.Reverse())
                {
                    var parameters = new ParameterCollection();      
                   
                    parameters.Add("@indexFileId", ParameterDirection.Input, indexFile, DbType.Int64, false);
                    parameters.Add("@position", ParameterDirection.Input, position2, DbType.Int64, false);
                    parameters.Add("@indexFileOrder", ParameterDirection.Input, order, DbType.Int32, false);
                    parameters.Add("@appCode", ParameterDirection.Input, applicationCode, DbType.String, false);

                    result = connection.Execute(result, "p_IndexFile", "spReOrder_Index", parameters);
                    
                }
                // The reorder is committed before the log is built. The file list read back
                // through indexFileBiz therefore already reflects the new order.
                connection.CommitTransaction();

                // Without a user nothing is logged, and the committed reorder stands.
                if (user != null)
                {
                    var index = indexFileBiz.GetByIndex<IndexFileCollection>(new IndexFileCollection(), indId, applicationId, applicationCode, ResultType.Simple);               
                    foreach (IndexFileEntity source in index)
                    {
                       sourceCollection.Add(source.ChildPath, source.AliasFile, source.FileSize, source.UserName, source.SourceId, source.Version);
                    }
                    systemInput.SetSourceFileCollection(sourceCollection);
                    string xml = _indexLogXmlHelper.GenerateXml(null, systemInput, null, singleMessageXml);
                    // A null logType is logged as ReorderDocument.
                    _logDataAccess.Insert(indId, user.Id, applicationCode, xml, connection, (!logType.HasValue)? LogTypes.ReorderDocument : logType.Value,user.AssumedUserId, commonLogInformation);
                }
                                
            }
            catch (Exception ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }

            
        }

        /// <summary>
        /// Faz a inclusao de arquivos
        /// </summary>
        /// <param name="indexId">Identificador do Index</param>
        /// <param name="sourceFilePath">Caminho do arquivo que esta sendo inserido no Index</param>
        /// <param name="storageId">Identificador do Storage de destino do arquivo</param>
        /// <param name="aliasFile">Nome do arquivo enviado pelo usuario</param>
        /// <param name="fileSize">Tamanho original do arquivo</param>
        /// <param name="sourceId">Origem do arquivo do TDA</param>
        /// <param name="version">Se = null, n?o faz versionamento, do contrario faz da copia do arquivo validaso pelo numero da vers?o, caso seja = 0 faz a criacao de um novo arquivo</param>
        /// <param name="userName">Nome de usuario que sera salvo como nome do arquivo, ex: Nome.mp3, nome do usuario que fez o upload foi nome</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="user">Usuario que esta alterando as informacoes</param>
        /// <param name="connection">Conexao atual herdada da Execucao do servico</param>
        /// <param name="logType">Protocolo TDA</param>
        /// <param name="position">A posi??o que ser? inserido o arquivo</param>
        /// <param name="commonLogInformation">Informa??o comum aos logs gravadas</param>
        /// <param name="signed">Se o arquivo e assinado</param>
        public long AddFile(long indexId, string sourceFilePath, int storageId, string aliasFile, long fileSize, int sourceId, int? version, string hash256, long pageQuantity, string userName, 
                            string applicationCode, UserLoggedEntity user, IFenbetoConnection connection, LogTypes? logType, string position, CommonLogInformation commonLogInformation, bool signed)
        {
            // With a connection from the caller, this only inserts and returns the new id. With no
            // connection, it also writes the log row and commits.
            bool connectionInternal = false;
            int result = 0;
            long indexFileId;
            IndexSystemInputEntity systemInput = new IndexSystemInputEntity();
            IndexSourceFileCollection sourceCollection = new IndexSourceFileCollection();

            // The procedure name depends on the application; for applicationCode "ABC" it becomes
            // "spSave_ABC_IdxFile".
            string sql = "spSave_{0}_IdxFile";

            //Utiliza a mesmo chave para encriptar a senha do password
            TripleDESText criptoText = new TripleDESText(ConfigurationManager.AppSettings["CriptografyKey"]);
            // The path is stored only in encrypted form. Anything reading indexFilePath back needs
            // the same CriptografyKey setting to recover it.
            string sourceFilePathCripto = criptoText.Encrypt(sourceFilePath);

            var parameters = new ParameterCollection();
            parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            parameters.Add("indexFilePath", ParameterDirection.Input, sourceFilePathCripto, DbType.String, false);
            parameters.Add("indexFileStorageId", ParameterDirection.Input, storageId, DbType.Int32, false);
            // Aliases longer than 156 characters are shortened by CutFileName, which keeps the
            // extension where it fits. aliasFile must not be null.
            parameters.Add("indexAliasFile", ParameterDirection.Input, CutFileName(aliasFile, 156), DbType.String, true);
            parameters.Add("indexFileSize", ParameterDirection.Input, fileSize, DbType.Int64, false);
            parameters.Add("userName", ParameterDirection.Input, userName, DbType.String, true);
            parameters.Add("indexFileVersion", ParameterDirection.Input, version, DbType.Int32, true);
            parameters.Add("indexFileId", ParameterDirection.Output, DBNull.Value, DbType.Int64, false);
            parameters.Add("sourceId", ParameterDirection.Input, sourceId, DbType.Int32, true);
            // The hash is taken over the encrypted string, not the plain path. It is an int
            // widened to Int64.
            parameters.Add("pathHashcode", ParameterDirection.Input, sourceFilePathCripto.GetHashCode(), DbType.Int64, true);
            parameters.Add("hash256", ParameterDirection.Input, hash256, DbType.String, true);
            parameters.Add("pageQuantity", ParameterDirection.Input, pageQuantity, DbType.Int64, false);
            parameters.Add("signed", ParameterDirection.Input, signed, DbType.Boolean, false);

            try
            {            
                connectionInternal = connection == null;
                if (connectionInternal)
                {
                    connection = ConnectionHelper.FenbetoConnection;
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }
                result = connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, sql, applicationCode), parameters);

                // The cast unboxes straight to long, so the output must come back as a boxed
                // Int64. A DBNull or any other numeric type throws InvalidCastException, which the
                // catch below rewraps.
                indexFileId = (long)connection.OutputParameters["indexFileId"].Value;

                if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["indexFileId"].Value.ToString()))                
                    result = connection.OutputParameters["indexFileId"].Value.ToString().ToInt();

                if (connectionInternal)
                {
                    // Logging needs both a user and a logType. With either one missing, the insert
                    // still commits, but no log row is written.
                    if (user != null)
                    {
                        sourceCollection.Add(sourceFilePath, aliasFile, fileSize, userName, sourceId, version);
                        systemInput.SetSourceFileCollection(sourceCollection);
                        string addicionalMessage = null;
                        // "end" in any letter case adds the end-of-list note to the log message.
                        if ((position ?? "").Equals("end", StringComparison.CurrentCultureIgnoreCase))
                        {
                            addicionalMessage = "Arquivo incluido no final da listagem.";
                        }
                        string xml = _indexLogXmlHelper.GenerateXml(null, systemInput, null, addicionalMessage);
                        if (logType != null)
                            _logDataAccess.Insert(indexId, user.Id, applicationCode, xml, connection, logType.Value, user.AssumedUserId, commonLogInformation);
                    }
                    connection.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                // Every exception is rewrapped as "NotSpecified", keeping only its message. The
                // rollback happens only on a connection this method opened.
                if (connectionInternal)
                    connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                if (connectionInternal)
                    connection.Close();
            }

            return indexFileId;
        }

        /// <summary>
        /// Faz a inclusao de arquivos
        /// </summary>
        /// <param name="indexId">Identificador do Index</param>
        /// <param name="sourceFilePath">Caminho do arquivo que esta sendo inserido no Index</param>
        /// <param name="storageId">Identificador do Storage de destino do arquivo</param>
        /// <param name="aliasFile">Nome do arquivo enviado pelo usuario</param>
        /// <param name="fileSize">Tamanho original do arquivo</param>
        /// <param name="sourceId">Origem do arquivo do TDA</param>
        /// <param name="version">Se = null, n?o faz versionamento, do contrario faz da copia do arquivo validaso pelo numero da vers?o, caso seja = 0 faz a criacao de um novo arquivo</param>
        /// <param name="userName">Nome de usuario que sera salvo como nome do arquivo, ex: Nome.mp3, nome do usuario que fez o upload foi nome</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="userId">ID do Usuario</param>
        /// <param name="userAssumeId">User Assume</param>
        /// <param name="connection">Conexao atual herdada da Execucao do servico</param>
        /// <param name="logType">Protocolo TDA</param>
        /// <param name="position">A posi??o que ser? inserido o arquivo</param>
        /// <param name="commonLogInformation">Informa??o comum aos logs gravadas</param>
        /// <param name="signed">Se o arquivo e assinado</param>
        public long AddFile(long indexId, string sourceFilePath, int storageId, string aliasFile, long fileSize, int sourceId, int? version, string userName, string hash256, long pageQuantity,
                            string applicationCode, int userId, int? userAssumeId, IFenbetoConnection connection, LogTypes? logType, string position, CommonLogInformation commonLogInformation, bool signed)
        {
            // This overload does the same work with explicit user ids instead of a
            // UserLoggedEntity. The parameter order differs between the two: here userName comes
            // before hash256 and pageQuantity, while the other overload puts it after them.
            // userName and hash256 are both strings, so swapped positional arguments still
            // compile.
            bool connectionInternal = false;
            int result = 0;
            long indexFileId;
            IndexSystemInputEntity systemInput = new IndexSystemInputEntity();
            IndexSourceFileCollection sourceCollection = new IndexSourceFileCollection();

            string sql = "spSave_{0}_IdxFile";

            //Utiliza a mesmo chave para encriptar a senha do password
            TripleDESText criptoText = new TripleDESText(ConfigurationManager.AppSettings["CriptografyKey"]);
            string sourceFilePathCripto = criptoText.Encrypt(sourceFilePath);

            var parameters = new ParameterCollection();
            parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            parameters.Add("indexFilePath", ParameterDirection.Input, sourceFilePathCripto, DbType.String, false);
            parameters.Add("indexFileStorageId", ParameterDirection.Input, storageId, DbType.Int32, false);
            parameters.Add("indexAliasFile", ParameterDirection.Input, CutFileName(aliasFile, 156), DbType.String, true);
            parameters.Add("indexFileSize", ParameterDirection.Input, fileSize, DbType.Int64, false);
            parameters.Add("userName", ParameterDirection.Input, userName, DbType.String, true);
            parameters.Add("indexFileVersion", ParameterDirection.Input, version, DbType.Int32, true);
            parameters.Add("indexFileId", ParameterDirection.Output, DBNull.Value, DbType.Int64, false);
            parameters.Add("sourceId", ParameterDirection.Input, sourceId, DbType.Int32, true);
            parameters.Add("pathHashcode", ParameterDirection.Input, sourceFilePathCripto.GetHashCode(), DbType.Int64, true);
            parameters.Add("hash256", ParameterDirection.Input, hash256, DbType.String, true);
            parameters.Add("pageQuantity", ParameterDirection.Input, pageQuantity, DbType.Int64, false);
            parameters.Add("signed", ParameterDirection.Input, signed, DbType.Boolean, false);

            try
            {
                connectionInternal = connection == null;
                if (connectionInternal) {
                    connection = ConnectionHelper.FenbetoConnection;
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }
                result = connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, sql, applicationCode), parameters);
                indexFileId = (long)connection.OutputParameters["indexFileId"].Value;

                if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["indexFileId"].Value.ToString()))
                    result = connection.OutputParameters["indexFileId"].Value.ToString().ToInt();

                // Here a log row is written whenever the connection is internal and logType is
                // set. There is no user check, since the ids are passed in directly.
                if (connectionInternal)
                {
                    sourceCollection.Add(sourceFilePath, aliasFile, fileSize, userName, sourceId, version);
                    systemInput.SetSourceFileCollection(sourceCollection);
                    string addicionalMessage = null;
                    if ((position ?? "").Equals("end", StringComparison.CurrentCultureIgnoreCase))
                    {
                        addicionalMessage = "Arquivo incluido no final da listagem.";
                    }
                    string xml = _indexLogXmlHelper.GenerateXml(null, systemInput, null, addicionalMessage);
                    if (logType != null)
                        _logDataAccess.Insert(indexId, userId, applicationCode, xml, connection, logType.Value, userAssumeId, commonLogInformation);

                    connection.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                if (connectionInternal)
                    connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                if (connectionInternal)
                    connection.Close();
            }

            return indexFileId;
        }

        /// <summary>
        /// Faz a inclusao de arquivos
        /// </summary>
        /// <param name="indexId">Identificador do Index</param>
        /// <param name="indexSourceFiles">Arquivos que estao sendo inseridos no Index</param>
        /// <param name="storageId">Identificador do Storage de destino do arquivo</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="user">Usuario que esta alterando as informacoes</param>
        /// <param name="connection">Conexao atual herdada da Execucao do servico</param>
        /// <param name="commonLogInformation">Informa??o comum aos logs gravadas</param>
        public List<long> AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int storageId, string applicationCode, UserLoggedEntity user, IFenbetoConnection connection, CommonLogInformation commonLogInformation, bool isReplacingAll = false)
        {
            // In one pass each file is inserted, its content and barcodes stored, and it is added
            // to the log list. With an internal connection the whole batch shares one transaction
            // and is logged once at the end.
            bool connectionInternal = false;

            try
            {
                int result = 0;
                IndexSystemInputEntity systemInput = new IndexSystemInputEntity();
                IndexSourceFileCollection sourceCollection = new IndexSourceFileCollection();

                string sql = "spSave_{0}_IdxFile";
                connectionInternal = connection == null;

                if (connectionInternal)
                {
                    connection = ConnectionHelper.FenbetoConnection;
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                var parameters = new ParameterCollection();

                // fileOrder counts 1, 2, 3… per file and is sent only when isReplacingAll is true;
                // otherwise it goes as null. For three files replacing all, the orders are 1, 2
                // and 3.
                var fileOrder = 0;

                //Utiliza a mesmo chave para encriptar a senha do password
                TripleDESText criptoText = new TripleDESText(ConfigurationManager.AppSettings["CriptografyKey"]);

                foreach (IndexSourceFileEntity indexSourceFile in indexSourceFiles)
                {
                    string sourceFilePathCripto = criptoText.Encrypt(indexSourceFile.Path);
                    fileOrder++;

                    // One ParameterCollection is reused, and Clear drops the previous file's
                    // values, the output parameter included, before each call.
                    parameters.Clear();
                    parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
                    parameters.Add("indexFilePath", ParameterDirection.Input, sourceFilePathCripto, DbType.String, false);
                    parameters.Add("indexFileStorageId", ParameterDirection.Input, storageId, DbType.Int32, false);
                    parameters.Add("indexAliasFile", ParameterDirection.Input, CutFileName(indexSourceFile.AliasFile, 156), DbType.String, true);
                    parameters.Add("indexFileSize", ParameterDirection.Input, indexSourceFile.FileSize, DbType.Int64, false);
                    parameters.Add("userName", ParameterDirection.Input, indexSourceFile.UserName, DbType.String, true);
                    parameters.Add("indexFileVersion", ParameterDirection.Input, indexSourceFile.Version, DbType.Int32, true);
                    parameters.Add("indexFileId", ParameterDirection.Output, DBNull.Value, DbType.Int64, false);
                    parameters.Add("sourceId", ParameterDirection.Input, indexSourceFile.SourceId, DbType.Int32, true);
                    parameters.Add("pathHashcode", ParameterDirection.Input, sourceFilePathCripto.GetHashCode(), DbType.Int64, true);
                    parameters.Add("fileOrder", ParameterDirection.Input, isReplacingAll ? (object)fileOrder : null, DbType.Int32, true);
                    parameters.Add("hash256", ParameterDirection.Input, indexSourceFile.Hash256, DbType.String, true);
                    parameters.Add("pageQuantity", ParameterDirection.Input, indexSourceFile.PageQuantity, DbType.Int64, false);
                    parameters.Add("signed", ParameterDirection.Input, indexSourceFile.Signed, DbType.Boolean, false);

                    result = connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, sql, applicationCode), parameters);
                
                    // NewId is set only when the procedure returns a non-empty id. Otherwise the
                    // entity keeps whatever NewId it already had, and that value is what the
                    // barcode row and the returned list receive.
                    if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["indexFileId"].Value.ToString())) {
                        indexSourceFile.NewId = connection.OutputParameters["indexFileId"].Value.ToString().ToLong();

                        // Extracted content is stored and the file is marked as indexed on the
                        // same connection as the insert. This happens only when an id came back.
                        if (indexSourceFile.ContentExtract != null) {
                            _indexContentData.InsertFileContent(appCode: applicationCode,
                                                                indexId: indexId,
                                                                fileId: indexSourceFile.NewId,
                                                                content: indexSourceFile.ContentExtract,
                                                                connection: connection);

                            _indexContentData.UpdateFileToIndexed(appCode: applicationCode,
                                                                  fileId: indexSourceFile.NewId,
                                                                  connection: connection);
                        }
                    }

                    // Barcodes go as XML to a per-application procedure, for example
                    // "spIns_ABC_IndexFilesData" for "ABC". The same cleared collection is reused,
                    // so the save parameters are gone before this call.
                    if (!string.IsNullOrEmpty(indexSourceFile.Barcodes))
                    {
                        parameters.Clear();

                        parameters.Add("IndId", ParameterDirection.Input, indexId, DbType.Int64, false);
                        parameters.Add("IdximgId", ParameterDirection.Input, indexSourceFile.NewId, DbType.Int64, false);
                        parameters.Add("InddataBarcode", ParameterDirection.Input, indexSourceFile.Barcodes, DbType.Xml, false);
                        
                        result = connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, "spIns_{0}_IndexFilesData", applicationCode), parameters);
                    }

                    sourceCollection.Add(indexSourceFile.Path, indexSourceFile.AliasFile, indexSourceFile.FileSize, indexSourceFile.UserName, indexSourceFile.SourceId, indexSourceFile.Version);
                }

                // The batch is logged once, after all inserts, and only for an internal connection
                // with a user.
                if (connectionInternal)
                { 
                    if (user != null)
                    {
                        systemInput.SetSourceFileCollection(sourceCollection);
                        string xml = _indexLogXmlHelper.GenerateXml(null, systemInput, null, null);
                        _logDataAccess.Insert(indexId, user.Id, applicationCode, xml, connection, LogTypes.AddFileDocument, user.AssumedUserId, commonLogInformation);
                    }

                    connection.CommitTransaction();
                }
            }
            catch (FenbetoCustomException ex)
            {
                if (connectionInternal)
                    connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                if (connectionInternal)
                    connection.Close();
            }

            // The ids are read back from the input entities, so the caller's collection is updated
            // in place. The list holds one entry per input file, in enumeration order.
            return indexSourceFiles.Select(x => x.NewId).ToList();
        }

        /// <summary>
        /// Faz a inclusao de arquivos
        /// </summary>
        /// <param name="indexId">Identificador do Index</param>
        /// <param name="indexSourceFiles">Arquivos que estao sendo inseridos no Index</param>
        /// <param name="storageId">Identificador do Storage de destino do arquivo</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="userId">ID do Usuario</param>
        /// <param name="userAssumeId">User Assume</param>
        /// <param name="connection">Conexao atual herdada da Execucao do servico</param>
        /// <param name="commonLogInformation">Informa??o comum aos logs gravadas</param>
        public List<long> AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int storageId, string applicationCode, int userId, int? userAssumeId, IFenbetoConnection connection, CommonLogInformation commonLogInformation)
        {
            bool connectionInternal = false;
            // Unlike the other overload, ids holds only the ids the procedure actually returned,
            // so it can be shorter than indexSourceFiles. The entities' NewId is never set here,
            // and no extracted content is stored.
            List<long> ids = new List<long>();
            try
            {
                int result = 0;
                IndexSystemInputEntity systemInput = new IndexSystemInputEntity();
                IndexSourceFileCollection sourceCollection = new IndexSourceFileCollection();

                string sql = "spSave_{0}_IdxFile";
                connectionInternal = connection == null;

                if (connectionInternal)
                {
                    connection = ConnectionHelper.FenbetoConnection;
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }
                var parameters = new ParameterCollection();

                //Utiliza a mesmo chave para encriptar a senha do password
                TripleDESText criptoText = new TripleDESText(ConfigurationManager.AppSettings["CriptografyKey"]);

                foreach (IndexSourceFileEntity indexSourceFile in indexSourceFiles)
                {
                    string sourceFilePathCripto = criptoText.Encrypt(indexSourceFile.Path);

                    parameters.Clear();
                    parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
                    parameters.Add("indexFilePath", ParameterDirection.Input, sourceFilePathCripto, DbType.String, false);
                    parameters.Add("indexFileStorageId", ParameterDirection.Input, storageId, DbType.Int32, false);
                    parameters.Add("indexAliasFile", ParameterDirection.Input, CutFileName(indexSourceFile.AliasFile, 156), DbType.String, true);
                    parameters.Add("indexFileSize", ParameterDirection.Input, indexSourceFile.FileSize, DbType.Int64, false);
                    parameters.Add("userName", ParameterDirection.Input, indexSourceFile.UserName, DbType.String, true);
                    parameters.Add("indexFileVersion", ParameterDirection.Input, indexSourceFile.Version, DbType.Int32, true);
                    parameters.Add("indexFileId", ParameterDirection.Output, DBNull.Value, DbType.Int64, false);
                    parameters.Add("sourceId", ParameterDirection.Input, indexSourceFile.SourceId, DbType.Int32, true);
                    parameters.Add("pathHashcode", ParameterDirection.Input, sourceFilePathCripto.GetHashCode(), DbType.Int64, true);
                    parameters.Add("hash256", ParameterDirection.Input, indexSourceFile.Hash256, DbType.String, true);
                    parameters.Add("pageQuantity", ParameterDirection.Input, indexSourceFile.PageQuantity, DbType.Int64, false);
                    parameters.Add("signed", ParameterDirection.Input, indexSourceFile.Signed, DbType.Boolean, false);

                    result = connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, sql, applicationCode), parameters);
                    // fileId stays 0 when no id comes back, and that 0 is what the barcode row
                    // then receives.
                    long fileId = 0;
                    if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["indexFileId"].Value.ToString())) {
                        fileId = connection.OutputParameters["indexFileId"].Value.ToString().ToLong();
                        ids.Add(fileId);
                    }
                    
                    if (!string.IsNullOrEmpty(indexSourceFile.Barcodes))
                    {
                        parameters.Clear();

                        parameters.Add("IndId", ParameterDirection.Input, indexId, DbType.Int64, false);
                        parameters.Add("IdximgId", ParameterDirection.Input, fileId, DbType.Int64, false);
                        parameters.Add("InddataBarcode", ParameterDirection.Input, indexSourceFile.Barcodes, DbType.Xml, false);

                        result = connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, "spIns_{0}_IndexFilesData", applicationCode), parameters);
                    }

                    sourceCollection.Add(indexSourceFile.Path, indexSourceFile.AliasFile, indexSourceFile.FileSize, indexSourceFile.UserName, indexSourceFile.SourceId, indexSourceFile.Version);
                }

                // Logged on every internal call; there is no user check in this overload.
                if (connectionInternal)
                {
                    systemInput.SetSourceFileCollection(sourceCollection);
                    string xml = _indexLogXmlHelper.GenerateXml(null, systemInput, null, null);
                    _logDataAccess.Insert(indexId, userId, applicationCode, xml, connection, LogTypes.AddFileDocument, userAssumeId, commonLogInformation);

                    connection.CommitTransaction();
                }
            }
            catch (FenbetoCustomException ex)
            {
                if (connectionInternal)
                    connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                if (connectionInternal)
                    connection.Close();
            }
            return ids;
        }

        /// <summary>
        /// Atualiza chave de idx_file storage_id
        /// </summary>
        /// <param name="id">Identificador da Idx_file que esta sendo alterada</param>
        /// <param name="storageId">indexFileStorageId</param>
        /// <param name="childPath">indexFilePath</param>
        /// <param name="pageQuantity">Quantidade de p?ginas do Arquivo na Idx_file</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        public void IndexFileUpdate(long id, int? storageId, string childPath, long pageQuantity, string applicationCode, LogTypes? logType, CommonLogInformation commonLogInformation)
        {
            // This reuses the per-application save procedure with indexFileId as an input. It
            // always opens its own connection and transaction, so the update and its log row
            // commit or roll back together. The user is resolved from HttpContext.Current, so a
            // running HTTP request is required. Without one the lookup throws, and the catch rolls
            // back and rewraps.
            DataTable result = null;
            string spName = "spSave_{0}_IdxFile";
            var parameters = new ParameterCollection();
            parameters.Add("indexFileId", ParameterDirection.Input, id, DbType.Int64, false);
            parameters.Add("storageId", ParameterDirection.Input, storageId, DbType.Int32, true);
            parameters.Add("indexFilePath", ParameterDirection.Input, childPath, DbType.String, true);

            // The hash and page count are sent only with a non-empty path. childPath is sent and
            // hashed as passed; no encryption happens here.
            if (!string.IsNullOrEmpty(childPath))
            {
                parameters.Add("pathHashcode", ParameterDirection.Input, childPath.GetHashCode(), DbType.Int64, true);
                parameters.Add("pageQuantity", ParameterDirection.Input, pageQuantity, DbType.Int64, false);
            }

            var connection = ConnectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted); 
                result = connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, spName, applicationCode), parameters);

                //CADA VEZ USA UM USUARIO
                var user = new UserLoggedEntity(HttpContext.Current.User.Identity.Name);

                //Grava Log de grava??o
                if (logType != null)
                   _logDataAccess.Insert(id, user.Id, applicationCode, null, connection, logType.Value, user.AssumedUserId, commonLogInformation);

                connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Recupera as informa??es de versioamento do arquivo
        /// </summary>
        /// <param name="id">Indentificado do Arquivo (idx_file)</param>
        /// <param name="oldVersion">Somente Vers?o bases, se n?o traz as novas copias do arquivo</param>
        /// <param name="applicationCode">Codigo da aplica??o</param>
        public DataTable GetFileVerion(long id, bool oldVersion, string applicationCode) 
        {
            DataTable result = null;
            var parameters = new ParameterCollection();
            parameters.Add("idxImgId", ParameterDirection.Input, id, DbType.Int64, false);
            parameters.Add("oldVersion", ParameterDirection.Input, oldVersion, DbType.Boolean, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // For applicationCode "ABC" the procedure called is "spGet_ABC_IdxFileVersion".
            result = connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, "spGet_{0}_IdxFileVersion", applicationCode), parameters);
            connection.Close();
            return result;
        }

        /// <summary>
        /// Gera nova vers?o de controlo dos arquivos
        /// </summary>
        /// <param name="moveIdxImgIds">idsImg dos arquivos que se tornaram versoes anteriores</param>
        /// <param name="newIdxImgIds">ids dos novos arquivos</param>
        /// <param name="indexId">id do indexador parametro necessario nos casos de exclusao de versao</param>
        /// <param name="updateIdxImgIdOnly">Atualiza a tabela idxFileVersion apenas o field idxIdImg</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="currentUserId">usuario</param>
        /// <param name="currentFiles">Coclection dos arquivos atual, para ser salvo no log</param>
        /// <param name="newFiles">Coclection dos novos arquivos, para ser salvo no log</param>
        /// <param name="connection">Conexao</param>
        /// <param name="logTypes">Tipo de Log</param>
        /// <param name="assumeUserId"></param>
        /// <param name="commonLogInformation">Informa??o comum aos logs gravadas</param>
        public void NewFileVersion(string moveIdxImgIds,
                                    string newIdxImgIds,
                                    long indexId,
                                    bool updateIdxImgIdOnly,
                                    string applicationCode,
                                    int currentUserId,
                                    IndexSourceFileCollection currentFiles, 
                                    IndexSourceFileCollection newFiles, 
                                    IFenbetoConnection connection,
                                    LogTypes logTypes,
                                    int? assumeUserId,
                                    CommonLogInformation commonLogInformation)
        {
            // With newFiles given, the version sent is the first new file's Version minus one; for
            // example, 3 gives 2.
            int result = 0;
            var parameters = new ParameterCollection();
            parameters.Add("moveIdxImgIds", ParameterDirection.Input, moveIdxImgIds, DbType.String, true);
            parameters.Add("newIdxImgIds", ParameterDirection.Input, newIdxImgIds, DbType.String, true);
            parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            parameters.Add("updateIdxImgIdOnly", ParameterDirection.Input, updateIdxImgIdOnly, DbType.Boolean, true);

            // Only newFiles[0] is looked at. The parameter is left out when newFiles is null or
            // empty.
            if (newFiles != null && newFiles.Count > 0)
                parameters.Add("version", ParameterDirection.Input, ((IndexSourceFileEntity)newFiles[0]).Version - 1, DbType.Int32, true);

            // With no caller connection, this opens one without a transaction and closes it at the
            // end. With a caller connection, it executes on it and closes nothing.
            bool connectionInternal = false;
            if (connection == null) {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
                connectionInternal = true;
            }
            connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, "spSave_{0}_IdxFileVersion", applicationCode), parameters);

            // The version-control log is written only when both collections are given.
            if (currentFiles != null && newFiles != null) 
            {
                string xml = this._indexLogXmlHelper.GenerateVersionControlXml(currentFiles, newFiles);
                _logDataAccess.Insert(indexId, currentUserId, applicationCode, xml, connection, logTypes, assumeUserId, commonLogInformation);
            }

            if (connectionInternal)
                connection.Close();
        }

        /// <summary>
        /// Restore a file version for current one to rollback your old file
        /// </summary>
        /// <param name="moveIdxImgIds">idsImg dos arquivos que se tornaram versoes anteriores</param>
        /// <param name="newIdxImgIds">ids dos novos arquivos</param>
        /// <param name="indexId">id do indexador parametro necessario nos casos de exclusao de versao</param>
        /// <param name="version"></param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        public DataTable RollbackFileVersion(string moveIdxImgIds, string newIdxImgIds, long indexId, int version, string applicationCode)
        {
            DataTable result = null;
            var parameters = new ParameterCollection();
            parameters.Add("moveIdxImgIds", ParameterDirection.Input, moveIdxImgIds, DbType.String, false);
            parameters.Add("newIdxImgIds", ParameterDirection.Input, newIdxImgIds, DbType.String, false);
            parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            parameters.Add("version", ParameterDirection.Input, version, DbType.Int32, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute(result, "p_IndexFile", string.Format(CultureInfo.CurrentCulture, "spSave_{0}_IdxFileRollbackVersion", applicationCode), parameters);
            connection.Close();
            return result;
        }

        /// <summary>
        /// Delete a file version from database
        /// </summary>
        /// <param name="fileId">Identificador do Arquivo</param>
        /// <param name="fileName">Name of File</param>
        /// <param name="version">File Version</param>
        /// <param name="xmlLogAdditional">XML do Log</param>
        /// <param name="indexId">Id do Index do arquivo</param>
        /// <param name="applicationId">Identifica??o da aplica??o logada</param>
        /// <param name="applicationCode">Codigo da aplicacao</param>
        /// <param name="referer">Referer</param>
        /// <param name="currentUserId">Id do usuario</param>
        /// <param name="assumeUserId">Id do usuario</param>
        /// <param name="commonLogInformation">Informa??o comum aos logs gravadas</param>
        public void DiscardFileVersion(long fileId, string fileName, int version, XElement xmlLogAdditional, long indexId, int applicationId, string applicationCode, 
                                        string referer, int currentUserId, int? assumeUserId, CommonLogInformation commonLogInformation)
        {
            int result = 0;
            var parameters = new ParameterCollection();
            parameters.Add("applicationCode", ParameterDirection.Input, applicationCode, DbType.String, false);
            parameters.Add("indexFileId", ParameterDirection.Input, fileId, DbType.Int64, false);
            parameters.Add("version", ParameterDirection.Input, version, DbType.Int32, false);

            var connection = ConnectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                // The version delete and its DiscardVersion log row share one transaction, so they
                // commit or roll back together.
                connection.BeginTransaction(IsolationLevel.ReadCommitted); 
                result = connection.Execute(result, "p_IndexFile", "spDeleteFileVersion", parameters);

                string xml = _indexLogXmlHelper.GenerateDiscardVersionXml(version, fileId, fileName, xmlLogAdditional);
                _logDataAccess.Insert(indexId, currentUserId, applicationCode, xml, connection, LogTypes.DiscardVersion, assumeUserId, commonLogInformation);

                connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Recupera arquivos relacionados a vers?o do Arquivo
        /// </summary>
        /// <param name="fileId">Identificador do Arquivo</param>
        /// <param name="applicationCode">codigo da aplica??o</param>
        /// <returns>Lista de arquivos relacionados de um arquivo que teve versionamento</returns>
        public DataTable GetFileRelatedFileVersion(long fileId, string applicationCode)
        {
            DataTable result = null;
            var parameters = new ParameterCollection();
            parameters.Add("fileId", ParameterDirection.Input, fileId, DbType.Int64, false);
            parameters.Add("applicationCode", ParameterDirection.Input, applicationCode, DbType.String, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute(result, "p_IndexFile", "spGetFilesRelatedFileVersion", parameters);
            connection.Close();
            return result;
        }

        /// <summary>
        /// Recupera a quantidade de Arquivos de um Indice
        /// </summary>
        /// <param name="indexId">Identificador do Indexador</param>        
        /// <param name="applicationCode">codigo da aplica??o</param>
        /// <returns>Quantidade de Itens do Indice</returns>
        public long GetIndexFileCount(long indexId, string applicationCode)
        {
            DataTable result = null;
            var parameters = new ParameterCollection();
            parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            parameters.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, false);  
            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute(result, "p_IndexFile", "spGetIndexFileCount", parameters);
            // Stays 0 when no row comes back; otherwise the first column of the first row holds
            // the count.
            long count = 0;
            if (result.Rows.Count > 0 && result.Rows[0][0] != null)            
                count = result.Rows[0][0].ToString().ToLong();

            connection.Close();
            return count;
        }
        
        /// <summary>
        /// Atualiza o Nome do Alias File
        /// </summary>
        /// <param name="indexId">Identificador do Indexador</param>
        /// <param name="indexFileId">Identifica??o do IndexFile</param>        
        /// <param name="applicationCode">codigo da aplica??o</param>
        /// <param name="oldAliasFile">Alias File atual file</param>
        /// <param name="newAliasFile">Novo Alias File</param>
        /// <param name="commonLogInformation">Informa??o comum aos logs gravadas</param>
        public void UpdateFileAlias(long indexId, long indexFileId, string applicationCode, string oldAliasFile, string newAliasFile, CommonLogInformation commonLogInformation)
        {
            // The rename and its RenameFileAlias log row share one transaction. As in
            // IndexFileUpdate, the user comes from HttpContext.Current, so a running HTTP request
            // is required.
            DataTable result = null;
            string sql = "spUpdIdxFileAlias";
            var parameters = new ParameterCollection();
            parameters.Add("indexFileId", ParameterDirection.Input, indexFileId, DbType.Int64, false);
            parameters.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, false);
            parameters.Add("aliasFile", ParameterDirection.Input, newAliasFile, DbType.String, false);
            
            var connection = ConnectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                result = connection.Execute(result, "p_IndexFile", sql, parameters);

                //CADA VEZ USA UM USUARIO
                var user = new UserLoggedEntity(HttpContext.Current.User.Identity.Name);
               //Grava Log de grava??o
               _logDataAccess.Insert(indexId, user.Id, applicationCode, _indexLogXmlHelper.GenerateRenameFileAliasXml(oldAliasFile, newAliasFile), connection, LogTypes.RenameFileAlias, user.AssumedUserId, commonLogInformation);


                connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Recupera SE existe arquivos com HashCode igual a arquivo testado
        /// </summary>
        /// <param name="fileId">Identificador do Arquivo</param>        
        /// <param name="applicationCode">Codigo da aplica??o</param>
        /// <returns>Quantidade de Itens do Indice</returns>
        public long GetHasFileHashCodeDuplicated(long fileId, string applicationCode)
        {
            DataTable result = null;
            var parameters = new ParameterCollection();
            parameters.Add("fileId", ParameterDirection.Input, fileId, DbType.Int64, false);
            parameters.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute(result, "p_IndexFile", "spGetHasFileHashCodeDuplicated", parameters);
            // The value in the first cell is returned as a number, not a flag. It is 0 when no row
            // comes back.
            long count = 0;
            if (result.Rows.Count > 0 && result.Rows[0][0] != null)
                count = result.Rows[0][0].ToString().ToLong();

            connection.Close();
            return count;
        }

        /// <summary>
        /// Shortens fileName to at most finalSize characters, keeping the extension where it fits.
        /// </summary>
        private string CutFileName(string fileName, int finalSize)
        {
            string newFileName = string.Empty;

            // Names of finalSize characters or fewer are returned unchanged. A plain cut is used
            // when there is no dot, or when the extension with its dot is finalSize characters or
            // more and would leave no room for the name. For example, a 200-character name without
            // a dot becomes its first 156 characters. fileName must not be null, because Length is
            // read unconditionally.
            if (fileName.Length > finalSize && (fileName.LastIndexOf('.') < 0 || fileName.Length - fileName.LastIndexOf('.') >= finalSize))
                newFileName = fileName.Substring(0, finalSize);
            else if (fileName.Length > finalSize)
            {
                // tipo is the extension including its dot. For a 200-character name ending in
                // ".pdf", tipo is ".pdf" (4 characters), and the result is the first 152
                // characters plus ".pdf", 156 in total.
                string tipo = fileName.Substring(fileName.LastIndexOf('.'), fileName.Length - fileName.LastIndexOf('.'));
                newFileName = fileName.Substring(0, finalSize - tipo.Length) + tipo;
            }
            else
                newFileName = fileName;

            return newFileName;
        }
    }
}
