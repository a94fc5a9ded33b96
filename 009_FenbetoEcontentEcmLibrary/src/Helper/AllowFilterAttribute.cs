using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    /// Atributo para controlar a validação de um filtro.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class AllowFilterAttribute : System.Attribute
    {
        /// <summary>
        /// Nome do atributo.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Tipo do atributo no banco de dados.
        /// </summary>
        public DbType DataType { get; private set; }

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="name">Nome do atributo.</param>
        /// <param name="dataType">Tipo do atributo no banco de dados.</param>
        public AllowFilterAttribute(string name, DbType dataType)
        {
            // Name and DataType are set only here. The private setters keep them fixed once the
            // attribute has been applied to a property.
            this.DataType = dataType;
            this.Name = name;
        }
    }
}
