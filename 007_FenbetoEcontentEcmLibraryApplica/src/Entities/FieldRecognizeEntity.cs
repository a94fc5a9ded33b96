
/*
 * Extends the field base with SerializeFile, the serialized form of a recognizable field in the
 * file model. Its full constructor takes id and pickListId as plain ints, which are widened to the
 * base's nullable ints. A field built that way therefore always has an Id and a PickListId, so the
 * base PickList method will always attempt a lookup.
 */
namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Informações de Campos.
    /// </summary>
    public class FieldRecognizeEntity : AFieldEntity
    {
        #region Propriedades

        /// <summary>
        /// Serialização do campo Reconhecivel no Modelo de Arquivo.
        /// </summary>
        public string SerializeFile { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de FieldEntity;
        /// </summary>
        public FieldRecognizeEntity()
        {
        }

        /// <summary>
        /// Construtor de FieldEntity;
        /// </summary>
        public FieldRecognizeEntity(int id, string name, string alias, short dataType, int length, int precision, int scale, bool zoomActived,
            int positionBottom, int positionTop, int positionLeft, int positionRight, int order, int pickListId, string description, string serializeFile, string mask, bool saveMask, 
            int width, int comparisonOperator, bool ignoreSymbols, bool hasValue)
            : base(id, name, alias, dataType, length, precision, scale, zoomActived, positionBottom, positionTop, positionLeft, positionRight, order, pickListId, description, mask, saveMask, width, comparisonOperator, ignoreSymbols, hasValue)
        {
            // Runs after the base constructor has set the shared values; serializeFile comes
            // between description and mask in this constructor's parameter list, unlike the base
            // order.
            SerializeFile = serializeFile;
        }
        #endregion
    }
}
