using System;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Base for owner entities. Only Id and Name carry AllowFilter mappings, so Alias is not
    /// exposed as a filter through that attribute.
    /// </summary>
    public abstract class AOwnerEntity
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [AllowFilter("ownerId", System.Data.DbType.String)]
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [AllowFilter("ownerName", System.Data.DbType.String)]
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
        /// Initializes a new instance of the <see cref="AOwnerEntity"/> class.
        /// </summary>
        protected AOwnerEntity()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AOwnerEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        protected AOwnerEntity(int id, string name, string alias)
        {
            // Values are assigned as given, without checks.
            Id = id;
            Name = name;
            Alias = alias;
        }
        #endregion
    }

    /// <summary>
    /// Owner entity with only the base fields; this is the type OwnerCollection.Add creates.
    /// </summary>
    public class OwnerEntity : AOwnerEntity
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="OwnerEntity"/> class.
        /// </summary>
        public OwnerEntity()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OwnerEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        public OwnerEntity(int id, string name, string alias) : base(id, name, alias)
        {
        }
    }

    /// <summary>
    /// Owner entity with company, type, disabled status, registration and audit dates. CompanyId
    /// and TypeId are plain ints and cannot be null.
    /// </summary>
    public class OwnerDetailsEntity : AOwnerEntity
    {
        /// <summary>
        /// Gets or sets the company id.
        /// </summary>
        /// <value>
        /// The company id.
        /// </value>
        public int CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        /// <value>
        /// The name of the company.
        /// </value>
        public string CompanyName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="OwnerDetailsEntity"/> is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if disabled; otherwise, <c>false</c>.
        /// </value>
        public bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets the registration.
        /// </summary>
        /// <value>
        /// The registration.
        /// </value>
        public string Registration { get; set; }

        /// <summary>
        /// Gets or sets the type id.
        /// </summary>
        /// <value>
        /// The type id.
        /// </value>
        public int TypeId { get; set; }

        /// <summary>
        /// Gets or sets the name of the type.
        /// </summary>
        /// <value>
        /// The name of the type.
        /// </value>
        public string TypeName { get; set; }

        /// <summary>
        /// Gets or sets the insert date.
        /// </summary>
        /// <value>
        /// The insert date.
        /// </value>
        public DateTime InsertDate { get; set; }

        /// <summary>
        /// Gets or sets the update date.
        /// </summary>
        /// <value>
        /// The update date.
        /// </value>
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OwnerDetailsEntity"/> class.
        /// </summary>
        public OwnerDetailsEntity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OwnerDetailsEntity" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        /// <param name="companyId">The company id.</param>
        /// <param name="companyName">Name of the company.</param>
        /// <param name="disabled">if set to <c>true</c> [disabled].</param>
        /// <param name="registration">The registration.</param>
        /// <param name="typeId">The type id.</param>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="insertDate">The insert date.</param>
        /// <param name="updateDate">The update date.</param>
        public OwnerDetailsEntity(int id, string name, string alias, int companyId, string companyName, bool disabled, string registration, int typeId, string typeName, DateTime insertDate, DateTime updateDate)
            : base(id, name, alias)
        {
            // CompanyName and TypeName are copies supplied by the caller. They are not looked up
            // from CompanyId or TypeId and can disagree with them.
            CompanyId = companyId;
            CompanyName = companyName;
            // The remaining values are stored unchanged, with no checks on dates or ids.
            Disabled = disabled;
            Registration = registration;
            TypeId = typeId;
            TypeName = typeName;
            InsertDate = insertDate;
            UpdateDate = updateDate;
        }
    }
}
