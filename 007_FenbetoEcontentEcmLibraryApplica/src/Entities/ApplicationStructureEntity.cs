namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Informações da Estrutura de Aplicação.
    /// </summary>
    public class ApplicationStructureEntity
    {
        #region Atributos

        /// <summary>
        /// Código da Aplicação.
        /// </summary>
        public int AppId { get; set; }
        /// <summary>
        /// Código da Aplicação.
        /// </summary>
        public string AppCode { get; set; }

        /// <summary>
        /// Nome da Aplicação.
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// Apelido da Aplicação.
        /// </summary>
        public string AppAlias { get; set; }

        /// <summary>
        /// Código do Gestor.
        /// </summary>
        public int OwnerId { get; set; }

        /// <summary>
        /// Nome do Gestor.
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        /// Apelido do Gestor.
        /// </summary>
        public string OwnerAlias { get; set; }

        /// <summary>
        /// Código da Empresa.
        /// </summary>
        public int CompanyId { get; set; }

        /// <summary>
        /// Nome da Empresa.
        /// </summary>
        public string ComapanyName { get; set; }

        /// <summary>
        /// Apelido da Empresa.
        /// </summary>
        public string CompanyAlias { get; set; }

        /// <summary>
        /// Indica se a Aplicação tem controle de Versão.
        /// </summary>
        public bool VersionControl { get; set; }
        #endregion
        
        /// <summary>
        /// Construtor de ApplicationStructureEntity.
        /// </summary>
        public ApplicationStructureEntity(int appId, string appCode, string appName, string appAlias, int ownerId, string ownerName, string ownerAlias,
            int companyId, string companyName, string companyAlias, bool versionControl)
        {
            // Flat record that does not derive from AApplicationEntity, so it has none of the lazy
            // loaders. OwnerId here is a plain int, unlike the nullable one on the application
            // entity, so a missing owner cannot be expressed.
            AppId = appId;
            AppCode = appCode;
            AppName = appName;
            AppAlias = appAlias;
            OwnerId = ownerId;
            OwnerName = ownerName;
            OwnerAlias = ownerAlias;
            CompanyId = companyId;
            // The companyName argument is stored in ComapanyName, and readers must use that
            // property name.
            ComapanyName = companyName;
            CompanyAlias = companyAlias;
            VersionControl = versionControl;
        }
    }
}
