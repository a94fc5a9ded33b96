namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Classe para armazenar informações de Consulta Avançada de PickList.
    /// </summary>
    public class PickListQueryEntity
    {
        #region Propriedades
        /// <summary>
        /// Código Numérico da Consulta.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Código Numérico do PickList.
        /// </summary>
        public int PickListId { get; set; }

        /// <summary>
        /// Nome da Consulta.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Apelido da Consulta.
        /// </summary>
        public string Alias { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de PickListQueryEntity;
        /// </summary>
        public PickListQueryEntity()
        {
        }

        /// <summary>
        /// Construtor de PickListQueryEntity;
        /// </summary>
        public PickListQueryEntity(int id, int pickListId, string name, string alias)
        {
            Id = id;
            PickListId = pickListId;
            Name = name;
            Alias = alias;
        }
        #endregion
    }
}
