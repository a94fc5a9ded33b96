namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Informações de Campos.
    /// </summary>
    public class FieldEntity : AFieldEntity
    {
        #region Construtores
        /// <summary>
        /// Construtor de FieldEntity;
        /// </summary>
        public FieldEntity()
        {
        }

        /// <summary>
        /// Construtor de FieldEntity;
        /// </summary>
        public FieldEntity(int? id, string name, string alias, short dataType, int length, int precision, int scale, bool zoomActived,
            int positionBottom, int positionTop, int positionLeft, int positionRight, int order, int? pickListId, string description, string mask,
            bool saveMask, int width, int comparisonOperator, bool ignoreSymbols, bool hasValue) 
                    : base(id, name, alias, dataType, length, precision, scale, zoomActived,
            positionBottom, positionTop, positionLeft, positionRight, order, pickListId, description, mask,
            saveMask, width, comparisonOperator, ignoreSymbols, hasValue)
        {
        }
        #endregion
    }
}
