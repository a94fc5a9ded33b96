using System;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Base for company entities. Each AllowFilter attribute maps a property to a filter key and a
    /// DbType, and both subtypes inherit these mappings.
    /// </summary>
    public abstract class ACompanyEntity
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [AllowFilter("companyId", System.Data.DbType.String)]
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [AllowFilter("companyName", System.Data.DbType.String)]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the alias.
        /// </summary>
        /// <value>
        /// The alias.
        /// </value>
        [AllowFilter("companyAlias", System.Data.DbType.String)]
        public string Alias { get; set; }
        /// <summary>
        /// Gets or sets the registration.
        /// </summary>
        /// <value>
        /// The registration.
        /// </value>
        [AllowFilter("companyRegistration", System.Data.DbType.String)]
        public string Registration { get; set; }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ACompanyEntity"/> class.
        /// </summary>
        protected ACompanyEntity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ACompanyEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        protected ACompanyEntity(int id, string name, string alias)
        {
            // Registration is not set here. It stays null unless a caller sets it or the
            // CompanyDetailsEntity constructor fills it.
            Id = id;
            Name = name;
            Alias = alias;
        }
        #endregion
    }

    /// <summary>
    /// Company entity with only the base fields; this is the type CompanyCollection.Add creates.
    /// </summary>
    public class CompanyEntity : ACompanyEntity
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="CompanyEntity"/> class.
        /// </summary>
        public CompanyEntity()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CompanyEntity"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        public CompanyEntity(int id, string name, string alias) : base(id, name, alias)
        {
        }
    }

    /// <summary>
    /// Company entity with disabled status, audit dates, an optional file id and the password
    /// policy settings.
    /// </summary>
    public class CompanyDetailsEntity : ACompanyEntity
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CompanyDetailsEntity"/> is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if disabled; otherwise, <c>false</c>.
        /// </value>
        public bool Disabled { get; set; }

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
        /// Gets or sets the file id.
        /// </summary>
        /// <value>
        /// The file id.
        /// </value>
        public int? FileId { get; set; }

        /// <summary>
        /// Gets or sets the comp_pwmin.
        /// </summary>
        /// <value>
        /// The comp_pwmin.
        /// </value>
        public int PasswordMinLength { get; set; }

        /// <summary>
        /// Gets or sets the comp_pwdays.
        /// </summary>
        /// <value>
        /// The comp_pwdays.
        /// </value>
        public int PasswordDaysToExpire { get; set; }

        /// <summary>
        /// Gets or sets the comp_pwretries.
        /// </summary>
        /// <value>
        /// The comp_pwretries.
        /// </value>
        public int PasswordMaxRetries { get; set; }

        /// <summary>
        /// Gets or sets the comp_pwlast.
        /// </summary>
        /// <value>
        /// The comp_pwlast.
        /// </value>
        public int LastPasswordsToCheck { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [comp_pwupper].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [comp_pwupper]; otherwise, <c>false</c>.
        /// </value>
        public bool ObligateUppercase { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [comp_pwlower].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [comp_pwlower]; otherwise, <c>false</c>.
        /// </value>
        public bool ObligateLowercase { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [comp_pwnumbers].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [comp_pwnumbers]; otherwise, <c>false</c>.
        /// </value>
        public bool ObligateNumbers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [comp_pwspecial].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [comp_pwspecial]; otherwise, <c>false</c>.
        /// </value>
        public bool ObligateSpecial { get; set; }

        /// <summary>
        /// Gets or sets the comp_pwexpireinterval.
        /// </summary>
        /// <value>
        /// The comp_pwexpireinterval.
        /// </value>
        public int PasswordExpireWarningTime { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Initializes a new instance of the <see cref="CompanyDetailsEntity"/> class.
        /// </summary>
        public CompanyDetailsEntity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompanyDetailsEntity" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        /// <param name="registration">The registration.</param>
        /// <param name="disabled">if set to <c>true</c> [disabled].</param>
        /// <param name="insertDate">The insert date.</param>
        /// <param name="updateDate">The update date.</param>
        /// <param name="fileId">The file id.</param>
        public CompanyDetailsEntity(int id, string name, string alias, string registration, bool disabled, DateTime insertDate, DateTime updateDate, int? fileId, int passwordMinLength, int passwordDaysToExpire, int passwordMaxRetries, int lastPasswordsToCheck, bool obligateUppercase, bool obligateLowercase, bool obligateNumbers, bool obligateSpecial, int passwordExpireWarningTime)
            : base(id, name, alias)
        {
            // Every value is copied exactly as given. No range checks are made, so zero or
            // negative password settings are stored unchanged.
            Registration = registration;
            Disabled = disabled;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            // fileId may be null and is kept as null.
            FileId = fileId;
            // The constructor takes many adjacent int and bool parameters, so swapping two of them
            // at a call site still compiles. Match the signature order exactly.
            PasswordMinLength = passwordMinLength;
            PasswordDaysToExpire = passwordDaysToExpire;
            PasswordMaxRetries = passwordMaxRetries;
            LastPasswordsToCheck = lastPasswordsToCheck;
            // The four Obligate flags come in this order: uppercase, lowercase, numbers, special.
            // Positional callers must pass them in the same order.
            ObligateUppercase = obligateUppercase;
            ObligateLowercase = obligateLowercase;
            ObligateNumbers = obligateNumbers;
            ObligateSpecial = obligateSpecial;
            // This value is the last parameter and follows the four flags, not the other password
            // numbers.
            PasswordExpireWarningTime = passwordExpireWarningTime;
        }
        #endregion
    }
}
