namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Classe para armazenar um Filtro Automático de PickList (campo do sistema -> parâmetro/coluna da base do PickList).
    /// </summary>
    public class PickListAutoFilterEntity
    {
        #region Propriedades
        /// <summary>
        /// Código Numérico do PickList.
        /// </summary>
        public int PickListId { get; set; }

        /// <summary>
        /// Nome do campo do sistema (APP_ID, USER_ID, USER_LOGIN, ...).
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Nome do dado na base do PickList (coluna ou parâmetro).
        /// </summary>
        public string DataName { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de PickListAutoFilterEntity;
        /// </summary>
        public PickListAutoFilterEntity()
        {
        }

        /// <summary>
        /// Construtor de PickListAutoFilterEntity;
        /// </summary>
        public PickListAutoFilterEntity(int pickListId, string fieldName, string dataName)
        {
            PickListId = pickListId;
            FieldName = fieldName;
            DataName = dataName;
        }
        #endregion
    }
}
