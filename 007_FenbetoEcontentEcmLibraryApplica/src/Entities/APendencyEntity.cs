namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System.Data;
    using Library.Helper;

    /// <summary>
    /// Classe para armazenar informações de Pendência.
    /// </summary>
    public abstract class APendencyEntity
    {
        #region Propriedades
        /// <summary>
        /// Código Numérico da Pendência.
        /// </summary>
        [AllowFilter("pendencyId", DbType.Int32)]
        public int Id { get; set; }

        /// <summary>
        /// Nome da Pendência.
        /// </summary>
        [AllowFilter("pendencyName", DbType.String)]
        public string Name { get; set; }

        /// <summary>
        /// Apelido da Pendência.
        /// </summary>
        [AllowFilter("pendencyAlias", DbType.String)]
        public string Alias { get; set; }

        /// <summary>
        /// Alias da Empresa onde a pendência foi gerada.
        /// </summary>
        [AllowFilter("companyAlias", DbType.String)]
        public string CompAlias { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de PendencyEntity;
        /// </summary>
        protected APendencyEntity()
        {
        }

        /// <summary>
        /// Construtor de PendencyEntity;
        /// </summary>
        protected APendencyEntity(int id, string name, string alias)
        {
            // CompAlias is not taken here. Derived detail classes set it after this call, and
            // instances built through this constructor alone leave it null.
            Id = id;
            Name = name;
            Alias = alias;
        }
        #endregion
    }
}
