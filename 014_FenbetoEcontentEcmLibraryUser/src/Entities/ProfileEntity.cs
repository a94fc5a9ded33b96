/*
 * A profile that belongs to one company, with name, description, audit dates, the user's login and
 * a disabled flag. The full constructor copies each argument into its property.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class ProfileEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Unlike AAccessGroupEntity.CompanyId, this CompanyId is not nullable, so every profile
        /// carries a company id, which is 0 when unset.
        /// </summary>
        public int CompanyId { get; set; }
        public string CompanyAlias { get; set; }
        public DateTime InsertDate { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UserLogin { get; set; }
        public bool Disabled { get; set; }

        public ProfileEntity() { }
        public ProfileEntity(int id, string name, string description, int companyId, string companyAlias, DateTime insertDate, DateTime updateDate, 
            string userLogin, bool disabled)
        {
            Id = id;
            Name = name;
            Description = description;
            CompanyId = companyId;
            CompanyAlias = companyAlias;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            UserLogin = userLogin;
            Disabled = disabled;
        }
    }
}
