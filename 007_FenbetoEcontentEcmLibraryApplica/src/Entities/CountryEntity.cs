namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    public class CountryEntity
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CountryEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        public CountryEntity(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
