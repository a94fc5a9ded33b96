using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Classe para armazenar um Campo de Consulta Avançada de PickList.
    /// </summary>
    public class PickListQueryFieldEntity
    {
        #region Propriedades
        /// <summary>
        /// Código Numérico da Consulta.
        /// </summary>
        public int PickListQueryId { get; set; }

        /// <summary>
        /// Nome do Campo.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Operador (=, like, &gt;, ...).
        /// </summary>
        public string OperatorType { get; set; }

        /// <summary>
        /// Tipo de Critério.
        /// </summary>
        public CriteriaTypes CriteriaType { get; set; }

        /// <summary>
        /// Critério.
        /// </summary>
        public string Criteria { get; set; }

        /// <summary>
        /// Ordenação.
        /// </summary>
        public SortTypes SortType { get; set; }

        /// <summary>
        /// Posição na ordenação.
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// União com o próximo filtro.
        /// </summary>
        public UnionTypes Union { get; set; }

        /// <summary>
        /// Máscara.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// Obrigatório.
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Visível.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Ordem do Campo.
        /// </summary>
        public int Order { get; set; }
        #endregion
    }
}
