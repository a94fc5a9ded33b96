/*
 * Keeps field entities in insertion order, typed as the abstract field base so any subclass can be
 * stored. The Add overload builds a FieldEntity from raw column values, appends it through the
 * inherited Add and returns that same instance so the caller can keep using it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Armazena uma coleção de Campos.
    /// </summary>
    public class FieldCollection : Collection<AFieldEntity>
    {
        /// <summary>
        /// Separa cada campo de cada item.
        /// </summary>
        public List<AFieldEntity> All
        {
            // Builds a new List on every read, so adding to or removing from the returned list
            // leaves the collection unchanged.
            get { return this.Items.ToList(); }
        }

        /// <summary>
        /// Adiciona um campo na coleção.
        /// </summary>
        public FieldEntity Add(int? id, string name, string alias, short dataType, int length, int precision, int scale, bool zoomActived,
            int positionBottom, int positionTop, int positionLeft, int positionRight, int order, int? pickListId, string description, string mask,
            bool saveMask, int width, int comparisonOperator, bool ignoreSymbols, bool hasValue)
        {
            // Arguments follow the FieldEntity constructor order exactly; swapping same-typed
            // neighbours, such as the four position ints, would compile but store wrong values.
            var newField = new FieldEntity(id, name, alias, dataType, length, precision, scale, zoomActived,
                                           positionBottom, positionTop, positionLeft, positionRight, order, pickListId,
                                           description, mask, saveMask, width, comparisonOperator, ignoreSymbols, hasValue);
            // With one argument this resolves to the inherited Collection Add, not back to this
            // overload.
            Add(newField);
            return newField;
        }
    }
}
