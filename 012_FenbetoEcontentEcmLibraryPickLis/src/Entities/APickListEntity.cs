using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Classe para armazenar informações de PickList.
    /// </summary>
    public abstract class APickListEntity
    {
        #region Propriedades
        /// <summary>
        /// Código Numérico do PickList.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Nome do PickList.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Apelido do PickList.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Campo de Identificação (PICK_IDFIELD).
        /// </summary>
        public string FieldNameId { get; set; }

        /// <summary>
        /// Campo de Exibição (PICK_DISPFIELD).
        /// </summary>
        public string FieldNameDisplay { get; set; }

        /// <summary>
        /// Tipo de Controle.
        /// </summary>
        public ModalTypes ModalType { get; set; }

        /// <summary>
        /// Permite seleção múltipla.
        /// </summary>
        public bool MultiSelection { get; set; }

        /// <summary>
        /// PickList Ativo.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Tipo do PickList: Simples ou Avançado.
        /// </summary>
        public PicklistType Type { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de PickListEntity;
        /// </summary>
        protected APickListEntity()
        {
        }

        /// <summary>
        /// Construtor de PickListEntity;
        /// </summary>
        protected APickListEntity(int id, string name, string alias, string fieldNameId, string fieldNameDisplay,
            ModalTypes modalType, bool multiSelection, bool active, PicklistType type)
        {
            Id = id;
            Name = name;
            Alias = alias;
            FieldNameId = fieldNameId;
            FieldNameDisplay = fieldNameDisplay;
            ModalType = modalType;
            MultiSelection = multiSelection;
            Active = active;
            Type = type;
        }
        #endregion
    }
}
