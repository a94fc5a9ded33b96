using System;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Classe para armazenar informações detalhadas de Consulta Avançada de PickList.
    /// </summary>
    public class PickListQueryDetailsEntity : PickListQueryEntity
    {
        #region Propriedades
        /// <summary>
        /// Descrição da Consulta.
        /// </summary>
        public string Details { get; set; }

        /// <summary>
        /// Data de criação da Consulta.
        /// </summary>
        public DateTime InsertDate { get; set; }

        /// <summary>
        /// Data de Alteração da Consulta.
        /// </summary>
        public DateTime UpdateDate { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de PickListQueryDetailsEntity;
        /// </summary>
        public PickListQueryDetailsEntity()
        {
        }

        /// <summary>
        /// Construtor de PickListQueryDetailsEntity;
        /// </summary>
        public PickListQueryDetailsEntity(int id, int pickListId, string name, string alias, string details,
            DateTime insertDate, DateTime updateDate)
            : base(id, pickListId, name, alias)
        {
            Details = details;
            InsertDate = insertDate;
            UpdateDate = updateDate;
        }
        #endregion
    }
}
