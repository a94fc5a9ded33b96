using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Classe para armazenar informações de PickList.
    /// </summary>
    public class PickListEntity : APickListEntity
    {
        #region Construtores
        /// <summary>
        /// Construtor de PickListEntity;
        /// </summary>
        public PickListEntity()
        {
        }

        /// <summary>
        /// Construtor de PickListEntity;
        /// </summary>
        public PickListEntity(int id, string name, string alias, string fieldNameId, string fieldNameDisplay,
            ModalTypes modalType, bool multiSelection, bool active, PicklistType type)
            : base(id, name, alias, fieldNameId, fieldNameDisplay, modalType, multiSelection, active, type)
        {
        }
        #endregion
    }
}
