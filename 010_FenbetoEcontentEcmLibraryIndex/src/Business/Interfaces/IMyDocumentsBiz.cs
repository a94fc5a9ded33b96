using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Interface para implementar metodos para meus documentos.
    /// </summary>
    public interface IMyDocumentsBiz : IMyDocumentsDeleteBiz
    {
        /// <summary>
        /// Adiciona os arquivos na pasta pessoal de acordo com o IdUsuario.
        /// </summary>
        /// <param name="indexesIds">Index ID a ser movido, caso vazio é somente um novo diretorio</param>
        /// <param name="path">Caminho completo dos meus documentos</param>
        /// <param name="observation">Observação</param>
        /// <param name="applicationId">Id da aplicação que faz as alterações</param>
        /// <param name="applicationCode">Código da aplicação que faz as alterações</param>
        /// <param name="ownerId">Id do dono dos documentos que será movidos</param>
        /// <param name="machine">Máquina de onde o documento está sendo movido</param>
        /// <param name="physicalPath">Caminho físico</param>
        /// <param name="fileAlias">Nome do arquivo</param>
        /// <param name="fileSize">Tamanho do arquivo</param>
        /// <param name="source">Origem do arquivo, manual ou criado por um serviço</param>
        /// <param name="user">Usuario que está inserindo o arquivo</param>
        /// <returns>Saves the file.</returns>
        long AddFile(string path, string observation, int applicationId, string applicationCode, int? ownerId, string machine, string physicalPath, string fileAlias, long fileSize, IndexSources source, UserLoggedEntity user, bool removeSource, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Takes userId and userName as separate values as well as a UserLoggedEntity. The plain
        /// values need not match the entity.
        /// </summary>
        long AddFileImportService(string path, string observation, int applicationId, string applicationCode, int? ownerId, string machine, string physicalPath, string fileAlias, long fileSize, IndexSources source, int userId, string userName, UserLoggedEntity user, bool removeSource, CommonLogInformation commonLogInformation);

        /// <summary>
        /// recived (spelled as in the code) selects the received area instead of the owner's own
        /// folders. ownerId is required here, unlike the nullable ownerId of AddFile.
        /// </summary>
        bool CheckLevelExists(string path, string applicationCode, int ownerId, bool recived);

        /// <summary>
        /// Copia uma pasta para o diretório especificado
        /// </summary>
        /// <param name="indexId">Index a ser movido</param>
        /// <param name="currentPath">Caminho atual</param>
        /// <param name="destPath">Caminho de destino</param>
        /// <param name="user">Usuario atual</param>
        /// <param name="machine">Máquina</param>
        void CopyToDirectory(long[] indexId, string currentPath, string destPath, UserLoggedEntity user, string machine, string url, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Copia arquivos para os meus documentos de outro usuário.
        /// </summary>
        /// <param name="indexId">Index a ser movido</param>
        /// <param name="user">User do usuário atual</param>
        /// <param name="newOwnerId">Novo dono da pasta</param>
        /// <param name="newOwnerName">Novo dono da pasta</param>
        /// <param name="machine">Máquina atual</param>
        /// <param name="url">URL que foi movido</param> 
        /// <param name="commonLogInformation"></param>
        void CopyToNewOwner(long[] indexesIds, UserLoggedEntity user, int newOwnerId, string newOwnerName, string machine, string url, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Cria o caminho com diretórios vazios de acordo com o usuário.
        /// </summary>
        /// <param name="path">Caminho para criar os diretórios</param>
        /// <param name="observation">Observação</param>
        /// <param name="applicationId">Id da aplicação que faz as alterações</param>
        /// <param name="applicationCode">Código da aplicação que faz as alterações</param>
        /// <param name="user">User do usuário atual</param>
        /// <param name="userId">Id do usuário, caso seja administrador</param>
        /// <param name="ownerId">Dono da pasta que os documentos pertencem</param>
        /// <param name="machine">Máquina</param>        
        bool CreateFullPath(string path, string observation, int applicationId, string applicationCode, UserLoggedEntity user, int userId, int? ownerId, string machine, bool recived, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Overload keyed by fulltext terms rather than a path. Its first argument is named appCode
        /// rather than applicationCode.
        /// </summary>
        DataTable Get(string appCode, int ownerId, string[] fulltext);

        /// <summary>
        /// Retorna documentos por caminho que não possuem idx_idx_img_ord = null.
        /// </summary>
        /// <param name="path">Caminho das pastas.</param>
        /// <param name="applicationCode">Código da aplicação a pesquisar os documentos.</param>
        /// <param name="ownerId">Id do dono dos documentos.</param>
        /// <returns>Dados sobre todos os arquivos.</returns>
        DataTable Get(string path, string applicationCode, int ownerId, bool? deleted, bool? recived);

        /// <summary>
        /// Retorna as informações de todos os arquivos dentro do diretório especificado e subdiretórios
        /// </summary>
        /// <param name="path">Caminho a ser verificado</param>
        /// <param name="ownerId">Id do dono</param>
        /// <param name="applicationCode">Código da aplicação que será verificada</param>
        /// <param name="top">Caso seja maior que 0 será feito um TOP para retornar somente alguns arquivos</param>
        /// <returns>Todas as informações de todos os arquivos dentro do diretório e subdiretórios selecionado.</returns>
        DataTable GetAllContentInPath(string path, int ownerId, string applicationCode, int top, bool recived);

        /// <summary>
        /// Same arguments as GetAllContentInPath. There, top greater than 0 limits how many rows
        /// come back.
        /// </summary>
        DataTable GetAllFilesInPath(string path, int ownerId, string applicationCode, int top, bool recived);

        /// <summary>
        /// Retorna os arquivos na lixeira
        /// </summary>
        DataTable GetDeleted(int ownerId, string applicationCode);

        /// <summary>
        /// Retorna o nome das pastas em um determinado diretório.
        /// </summary>
        /// <param name="path">Caminho de busca.</param>
        /// <param name="applicationCode">Código da aplicação.</param>
        /// <param name="ownerId">Id do usuário para verificação dos meus documentos.</param>
        /// <returns>Todas as pastas do caminho junto da quantidade de arquivos dentro de cada pasta.</returns>
        DataTable GetFolder(string path, string applicationCode, int ownerId, bool recived);

        /// <summary>
        /// Busca informações de um determinado arquivo
        /// </summary>
        /// <param name="indexId">Id do index</param>
        /// <param name="ownerId">Id do dono que pesquisa</param>
        /// <param name="applicationCode">Código da aplicação que está pesquisando</param>
        DataTable GetIndexInfo(long indexId, int ownerId, string applicationCode);

        /// <summary>
        /// Retorna os arquivos recentes pesquisados de um dono
        /// </summary>
        /// <param name="applicationCode">Código da aplicação da busca</param>
        /// <param name="ownerId">Id do dono dos documentos</param>
        /// <returns></returns>
        DataTable GetRecents(string applicationCode, int ownerId);

        /// <summary>
        /// Retorna os arquivos recebidos de um dono
        /// </summary>
        /// <param name="path">Caminho</param>
        /// <param name="ownerId">Id</param>
        /// <param name="applicationCode">Code</param>
        DataTable GetRecived(string path, int ownerId, string applicationCode);

        /// <summary>
        /// Retorna a quantidade de arquivos que existem em um caminho
        /// </summary>
        int GetTotalFiles(string[] path, int ownerId, string applicationCode);

        /// <summary>
        /// Mover uma pasta para o diretório especificado.
        /// </summary>
        /// <param name="indexId">Index a ser movido</param>
        /// <param name="currentPath">Caminho atual.</param>
        /// <param name="destPath">Caminho a ser enviado</param>
        /// <param name="applicationCode">Identificador da aplicação</param>
        /// <param name="ownerId">Id do usuário a ser movido o caminho true caso seja para outro usuário</param>
        /// <param name="isToOtherUser">Indica se o move é para um proprietário diferente do arquivo</param>
        /// <param name="url">URL que esta sendo movido</param>
        void MoveToDirectory(long[] indexId, string currentPath, string destPath, int ownerId, string applicationCode, bool isToOtherUser, UserLoggedEntity user, string url, bool receivedToMyDoc, CommonLogInformation commonLogInformation);
        /// <summary>
        /// Overload without the receivedToMyDoc flag.
        /// </summary>
        void MoveToDirectory(long[] indexId, string currentPath, string destPath, int ownerId, string applicationCode, bool isToOtherUser, UserLoggedEntity user, string url, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Move os arquivos selecionados para "Meus Documentos" do usuário logado.
        /// </summary>
        /// <param name="indexId">Ids do indexId selecionado</param>
        /// <param name="currentPath">Caminho de origem.</param>
        /// <param name="ownerId">Id do usuário a ser movido o caminho</param>
        /// <param name="destPath">Diretório de destino</param>
        /// <param name="applicationCode">Identificador da aplicação.</param>
        /// <param name="user">Usuario corrente</param>
        /// <param name="url">URL utilizada para movimentar o arquivo.</param>
        void MoveToMyDocuments(long[] indexId, string currentPath, string destPath, int ownerId, string applicationCode, UserLoggedEntity user, string url, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Renomeia o caminho
        /// </summary>
        /// <param name="applicationCode">Código da aplicação que fez a alteração</param>
        /// <param name="indexId">Id do indice</param>
        /// <param name="ownerId">Id do dono</param>
        /// <param name="oldAlias">Nome antigo</param>
        /// <param name="newAlias">Novo nome</param>
        /// <param name="isFile">Indica se estamos alterando o caminho agrupador ou o nome de um arquivo</param>
        void Rename(string applicationCode, long indexId, long fileId, int ownerId, string oldAlias, string newAlias, bool isFile, int directoryLevelReplace, int? assumeUserId, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Restaura um arquivo movido para a lixeira de meus documentos
        /// </summary>
        /// <param name="indexId">ID do index salvo no documento</param>
        /// <param name="user">Usuario corrente</param>
        /// <param name="applicationId">Id da aplicação</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="machine">Máquina que esta movendo</param>
        void Restore(long[] indexId, UserLoggedEntity user, string applicationCode, int applicationId, string machine, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Salva o IndexId.
        /// </summary>
        /// <param name="indexId">Id do indice</param>
        /// <param name="path">Caminho completo da pasta</param>
        /// <param name="observation">Observação</param>
        /// <param name="applicationId">Id da aplicação que faz as alterações</param>
        /// <param name="applicationCode">Código da aplicação que faz as alterações</param>
        /// <param name="typeId">Tipo de indexação</param>
        /// <param name="indexSystemMachine">Maquina da indexação de sistema</param>
        /// <param name="indexSystemBarCode">Código de barras da indexação de sistema</param>
        /// <param name="indexSystemIdentify">Identificador da indexação de sistema</param>
        /// <param name="usingDoc">Copiando do meus documentos para outro</param>
        /// <returns>ID do Meus Documentos (IDX_MY_DOC_ID)</returns>
        long Save(long? indexId, string path, string observation, int applicationId, string applicationCode, int typeId, string indexSystemMachine, string indexSystemBarCode, string indexSystemIdentify, bool usingDoc, int userId, int? ownerId);

        /// <summary>
        /// Adiciona no pool um determinado arquivo.
        /// </summary>
        /// <param name="fileId">Ids correspondente na tabela FILE_INDEX_ENTITY</param>
        /// <param name="applicationId">ID da aplicação</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="applicationAlias">Apelido da aplicação</param>
        /// <param name="machine">Máquina que esta solicitando a movimentação</param>
        void SendFileToPool(long[] indId, long[] fileId, string completePath, int applicationId, string applicationCode, string applicationAlias, string machine, UserLoggedEntity user, CommonLogInformation commonLogInformation, IIndexBiz indexBiz);

        /// <summary>
        /// Altera o dono do arquivo
        /// </summary>
        /// <param name="newOwnerId">Novo dono da pasta</param>
        /// <param name="ownerId">Antigo dono da pasta</param>
        /// <param name="applicationCode">Código da aplicação</param>
        /// <param name="user">User do usuário atual</param>
        /// <param name="url">URL que está</param>
        void SetNewOwner(long[] indexesIds, int newOwnerId, int ownerId, string applicationCode, UserLoggedEntity user, string url, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Atualiza a observação do index
        /// </summary>
        /// <param name="observation">Observação</param>
        /// <param name="user">Usuário responsável</param>
        void UpdateObservation(long[] indexesIds, string observation, UserLoggedEntity user);
    }

    /// <summary>
    /// Holds only the delete operations. IMyDocumentsBiz extends it, so code that only deletes can
    /// depend on this narrower interface.
    /// </summary>
    public interface IMyDocumentsDeleteBiz
    {
        /// <summary>
        /// Deleta os arquivos selecionados, os arquivos não são fisicamente removidos, são enviado para a pasta
        /// de lixeiras.
        /// </summary>
        /// <param name="indexId">Lista dos arquivos selecionados para remoção.</param>
        /// <param name="applicationCode">Código da aplicação correspondente.</param>
        /// <param name="ownerId">Id do dono dos documentos.</param>
        /// <param name="user">Usuario logado.</param>
        void Delete(long[] indexId, int ownerId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Deleta os arquivos selecionados, os arquivos não são fisicamente removidos, são enviado para a pasta
        /// de lixeiras.
        /// </summary>
        /// <param name="indexId">Lista dos arquivos selecionados para remoção.</param>
        /// <param name="applicationCode">Código da aplicação correspondente.</param>
        /// <param name="ownerId">Id do dono dos documentos.</param>
        /// <param name="user">Usuario logado.</param>
        /// <param name="connection">Conexão</param>
        void Delete(long[] indexId, int ownerId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation, Fenbeto.Connection.IFenbetoConnection connection);
        /// <summary>
        /// Deleta uma pasta.
        /// </summary>
        /// <param name="indexList">Array dos itens que estão na pilha.</param>
        /// <param name="applicationCode">Código da aplicação a ser deletada.</param>
        /// <param name="ownerId">Id do usuário que esta deletando a pasta.</param>
        /// <param name="user">Usuario logado.</param>
        void DeleteFolder(long[] indexList, int ownerId, string applicationCode, UserLoggedEntity user, CommonLogInformation commonLogInformation);
    }
}
