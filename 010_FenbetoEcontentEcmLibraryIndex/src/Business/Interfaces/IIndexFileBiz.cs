using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Interface responsável por gerenciar os arquivos de indexação
    /// </summary>
    public interface IIndexFileBiz
    {
        #region Add

        /// <summary>
        /// Overload that takes a caller-supplied connection (outterConnection), unlike the overload
        /// below it. It has no thumbnail path or recognition argument. signed defaults to false.
        /// The long it returns is a single value, where AddFiles returns a list.
        /// </summary>
        long AddFile(long indexId, string sourceFilePath, bool removeSource, string aliasFile, long fileSize, string userName, int sourceId, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, IFenbetoConnection outterConnection, string position, CommonLogInformation commonLogInformation, bool signed = false);

        /// <summary>
        /// Overload with thumbnailPath and recognition but no connection argument. signed also
        /// defaults to false here.
        /// </summary>
        long AddFile(long indexId, string sourceFilePath, string thumbnailPath, bool removeSource, string recognition, string aliasFile, long fileSize, string userName, int sourceId, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, string position, CommonLogInformation commonLogInformation, bool signed = false);

        /// <summary>
        /// Copia os arquivos do nvdworkstation para a pasta físico correspondente e retorna a colletion de IndexFile já com ID, PagesNumber e FileSize.
        /// </summary>
        /// <param name="indexId">Index Id</param>
        /// <param name="indexSourceFiles">Lista dos arquivos a serem copiados.</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="removeSource">Remove os arquivos da pasta origem</param>
        /// <param name="applicationId">Perfil da aplicação</param>
        /// <param name="userId">Usuário logado</param>
        /// <param name="userAssumeId">Usuário logado que está assumindo no momento</param>
        /// <returns>List<long> com os ids dos arquivos adicionados.</returns>
        List<long> AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int applicationId, string applicationCode, bool removeSource, int userId, int? userAssumeId, IFenbetoConnection connection, LogTypes? logType, string position, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Copia os arquivos do nvdworkstation para a pasta físico correspondente e retorna a collection de IndexFile já com ID, PagesNumber e FileSize.
        /// </summary>
        /// <param name="indexId">Index Id</param>
        /// <param name="indexSourceFiles">Lista dos arquivos a serem copiados.</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="removeSource">Remove os arquivos da pasta origem</param>
        /// <param name="applicationId">Perfil da aplicação</param>
        /// <param name="user">Usuário logado</param>
        /// <returns>List<long> com os ids dos arquivos adicionados.</returns>
        List<long> AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int applicationId, string applicationCode, bool removeSource, UserLoggedEntity user, IFenbetoConnection connection, LogTypes? logType, string position, CommonLogInformation commonLogInformation, bool replaceAll = false);

        /// <summary>
        /// Copia os arquivos do nvdworkstation para a pasta físico correspondente, salva na tabela.
        /// </summary>
        /// <param name="indexId">Index Id</param>
        /// <param name="indexSourceFiles">Lista dos arquivos a serem copiados.</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="applicationId">Perfil de aplicação para as pastas</param>
        /// <param name="user">Usuário logado</param>
        void AddFiles(long indexId, IndexSourceFileCollection indexSourceFiles, int applicationId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Takes the same inputs as the void AddFiles, plus a logType that is required here rather
        /// than nullable. There is no removeSource flag and no connection.
        /// </summary>
        void AddFilesBefore(long indexId, IndexSourceFileCollection indexSourceFiles, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Takes both the files to add (indexSourceFiles) and the files to remove (filesToRemove)
        /// in one call. It also takes the url and a required logType.
        /// </summary>
        void OverwriteFiles(long indexId, IndexSourceFileCollection indexSourceFiles, IndexFilePrintCollection filesToRemove, int applicationId, string applicationCode, UserLoggedEntity user, string url, LogTypes logType, CommonLogInformation commonLogInformation);

        #endregion

        #region Others

        /// <summary>
        /// Builds an IndexFileCollection from raw rows. The ResultType argument is passed through
        /// with the table, so the same DataTable can be bound in different shapes.
        /// </summary>
        IndexFileCollection BindCollection(System.Data.DataTable data, ResultType type);

        #endregion

        #region Delete

        /// <summary>
        /// permanent and removePhysical are separate flags, so a caller can set either one without
        /// the other. logType is nullable.
        /// </summary>
        void Delete(long id, int applicationId, string applicationCode, bool permanent, bool removePhysical, LogTypes? logType, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Array form of the single-id Delete, with the same flags applied to every id.
        /// </summary>
        void Delete(long[] ids, int applicationId, string applicationCode, bool permanent, bool removePhysical, LogTypes? logType, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Array overload without the removePhysical flag. Callers of this form cannot set that
        /// flag.
        /// </summary>
        void Delete(long[] ids, int applicationId, string applicationCode, bool permanent, LogTypes? logType, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Deletes by index rather than by file id. It takes user and log information, like the
        /// id-based Delete overloads.
        /// </summary>
        void DeleteByIndexId(long indexId, int applicationId, string applicationCode, bool permanent, LogTypes? logType, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Connection overload that takes no applicationId, user, logType or CommonLogInformation.
        /// So nothing about the acting user can be passed from here.
        /// </summary>
        void DeleteByIndexId(long indexId, string applicationCode, bool permanent, IFenbetoConnection connection);

        #endregion

        #region Get

        /// <summary>
        /// Retorna o caminho físicodo arquivo
        /// </summary>
        /// <param name="indexFile">Entidade contendo as informações necessárias.</param>
        /// <param name="storage">Informações do storage para montar o caminho.</param>
        /// <returns>Retorna o caminho físicodo arquivo</returns>
        string GetFileFullPath(IndexFileEntity indexFile, Library.Application.Entities.StorageEntity storage);

        /// <summary>
        /// Retorna o caminho físicodo arquivo
        /// </summary>
        /// <param name="id">ID do arquivo</param>
        /// <param name="applicationId">ID da aplicação que o arquivo pertence</param>
        /// <returns>Retorna o caminho físicodo arquivo</returns>
        string GetFileFullPath(long id, int applicationId, string applicationCode, bool isVersion = false);

        /// <summary>
        /// TResult is inferred from the result argument, so callers choose the return type by the
        /// instance they pass in.
        /// </summary>
        TResult Get<TResult>(TResult result, long id, int applicationId, string applicationCode);

        /// <summary>
        /// Retorna a quantidade de página de acordo com a extensão.
        /// </summary>
        /// <param name="filePath">Diretório físico do arquivo.</param>
        /// <param name="extension">Extensão do arquivo.</param>
        /// <returns>Quantidade de página</returns>
        long GetFilePageQuantity(string filePath, string extension);

        /// <summary>
        /// GetFiles
        /// </summary>
        /// <param name="list">Lista de arquivo</param>
        /// <param name="indexId">Id do Index</param>
        /// <returns>List<IndexFilePrint></returns>
        IndexFilePrintCollection GetFiles(long indexId, int applicationId, string applicationCode);

        /// <summary>
        /// GetFiles
        /// </summary>
        /// <param name="list">List file IDs</param>
        /// <returns>List<IndexFilePrint></returns>
        IndexFilePrintCollection GetFiles(string list, int applicationId, string applicationCode, bool isVersion);

        /// <summary>
        /// Get files with deleted
        /// </summary>
        /// <param name="indexId">Id do index</param>
        /// <returns>IndexFilePrintCollection</returns>
        IndexFilePrintCollection GetFilesWithDeleted(long indexId, int applicationId, string applicationCode);

        /// <summary>
        /// Returns the raw DataTable rather than an entity. Callers read its columns directly.
        /// </summary>
        System.Data.DataTable GetFileVerion(long id, string applicationCode);

        /// <summary>
        /// Retorna informações da versão de um arquivo
        /// </summary>
        /// <param name="id">idArquivoIndice</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <returns></returns>
        TResult GetFileVerionById<TResult>(TResult result, long id, string applicationCode);

        /// <summary>
        /// Takes a file id and returns a raw DataTable, like GetFileVerion.
        /// </summary>
        System.Data.DataTable GetFileRelatedFileVersion(long fileId, string applicationCode);

        /// <summary>
        /// Retorna um arquivo para impressão com todas as regras
        /// </summary>
        /// <param name="id"></param>
        /// <param name="applicationId"></param>
        /// <param name="applicationCode"></param>
        /// <returns></returns>
        IndexFilePrintEntity GetFilePrint(long id, int applicationId, string applicationCode);

        /// <summary>
        /// Retorna um arquivo versionado para impressão com todas as regras
        /// </summary>
        /// <param name="id"></param>
        /// <param name="applicationId"></param>
        /// <param name="applicationCode"></param>
        /// <returns></returns>
        IndexFilePrintEntity GetFileVersionPrint(long id, int applicationId, string applicationCode);

        /// <summary>
        /// Retorna os arquivos no IIF
        /// </summary>
        /// <param name="indexId"></param>
        /// <param name="applicationId"></param>
        /// <param name="applicationCode"></param>
        /// <returns></returns>
        TResult GetByIndex<TResult>(TResult result, long indexId, Filter filter, out int? count, int applicationId, string applicationCode);

        /// <summary>
        /// type defaults to ResultType.One when omitted.
        /// </summary>
        TResult GetByIndex<TResult>(TResult result, long indexId, int applicationId, string applicationCode, ResultType type = ResultType.One);

        /// <summary>
        /// Connection overload. type has no default here because an optional parameter cannot come
        /// before the required connection.
        /// </summary>
        TResult GetByIndex<TResult>(TResult result, long indexId, int applicationId, string applicationCode, ResultType type, IFenbetoConnection connection);

        /// <summary>
        /// Unlike GetByIndex, type has no default in this overload.
        /// </summary>
        TResult GetByIndexWithDeleted<TResult>(TResult result, long indexId, int applicationId, string applicationCode, ResultType type);

        /// <summary>
        /// Retorna o total de arquivos que tem um determinado index
        /// </summary>
        /// <param name="indexId">Id do index</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <returns></returns>
        long GetIndexFileCount(long indexId, string applicationCode);

        /// <summary>
        /// indexId is an int here while every other member takes it as long. Ids above int.MaxValue
        /// (2,147,483,647) cannot be passed to this method.
        /// </summary>
        System.Data.DataTable GetOrderAndIdFiles(int indexId, string applicationCode);

        #endregion

        #region NewFileVersion

        /// <summary>
        /// Altera todos os arqivos de um index, duplica no historico, renomeando removesource com .old 
        /// e altera o IDX_IMG_ID do arquivo principal para o id generico da view
        /// </summary>
        /// <param name="moveIdxImgIds">array de string</param>
        /// <param name="newIdxImgIds">array de string</param>
        /// <param name="filesCollection">Colletion de IndexSourceFile</param>
        /// <param name="indexId"></param>
        /// <param name="updateIdxImgIdOnly"></param>
        /// <param name="removeSource"></param>
        /// <param name="applicationId"></param>
        /// <param name="applicationCode"></param>
        /// <param name="currentUserId"></param>
        /// <param name="assumeUserId"></param>
        List<long> NewFileVersion(IndexSourceFileCollection indexSourceFiles, long indexId, bool updateIdxImgIdOnly, bool removeSource, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Same as the overload above, plus moveIdxImgIds passed as a single string rather than an
        /// array. It returns the list of ids.
        /// </summary>
        List<long> NewFileVersion(IndexSourceFileCollection indexSourceFiles, string moveIdxImgIds, long indexId, bool updateIdxImgIdOnly, bool removeSource, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Takes the acting user as plain ids rather than UserLoggedEntity. assumeUserId is null
        /// when no other user is being assumed. Both id lists are single strings, and nothing is
        /// returned.
        /// </summary>
        void NewFileVersion(string moveIdxImgIds, string newIdxImgIds, long indexId, bool updateIdxImgIdOnly, string applicationCode, int currentUserId, int? assumeUserId, CommonLogInformation commonLogInformation);

        /// <summary>
        /// version and versionToLog are separate arguments, so the version written to the log can
        /// differ from the one rolled back to.
        /// </summary>
        void RollbackFileVersion(string moveIdxImgIds, string newIdxImgIds, long indexId, int version, int versionToLog, int applicationId, string applicationCode, string referer, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// xmlLogAdditional lets the caller attach extra XML to the log entry. fileName is passed
        /// in by the caller rather than looked up from fileId.
        /// </summary>
        void DiscardFileVersion(long fileId, string fileName, int version, XElement xmlLogAdditional, long indexId, int applicationId, string applicationCode, string referer, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Returns only a yes/no for the given file and application code. It takes no applicationId
        /// or user.
        /// </summary>
        bool VerifyRemovePhysicalPermited(long fileId, string applicationCode);
        #endregion

        /// <summary>
        /// Faz a ordenação dos arquivos, colocando a imagem passada por parâmetro em primeiro
        /// </summary>
        /// <param name="indId">ID da indexação dos arquivos</param>
        /// <param name="fileIndexIds">Ids dos arquivos da indexação</param>
        /// <param name="position">Forma de ordenação (First, Last)</param>
        /// <param name="applicationId"></param>
        /// <param name="applicationCode"></param>
        /// <param name="user"></param>
        /// <param name="commonLogInformation"></param>
        void REOrder(long indId, long[] fileIndexIds, FilePositions position, int applicationId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Same as the overload above, plus singleMessageXml.
        /// </summary>
        void REOrder(long indId, long[] fileIndexIds, FilePositions position, int applicationId, string applicationCode, UserLoggedEntity user, string singleMessageXml, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Faz a ordenação dos arquivos, colocando a imagem passada por parâmetro em primeiro
        /// </summary>
        /// <param name="indId">ID da indexação dos arquivos</param>
        /// <param name="fileIndexIds">Ids dos arquivos da indexação</param>
        /// <param name="order"> a ser definida os ids da indexaçao</param>
        /// <param name="applicationId"></param>
        /// <param name="applicationCode"></param>
        /// <param name="user">Usuario atual</param>
        /// <param name="logType">Tipo do log</param>
        void REOrder(long indId, long[] fileIndexIds, int order, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Atualiza o nome do arquivo
        /// </summary>
        /// <param name="indexId"></param>
        /// <param name="indexFileId"></param>
        /// <param name="applicationCode"></param>
        /// <param name="oldAliasFile"></param>
        /// <param name="newAliasFile"></param>
        void UpdateFileAlias(long indexId, long indexFileId, string applicationCode, string oldAliasFile, string newAliasFile, CommonLogInformation commonLogInformation);

        /// <summary>
        ///  Retorna o thumbnail de um arquivo
        /// </summary>
        /// <param name="id">Id do arquivo</param>
        /// <param name="applicationId">Perfil de aplicação</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <returns>Byte[] com o thumbnail</returns>
        /// <exception cref="ArgumentException">Exceção caso o id seja inválido</exception>
        /// <exception cref="ApplicationException">Exception caso ouver otras exception, encapsulando</exception>
        string GetThumbnail(int id, int applicationId, string applicationCode);

        /// <summary>
        /// Retorna os thumbnails de todas as image de uma aplicação.
        /// </summary>
        /// <param name="indexId">Id do index</param>
        /// <param name="applicationId">Perfil de aplicação</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <returns>Array de byte[] com todos os thumbnails</returns>
        /// <exception cref="ArgumentException">Exceção caso indexId seja inválido</exception>
        /// <exception cref="ApplicationException">Exceção caso dê outra excessão encapsula em ApplicationException</exception>
        string[] GetThumbnails(long indexId, int applicationId, string applicationCode);

        /// <summary>
        /// Salvar o thumbnail partindo de um caminho
        /// </summary>
        /// <param name="id">id da imagem</param>
        /// <param name="filePath">Caminho</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <returns>Caminho do thumbnail</returns>
        string SaveThumbnailFromPath(long id, string filePath, string applicationCode);

        /// <summary>
        /// Caminho do arquivo para impressão
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        System.IO.Stream SetFooterPdf(string fullPath, long indexId, int applicationId, string applicationCode, string footerTextTemplate, int userId, string pageTranslate, IIndexBiz indexBiz, IMyDocumentsBiz myDocumentsBiz = null, bool checkDigitalSign = true);

        /// <summary>
        /// Método para montar um pdf para impressão
        /// </summary>
        /// <param name="sourceFiles">Listagem dos caminhos para os arquivos originais</param>
        /// <param name="destinyFilePath">Local a ser escrito o novo arquivo</param>
        /// <param name="pagesNumber">Total de páginas no arquivo montado</param>
        /// <param name="fileSize">Total de páginas no arquivo montado</param>
        /// <param name="convertedFileCount">Quantidade de arquivos convertidos</param>
        /// <param name="applicationId">Id da aplicação</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="indexBiz">indexBiz</param>
        /// <param name="myDocumentsBiz">myDocumentsBiz</param>
        /// <returns>(object[] filesPrinted, object[] filesNoPrinted)</returns>
        (object[] filesPrinted, object[] filesNoPrinted) MergeFilesToPrintPdf(IndexFilePrintEntity[] sourceFiles, string destinyFilePath, out int pagesNumber, out int fileSize, out int convertedFileCount, int applicationId, string applicationCode, string footerTextTemplate, int userId, string pageTranslate, IIndexBiz indexBiz, IMyDocumentsBiz myDocumentsBiz = null);
    }
}
