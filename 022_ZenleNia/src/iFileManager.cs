namespace ZenleNia
{
    /// <summary>
    /// Most members return results as a single string that callers must parse. Per the summaries,
    /// ReadLocalXmlFile returns JSON, and the proxy getters return an empty string when no proxy is
    /// set.
    /// </summary>
    public interface iFileManager
    {
        string FolderPath { get; set; }

        /// <summary>
        /// Indica se as pastas de Up/Dwn serão limpas automaticamente durante a aplicação.
        /// </summary>
        bool AutoCleanPaths { get; set; }

        /// <summary>
        /// Localização utilizada para efetuar o envio e recebimento de arquivos (Uploads e Downloads).
        /// A pasta Upload && Dwn contem o caminho para pasta de upload e download.
        /// </summary>
        string UploadPaths { get; }
        string OpenFileDialog(bool multiSelect, string initialDirectory, string extensions);
        bool FileExists(string FilePath);
        bool FolderExists(string FolderPath);
        string getNewFileName(string Id, string appCode);
        string getFolderFilesName(string extension);
        string getFoldersName();
        string getDriverName();

        /// <summary>
        /// Cria uma pasta padrão no caminho informado.
        /// Caso já exista não haverá nenhuma ação.
        /// </summary>
        string CreateFolder();
        void FileCopy(string Source, string Destination);

        /// <summary>
        /// Exclui um arquivo no caminho informado.
        /// </summary>
        void DeleteFile(string FilePath);
        string FileInfo(string PathFile);
        int FileBit(string path);
        string ComputerInfo();
        string SystemInfo();

        /// <summary>
        /// Salva o caminho diretorio e o usuario que foi utilizado para gravar nas configurações do
        /// compoemnte de gerencimanto de arquivos.
        /// Para pode usar o metodo de delete
        /// </summary>
        void SavePath(string path, string user);

        /// <summary>
        /// Para excluir o caminho diretorio das configurações do compoementne de gerencimanto de arquivos.
        /// Formato que o caminho deve esta para exluir
        /// path { get; set; }
        /// </summary>
        void DeletePath(string path);

        /// <summary>
        /// Retorna todos os caminhos que foram utilizados até o momento.
        /// </summary>
        string GetPathsCollection();

        /// <summary>
        /// Ler arquivos xml local retornando em formato json.
        /// </summary>
        string ReadLocalXmlFile(string filePath);

        /// <summary>
        /// Obtém o endereço do proxy.
        /// Retorna string vazia caso não exista.
        /// </summary>
        string GetProxyHost();

        /// <summary>
        /// Obtém a porta utilizada pelo proxy.
        /// Retorna string vazia caso não exista.
        /// </summary>
        string GetProxyPort();

        /// <summary>
        /// Obtém os dominios que bypassa o Proxy.
        /// Retorna string vazia caso não exista.
        /// </summary>
        string GetByPassOnLocal();


    }

}
