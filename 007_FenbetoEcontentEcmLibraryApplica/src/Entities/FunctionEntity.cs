namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Base for function entities. Id is text, not a number, so identifiers are compared and passed
    /// around as strings.
    /// </summary>
    public abstract class AFunctionEntity
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the alias.
        /// </summary>
        /// <value>
        /// The alias.
        /// </value>
        public string Alias { get; set; }
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AFunctionEntity"/> class.
        /// </summary>
        protected AFunctionEntity()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AFunctionEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        protected AFunctionEntity(string id, string name, string alias)
        {
            // Values are assigned without checks; a null or empty id is accepted.
            Id = id;
            Name = name;
            Alias = alias;
        }
        #endregion
    }

    /// <summary>
    /// Function entity with only the base fields; this is the type FunctionCollection.Add creates.
    /// </summary>
    public class FunctionEntity : AFunctionEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionEntity"/> class.
        /// </summary>
        public FunctionEntity()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        public FunctionEntity(string id, string name, string alias)
            : base(id, name, alias)
        {
        }
    }
}
