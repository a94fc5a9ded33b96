namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Base for file entities. All fields are plain settable properties, and the file content is
    /// held as a string in RawData.
    /// </summary>
    public abstract class AFileEntity
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; set; }
        /// <summary>
        /// Gets or sets the alias.
        /// </summary>
        /// <value>
        /// The alias.
        /// </value>
        public string Alias { get; set; }
        /// <summary>
        /// Gets or sets the rawdata.
        /// </summary>
        /// <value>
        /// The rawdata.
        /// </value>
        public string RawData { get; set; }
        /// <summary>
        /// Gets or sets the user login.
        /// </summary>
        /// <value>
        /// The user login.
        /// </value>
        public string UserLogin { get; set; }
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AFileEntity"/> class.
        /// </summary>
        protected AFileEntity()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AFileEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="alias">The alias.</param>
        /// <param name="rawdata">The rawdata.</param>
        /// <param name="userLogin">The user login.</param>
        protected AFileEntity(int id, string name, string fileName, string alias, string rawdata, string userLogin)
        {
            // Values are assigned without validation, so null or empty strings are kept as they
            // are.
            Id = id;
            Name = name;
            FileName = fileName;
            Alias = alias;
            // The rawdata parameter fills the RawData property.
            RawData = rawdata;
            UserLogin = userLogin;
        }

        #endregion
    }

    /// <summary>
    /// File entity with only the base fields; this is the type FileCollection.Add creates.
    /// </summary>
    public class FileEntity : AFileEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileEntity"/> class.
        /// </summary>
        public FileEntity()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FileEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="alias">The alias.</param>
        /// <param name="rawdata">The rawdata.</param>
        /// <param name="userLogin">The user login.</param>
        public FileEntity(int id, string name, string fileName, string alias, string rawdata, string userLogin)
            : base(id, name, fileName, alias, rawdata, userLogin)
        {
        }
    }
}
