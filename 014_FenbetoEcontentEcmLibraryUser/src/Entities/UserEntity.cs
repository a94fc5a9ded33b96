/*
 * Defines the user hierarchy. AUserEntity holds the login identity shared by all users and is
 * serialized through its data contract. UserEntity is the plain concrete form, UserDetailsEntity
 * adds profile, contact, lock and expiry data, and UserCompletedEntity adds documents, mobile and
 * a redirect on top of that. Each constructor passes the shared fields up to AUserEntity before
 * setting its own, so a deeper type is filled in stages.
 */
using System.Data;
using System.Runtime.Serialization;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;


namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    /// <summary>
    /// KnownType lets DataContractSerializer accept a UserLoggedEntity wherever an AUserEntity is
    /// declared; only members marked DataMember are written.
    /// </summary>
    [DataContract]
    [KnownType(typeof(UserLoggedEntity))]
    public abstract class AUserEntity
    {
        [AllowFilter("userId", DbType.Int32)]
        [DataMember]
        public int Id { get; set; }
        [AllowFilter("userName", DbType.String)]
        [DataMember]
        public string Name { get; set; }
        [AllowFilter("userLogin", DbType.String)]
        [DataMember]
        public string LogOn { get; set; }
        [DataMember]
        public string Domain { get; set; }
        /// <summary>
        /// The base constructor has no companyId parameter, so CompanyId stays 0 unless a subclass
        /// or a caller sets it. UserDetailsEntity sets it; UserEntity does not.
        /// </summary>
        [AllowFilter("companyId", DbType.Int32)]
        [DataMember]
        public int CompanyId { get; set; }
        [DataMember]
        public string Company { get; set; }
        [AllowFilter("userMail", DbType.String)]
        [DataMember]
        public string Mail { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string PasswordHash { get; set; }
        [DataMember]
        public AuthenticationTypes AuthenticationType { get; set; }
        [AllowFilter("userActive", DbType.Boolean)]
        [DataMember]
        public bool Active { get; set; }
        /// <summary>
        /// No constructor in this file sets DisplayLogon; UserLoggedEntity fills it from its token.
        /// </summary>
        [DataMember]
        public string DisplayLogon { get; set; }
        [DataMember]
        public int? PoolId { get; set; }

        protected AUserEntity() { }
        protected AUserEntity(int id, string name, string logOn, string domain, string mail, string company, string password, string passwordHash, AuthenticationTypes authenticationType, bool active, int? poolId)
        {
            Id = id;
            Name = name;
            LogOn = logOn;
            Domain = domain;
            Company = company;
            Mail = mail;
            Password = password;
            PasswordHash = passwordHash;
            AuthenticationType = authenticationType;
            Active = active;
            PoolId = poolId;
        }
    }

    /// <summary>
    /// Concrete user with nothing beyond AUserEntity, created by UserCollection.Add. Its
    /// constructor forwards every argument unchanged.
    /// </summary>
    public class UserEntity : AUserEntity
    {
        public UserEntity() { }
        public UserEntity(int id, string name, string logOn, string domain, string mail, string company, string password, string passwordHash, AuthenticationTypes authenticationType, bool active, int? poolId) :
            base (id, name, logOn, domain, mail, company, password, passwordHash, authenticationType, active, poolId)
        {

        }
    }

    /// <summary>
    /// User with position, registration, country and phone data, audit dates, account flags such as
    /// UpdateToken, SilentLogin, Locked and OnlyIntegration, an optional password expiry and an
    /// optional home page.
    /// </summary>
    public class UserDetailsEntity : AUserEntity
    {
        public string Position { get; set; }
        public string Registration { get; set; }
        public int CountryId { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string PhoneExtension { get; set; }
        /// <summary>
        /// InsertDate and UpdateDate have private setters, so outside this class only the full
        /// constructor can set them. An instance made with the parameterless constructor keeps
        /// DateTime.MinValue in both.
        /// </summary>
        public System.DateTime InsertDate { get; private set; }
        public System.DateTime UpdateDate { get; private set; }
        public bool UpdateToken { get; set; }
        public bool SilentLogin { get; set; }
        public System.DateTime? PasswordExpiration { get; set; }
        public bool Locked { get; set; }
        public bool OnlyIntegration { get; set; }
        public string AuthenticateName { get; set; }
        public int? HomePageId { get; set; }

        public UserDetailsEntity() { }
        /// <summary>
        /// The parameter order differs from the base. Password follows mail, company moves down
        /// beside companyId, and homePageId sits right after poolId. Positional callers must follow
        /// this order.
        /// </summary>
        public UserDetailsEntity(int id, string name, string logOn, string domain, string mail, string password, string passwordHash, AuthenticationTypes authenticationType, bool active, int? poolId,
            int? homePageId,
            string position, int companyId, string company, string registration, int countryId, string country, string phone, string phoneExtension,
            System.DateTime insertDate, System.DateTime updateDate, bool updateToken, bool silentLogin, System.DateTime? passwordExpiration, bool locked,
            bool onlyIntegration, string authenticateName) :
            base(id, name, logOn, domain, mail, company, password, passwordHash, authenticationType, active, poolId)
        {
            Position = position;
            // CompanyId is set here because the AUserEntity constructor has no parameter for it.
            CompanyId = companyId;
            Registration = registration;
            CountryId = countryId;
            Country = country;
            Phone = phone;
            PhoneExtension = phoneExtension;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            UpdateToken = updateToken;
            SilentLogin = silentLogin;
            PasswordExpiration = passwordExpiration;
            Locked = locked;
            OnlyIntegration = onlyIntegration;
            AuthenticateName = authenticateName;
            HomePageId = homePageId;
        }
    }

    /// <summary>
    /// Adds CPF, passport, mobile, a FileId and a silent-login redirect to UserDetailsEntity.
    /// </summary>
    public class UserCompletedEntity : UserDetailsEntity
    {
        public string CPF { get; set; }
        public string Passport { get; set; }
        public string Mobile { get; set; }
        public int? FileId { get; set; }
        /// <summary>
        /// The new modifier hides UserDetailsEntity.HomePageId behind a separate property. Code
        /// holding this object as a UserDetailsEntity reads the base property; code holding it as a
        /// UserCompletedEntity reads this one.
        /// </summary>
        public new int? HomePageId { get; set; }
        
        public string SilentLoginRedirect { get; set; }

        public UserCompletedEntity() { }
        public UserCompletedEntity(int id, string name, string logOn, string domain, string mail, string password, string passwordHash, AuthenticationTypes authenticationType, bool active, int? poolId,
            int? homePageId,
            string position, int companyId, string company, string registration, int countryId, string country, string phone, string phoneExtension,
            System.DateTime insertDate, System.DateTime updateDate, bool updateToken, bool silentLogin, System.DateTime? passwordExpiration, bool locked,
            bool onlyIntegration, string authenticateName, string cpf, string passport, string mobile, int? fileId, string silentLoginRedirect ) :
            base(id, name, logOn, domain, mail, password, passwordHash, authenticationType, active, poolId,homePageId,
            position, companyId, company, registration, countryId, country, phone, phoneExtension,
            insertDate, updateDate, updateToken, silentLogin, passwordExpiration, locked, onlyIntegration, authenticateName)
        {
            CPF = cpf;
            Passport = passport;
            Mobile = mobile;
            FileId = fileId;
            // homePageId reaches both properties: the base constructor sets the hidden
            // UserDetailsEntity.HomePageId, and this line sets the new one. They start equal and
            // differ only if one is assigned later.
            HomePageId = homePageId;
            SilentLoginRedirect = silentLoginRedirect;
        }
    }
}
