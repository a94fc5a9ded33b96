using System.Data;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe para armazenar informações de um Storage.
    /// </summary>
    public abstract class AStorageEntity
    {
        #region Propriedades
        /// <summary>
        /// Código numérico do Storage. Gerado automaticamente no banco de dados.
        /// </summary>
        [AllowFilter("storageId", DbType.Int32)]
        public int? Id { get; private set; }

        /// <summary>
        /// Nome do Storage.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Apelido do Storave.
        /// </summary>
        public string Alias { get; private set; }

        /// <summary>
        /// Indica o caminho onde o Storage.
        /// </summary>
        public string ParentPath { get; private set; }

        /// <summary>
        /// Indica se o Storage permite inserir documentos ou arquivos.
        /// </summary>
        public bool AllowInsert { get; private set; }


        /// <summary>
        /// Cache for Applications. It is kept once a non-null result is loaded.
        /// </summary>
        private ApplicationCollection applications;

        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de StorageEntity;
        /// </summary>
        protected AStorageEntity()
        {

        }

        /// <summary>
        /// Construtor de StorageEntity;
        /// </summary>
        protected AStorageEntity(int? id, string name, string alias, string parentPath, bool allowInsert)
        {
            // Id is nullable. The parameterless constructor leaves it null, and because the setter
            // is private, code outside the class cannot fill it in afterwards.
            Id = id;
            Name = name;
            Alias = alias;
            ParentPath = parentPath;
            AllowInsert = allowInsert;
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Retorna as Applications associadas ao Storage
        /// </summary>
        /// <returns></returns>
        public ApplicationCollection Applications(IApplicationBiz applicationBiz)
        {
            // pageCount only satisfies the out parameter and is discarded.
            int? pageCount = 0;
            if (applications == null)
            {
                // Without an Id no query is made and null is returned. A null result is not
                // cached, so the query runs again on each call.
                if (Id != null)
                    applications = applicationBiz.GetByStorage(new ApplicationCollection(), Id.Value, null, out pageCount);
            }

            return applications;
        }
        #endregion
    }
}
