using System;
namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe para armazenar informações de um Storage.
    /// </summary>
    public class StorageDetailsEntity : AStorageEntity
    {
        #region Propriedades
        /// <summary>
        /// Descrição do Storage.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Sub-Caminho de onde o Storage criará as pastas definidas como limite por Pasta.
        /// </summary>
        public string ChildPath { get; internal set; }

        /// <summary>
        /// Nível de pastas que o Storage irá criar. Padrão 1.
        /// </summary>
        public int ChildLevel { get; private set; }

        /// <summary>
        /// Limite de Pastas onde o Storage irá criar novas pastas.
        /// </summary>
        public int FolderLimit { get; private set; }

        /// <summary>
        /// Limite de arquivos por pasta onde o Storage irá criar novas pastas.
        /// </summary>
        public int FileCount { get; private set; }

        /// <summary>
        /// Tamanho ocupado no Storage.
        /// </summary>
        public double Size { get; private set; }

        /// <summary>
        /// Data de criação do Storage.
        /// </summary>
        public DateTime InsertDate { get; private set; }

        /// <summary>
        /// Data de alteração do Storage.
        /// </summary>
        public DateTime UpdateDate { get; private set; }

        /// <summary>
        /// Indica se o Storage deverá criar sub-pastas de data.
        /// </summary>
        public bool GroupDate { get; private set; }

        /// <summary>
        /// Indica o endereço do mirror.
        /// </summary>
        public string MirrorPath { get; private set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de StorageEntity;
        /// </summary>
        public StorageDetailsEntity()
        {

        }

        /// <summary>
        /// Construtor de StorageEntity;
        /// </summary>
        public StorageDetailsEntity(int? id, string name, string alias, string parentPath, string description, 
            string childPath, int childLevel, int folderLimit, int fileCount, double size, bool allowInsert, 
            DateTime insertDate, DateTime updateDate, bool groupDate, string mirrorPath) : base(id, name, alias, parentPath, allowInsert)
        {
            // Most detail fields have private setters and are fixed here. ChildPath has an
            // internal setter, so code in this assembly may still change it after construction.
            Description = description;
            ChildPath = childPath;
            // ChildLevel, FolderLimit and FileCount are stored without a range check. The
            // parameterless constructor leaves them at zero rather than the default of 1 described
            // for ChildLevel.
            ChildLevel = childLevel;
            FolderLimit = folderLimit;
            FileCount = fileCount;
            // Size is stored as a double exactly as given. This class does not fix its unit.
            Size = size;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            GroupDate = groupDate;
            MirrorPath = mirrorPath;
        }
        #endregion
    }
}
