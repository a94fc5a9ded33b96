using System.Data;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe para armazenar informações de um Storage.
    /// </summary>
    public class StorageApplicationEntity : AStorageEntity
    {
        #region Propriedades

        /// <summary>
        /// Cache used only by the private Application method below.
        /// </summary>
        private ApplicationEntity application;
        

        /// <summary>
        /// Ordem do Storage.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Código da Aplicação.
        /// </summary>
        [AllowFilter("applicationId", DbType.Int32)]
        public int ApplicationId { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de StorageApplicationEntity;
        /// </summary>
        public StorageApplicationEntity()
        {

        }

        /// <summary>
        /// Construtor de StorageApplicationEntity;
        /// </summary>
        public StorageApplicationEntity(int id, string name, string alias, string parentPath, int order, bool allowInsert, int applicationId) : base(id, name, alias, parentPath, allowInsert)
        {
            // The base fields are set first through the base constructor. Order and ApplicationId
            // keep public setters.
            Order = order;
            ApplicationId = applicationId;
        }
        #endregion

        #region Métodos Privados
        /// <summary>
        /// Retorna a Application associada ao Storage
        /// </summary>
        /// <returns></returns>
        private ApplicationEntity Application(IApplicationBiz applicationBiz)
        {
            int? pageCount = 0;
            if (application == null)
            {
                // No lookup is made without an Id, and a null result is retried on the next call.
                if (Id != null)
                    application = applicationBiz.GetByStorage(application, Id.Value, null, out pageCount);
            }

            return application;
        }
        #endregion
    }
}
