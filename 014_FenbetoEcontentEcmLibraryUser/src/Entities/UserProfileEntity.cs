/*
 * Assignment of a user to a profile within a company. It keeps the user, profile and company names
 * beside their ids, plus the insert date, and the constructor copies each argument to its
 * property.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class UserProfileEntity
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public int ProfileId { get; set; }

        public string ProfileName { get; set; }
        public DateTime InsertDate { get; set; }
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }

        public UserProfileEntity() { }
        public UserProfileEntity(int userId, string userName, int profileId, string profileName, int companyId, string companyName, DateTime insertDate)
        {
            UserId = userId;
            UserName = userName;
            ProfileId = profileId;
            ProfileName = profileName;
            CompanyId = companyId;
            CompanyName = companyName;
            InsertDate = insertDate;
        }
    }
}
