namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe com a estrutura de tabela Owner do eContentBD.
    /// </summary>
    public class OwnerTypeEntity
    {
        #region Atributos
        /// <summary>
        /// Id da empresa. Código da Empresa.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Nome empresa. Utilizado no Combo de Seleção no aplicativo de Indexação.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Alias da empresa. Utilizado na Automação de Comandos no aplicativo de Importação.
        /// </summary>
        public string Alias { get; set; }

        #endregion

        #region Construtores
        /// <summary>
        /// Construtor para OwnerTypeEntity.
        /// </summary>
        public OwnerTypeEntity()
        {
        }

        /// <summary>
        /// Construtor para OwnerTypeEntity.
        /// </summary>
        public OwnerTypeEntity(int id, string name, string alias)
        {
            // Plain copy with no validation. Any id and null name or alias are stored as given.
            Id = id;
            Name = name;
            Alias = alias;
        }
        #endregion
    }
}
