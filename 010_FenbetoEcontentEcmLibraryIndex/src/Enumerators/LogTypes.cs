using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Enumerators
{
    /// <summary>
    /// Every value is explicit and none is 0, so default(LogTypes) names no member. Values run from
    /// 2 to 107.
    /// </summary>
    public enum LogTypes
    {
        /// <summary>
        /// Editar Documento
        /// </summary>
        EditDocument = 2,

        /// <summary>
        /// Reordenar arquivo de um documento
        /// </summary>
        ReorderDocument = 3,

        /// <summary>
        /// Adicionar arquivo a um documento
        /// </summary>
        AddFileDocument = 4,

        /// <summary>
        /// Excluir logico de arquivo
        /// </summary>
        RemovalFileLogic = 5,

        /// <summary>
        /// Juntar índice
        /// </summary>
        JoinIndex = 6,

        /// <summary>
        /// (Re)Indexar - Índice de um documento
        /// </summary>
        ReIndex = 7,

        /// <summary>
        /// (Multi)Indexar - Índice de um documento
        /// </summary>
        MultiIndex = 8,

        /// <summary>
        /// Excluir documento logico
        /// </summary>
        RemovalDocumentLogic = 9,

        /// <summary>
        /// Consulta ao documento
        /// </summary>
        ViewDocument = 10,

        /// <summary>
        /// Importar arquivo por um serviço
        /// </summary>
        ServiceImport = 11,

        /// <summary>
        /// Restauração de documento
        /// </summary>
        RestoreDocument = 12,

        /// <summary>
        /// Importação de documento
        /// </summary>
        ImportDocument = 13,

        /// <summary>
        /// Bloqueio de documento
        /// </summary>
        BlockDocument = 14,

        /// <summary>
        /// Desbloqueio de documento
        /// </summary>
        UnblockDocument = 15,

        /// <summary>
        /// Pre-Indexar - Pre-Índice de um documento
        /// </summary>
        PreIndex = 16,

        /// <summary>
        /// Converter arquivo por um serviço
        /// </summary>
        ServiceConvert = 17,

        /// <summary>
        /// Excluir documento permanente
        /// </summary>
        RemovalDocumentPermanent = 18,

        /// <summary>
        /// Excluir arquivo permanente
        /// </summary>
        RemovalFilePermanent = 19,

        /// <summary>
        /// Excluir arquivo (ReIndexar)
        /// </summary>
        RemovalFileReIndex = 20,

        /// <summary>
        /// Excluir documento (ReIndexar)
        /// </summary>
        RemovalDocumentReIndex = 21,

        /// <summary>
        /// Excluir documento (Juntar)
        /// </summary>
        RemovalDocumentJoin = 22,

        /// <summary>
        /// Bloqueio de documento por bloqueio ad-hoc
        /// </summary>
        BlockDocumentAdHoc = 23,

        /// <summary>
        /// Editar documento por editar ad-hoc
        /// </summary>
        EditDocumentAdHoc = 24,

        /// <summary>
        /// Adicionar nova versão ao arquivo de um documento
        /// </summary>
        AddNewFileVersion = 25,

        /// <summary>
        /// Rollback - Restaura versão anterior de um arquivo
        /// </summary>
        RollbackFileVersion = 26,

        /// <summary>
        /// Enviar documento por email
        /// </summary>
        SendDocumentByEmail = 27,

        /// <summary>
        /// Download de arquivos do documento
        /// </summary>
        DownloadFiles = 28,

        /// <summary>
        /// Excluir documento permanente por service
        /// </summary>
        RemovalDocumentPermanentService = 29,

        /// <summary>
        /// Excluir arquivo permanente por service
        /// </summary>
        RemovalFilePermanentService = 30,

        /// <summary>
        /// Renomear documento na lixeira
        /// </summary>
        RenameFileAlias = 31,

        /// <summary>
        /// Excluir documento (Juntar) por VersionJoin
        /// </summary>
        RemovalDocumentVersionJoin = 32,

        /// <summary>
        /// Juntar com versionamento
        /// </summary>
        VersionJoin = 33,

        /// <summary>
        /// Excluir documento logico por VersionJoin
        /// </summary>
        RemovalDocumentLogicVersionJoin = 34,

        /// <summary>
        /// Juntar com opção de substituir alvo ao invés de substituir origem com o alvo
        /// </summary>
        JoinReplace = 35,

        /// <summary>
        /// 37 is unused; the next member is 38.
        /// </summary>
        DiscardVersion = 36,

        /// <summary>
        /// Copiar documento
        /// </summary>
        CopyDocument = 38,

        /// <summary>
        /// Substituir Arquivos de um documento
        /// </summary>
        ReplaceFiles = 39,

        /// <summary>
        /// Documento impresso na consulta de documento
        /// </summary>
        PrintDocument = 40,

        /// <summary>
        /// Each of these has its own code, so a check against AddFileDocument or ReplaceFiles does
        /// not match these variants.
        /// </summary>
        AddFileDocumentImport = 41,
        AddFileDocumentWebScan = 42,
        AddNewFileVersionImport = 43,
        AddNewFileVersionWebScan = 44,
        DownloadFilesVersion = 45,
        ReplaceFilesImport = 46,
        ReplaceFilesWebScan = 47,
        ViewDocumentEdit = 48,

        /// <summary>
        /// Separate from UnblockDocument (15), just as BlockDocumentAdHoc (23) is separate from
        /// BlockDocument (14).
        /// </summary>
        UnblockDocumentAdHoc = 49,
        ReorderDocumentEdit = 50,

        SendToPool = 51,
        ReceivedFile = 52,

        /// <summary>
        /// Copiar para aplicação
        /// </summary>
        CopyToApplication = 53,

        /// <summary>
        /// Mover para aplicação
        /// </summary>
        MoveToApplication = 54,

        /// <summary>
        /// Substituir arquivos por convert
        /// </summary>
        ReplaceFilesConvert = 55,

        /// <summary>
        /// Usuario AdHoc do watcher (pode usar pra visualizar o documento)
        /// </summary>
        AdhocUserServiceWatcher = 56,

        /// <summary>
        /// Inicio da chamada do WS do destino do service watcher
        /// </summary>
        CallWebServiceServiceWatcher = 57,

        /// <summary>
        /// Termino da chamada do WS do destino do service watcher
        /// </summary>
        SaveWebServiceResultServiceWatcher = 58,

        /// <summary>
        /// Código do service watcher (log de consulta de documento)
        /// </summary>
        ServiceWatcher = 59,

        /// <summary>
        /// Exclusão do documento por service watcher
        /// </summary>
        DeleteServiceWatcher = 60,

        /// <summary>
        /// Criar pasta na Área de Trabalho
        /// </summary>
        CreateFolderMyDocs = 61,

        /// <summary>
        /// Importar na Área de Trabalho
        /// </summary>
        ImportFileMyDocs = 62,

        /// <summary>
        /// Mover files para pasta - Área de Trabalho
        /// </summary>
        MoveFilesToFolderMyDocs = 63,

        /// <summary>
        /// Alterar observação - Área de Trabalho
        /// </summary>
        ChangeObservationMyDocs = 64,

        /// <summary>
        /// Enviar arquivo para usuario - Área de Trabalho
        /// </summary>
        MoveFileToUserMyDocs = 65,

        /// <summary>
        /// Mover received para pasta - Área de Trabalho
        /// </summary>
        MoveReceivedFilesMyDocs = 66,

        /// <summary>
        /// Visualização de arquivo de documento na Área de Trabalho
        /// </summary>
        ViewFileMyDocs = 67,
        /// <summary>
        /// The values 68, 69 and 70 are also reached through the alias names below.
        /// </summary>
        MoveDirectoryToUserMyDocs = 68,
        MoveReceivedDirectoriesMyDocs = 69,
        MoveDirectoriesMyDocs = 70,
        AddNewFileVersionConvert = 71,
        CopyToDirectoryMyDocs = 72,
        CopyToUserMyDocs = 73,
        CopyToApplicationMyDocs = 74,
        /// <summary>
        /// Aliases reuse the values 63, 66, 68, 69 and 70 and take no new number, so numbering
        /// resumes at 75. ToString and Enum.GetName may return either name for a shared value.
        /// </summary>
        MoveMyDocuments = MoveFilesToFolderMyDocs,
        ReceivedMoveMyDoc = MoveReceivedFilesMyDocs,
        MoveFolderToUserMyDocs = MoveDirectoryToUserMyDocs,
        ReceivedMoveFolder = MoveReceivedDirectoriesMyDocs,
        MoveFolder = MoveDirectoriesMyDocs,


        /// <summary>
        /// Erro no WS do destino do service watcher
        /// </summary>
        ErrorCallWebServiceServiceWatcher = 75,

        /// <summary>
        /// 76 follows the error code at 75 and has no summary.
        /// </summary>
        DocumentMigration = 76,

        /// <summary>
        /// Pesquisa de documentos
        /// </summary>
        SearchDocument = 77,

        /// <summary>
        /// Acesso a log do documento
        /// </summary>
        ViewLog = 78,

        /// <summary>
        /// A new member needs a number not used above; 107 is the highest.
        /// </summary>
        AddNewFileVersionSilentLogin = 79,
        AddFileDocumentSilentLogin = 80,
        ReplaceFilesSilentLogin = 81,
        RestoreFile = 82,
        DownloadFilesMyDocuments = 83,
        CreateDocumentPreIndex = 84,
        EditDocumentPreIndex = 85,
        DeleteDocumentPreIndex = 86,
        PrintDocumentPreIndex = 87,
        DownloadDocumentPreIndex = 88,
        SendDocumentEmailPreIndex = 89,
        IncludeFilePreIndex = 90,
        ReplaceFilesPreIndex = 91,
        UpdateDocumentScan = 92,
        UploadCompleted = 93,
        EndDocumentError = 94,
        RestoreIdentifiers = 95,
        DiscardIdentifiers = 96,
        DeleteIdentifiers = 97,
        RestructureError = 98,
        RestructureSuccess = 99,
        RemovalFilePermanentBySilentLogin = 100,
        ReplaceByEditFile = 101,
        AddNewVersionByEditFile = 102,
        ReplaceFileByDigitalSignature = 103,
        AddNewVersionByDigitalSignature = 104,
        CreateDocumentPreIndexDesktop = 105,
        CreateOfficeDocument = 106,
        ListLibraries = 107
    }
}
