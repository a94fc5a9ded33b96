/*
 * Links a process to a profile, with the setting text, published file name, audit dates, the
 * user's login and an optional HashCode. The constructor copies each argument into the property of
 * the same name.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class ProcessProfileEntity
    {
        public int ProcessId { get; set; }
        public int ProfileId { get; set; }
        public string Setting { get; set; }
        public string PublishedFile { get; set; }
        public DateTime InsertDate { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UserLogin { get; set; }
        /// <summary>
        /// HashCode is a stored value of its own, unrelated to object.GetHashCode.
        /// </summary>
        public int? HashCode { get; set; }

        public ProcessProfileEntity() { }
        public ProcessProfileEntity(int processId, int profileId, string setting, string publishedFile, DateTime insertDate, DateTime updateDate, string userLogin,
         int? hashCode)
        {
            ProcessId = processId;
            ProfileId = profileId;
            Setting = setting;
            PublishedFile = publishedFile;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            UserLogin = userLogin;
            HashCode = hashCode;
        }
    }
}
