using System.Collections.Generic;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    /// Atributo para mapear os atributos de uma classe.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AllowAttribute : System.Attribute
    {
        /// <summary>
        /// Atributos permitidos na classe.
        /// </summary>
        public IList<string> AttributesName { get; private set; }

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="attributesName">Atributos que serão permitidos na classe.</param>
        public AllowAttribute(string[] attributesName)
        {
            // The caller's array is stored by reference, so later changes to that array show
            // through. A null array makes SupportedAttribute throw.
            this.AttributesName = attributesName;
        }

        /// <summary>
        /// Indica se o atributo informado é suportado.
        /// </summary>
        /// <param name="name">Nome do atributo a ser verificado.</param>
        /// <returns>Retorna se o atributo é suportado.</returns>
        public bool SupportedAttribute(string name)
        {
            // Matching uses default string equality, so it is exact and case-sensitive.
            return AttributesName.Contains(name);
        }
    }
}
