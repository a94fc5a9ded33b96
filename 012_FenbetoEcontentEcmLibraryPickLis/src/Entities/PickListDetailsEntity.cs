using System;
using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Classe para armazenar informações detalhadas de PickList.
    /// </summary>
    public class PickListDetailsEntity : APickListEntity
    {
        #region Propriedades
        /// <summary>
        /// Descrição do PickList.
        /// </summary>
        public string Details { get; set; }

        /// <summary>
        /// Código numérico da Empresa.
        /// </summary>
        public int? CompId { get; set; }

        /// <summary>
        /// Alias da Empresa.
        /// </summary>
        public string CompAlias { get; set; }

        /// <summary>
        /// Data de criação do PickList.
        /// </summary>
        public DateTime InsertDate { get; set; }

        /// <summary>
        /// Data de Alteração do PickList.
        /// </summary>
        public DateTime UpdateDate { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de PickListDetailsEntity;
        /// </summary>
        public PickListDetailsEntity()
        {
        }

        /// <summary>
        /// Construtor de PickListDetailsEntity;
        /// </summary>
        public PickListDetailsEntity(int id, string name, string alias, string fieldNameId, string fieldNameDisplay,
            ModalTypes modalType, bool multiSelection, string details, int? compId, string compAlias,
            DateTime insertDate, DateTime updateDate, bool active, PicklistType type)
            : base(id, name, alias, fieldNameId, fieldNameDisplay, modalType, multiSelection, active, type)
        {
            Details = details;
            CompId = compId;
            CompAlias = compAlias;
            InsertDate = insertDate;
            UpdateDate = updateDate;
        }
        #endregion
    }
}
