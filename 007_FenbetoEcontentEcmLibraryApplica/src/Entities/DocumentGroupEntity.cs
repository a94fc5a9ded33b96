namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    public abstract class ADocumentGroupEntity
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ADocumentGroupEntity"/> class.
        /// </summary>
        protected ADocumentGroupEntity()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ADocumentGroupEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        protected ADocumentGroupEntity(int id, string name)
        {
            Id = id;
            Name = name;
        }
        #endregion
    }

    public class DocumentGroupEntity : ADocumentGroupEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentGroupEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        public DocumentGroupEntity(int id, string name)
            : base(id, name)
        {
        }
    }
}
