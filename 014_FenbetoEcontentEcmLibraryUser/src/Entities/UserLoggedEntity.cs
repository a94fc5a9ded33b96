/*
 * Rebuilds a logged-in user from a session token. The constructor strips the "FenbetoUser="
 * marker, decrypts the rest with TripleDESText under the CriptografyKey app setting, parses the
 * result as XML and copies the elements into properties. IsTheFingerPrintValid then compares the
 * token's fingerprint with one that ProfileHelper builds from the current request.
 */
using System;
using System.Configuration;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Helpers;
using Fenbeto.Security.Criptography;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    [DataContract]
    public class UserLoggedEntity : AUserEntity
    {
        [DataMember]
        public string PermissionsToken { get; set; }

        [DataMember]
        public string Token { get; set; }

        [DataMember]
        public string PhysicalMediaSerialNumber { get; set; }

        [DataMember]
        public int NumberLevelsPool { get; set; }
        
        [DataMember]
        public string PoolCode { get; set; }
        [DataMember]
        public string PoolAlias { get; set; }

        [DataMember]
        public bool SilentLogin { get; set; }

        [DataMember]
        public int? HomePageId { get; set; }
        
        /// <summary>
        /// AssumedUserId, Embed and FingerPrint lack DataMember, so serialization through the data
        /// contract leaves them out.
        /// </summary>
        public int? AssumedUserId { get; set; }
        
        public bool? Embed { get; set; }
        
        public string FingerPrint { get; set; }

        public UserLoggedEntity(string token)
        {
            // A null or empty token leaves every property at its default and raises no error.
            if (string.IsNullOrEmpty(token))
                return;

            try
            {
                // Replace removes every occurrence of the marker, not only a leading one. Token,
                // set below, keeps the original string with the marker.
                var xml = XElement.Parse(new TripleDESText(ConfigurationManager.AppSettings["CriptografyKey"])
                    .Decrypt(token.Replace("FenbetoUser=", "")));

                // Id, Name, LogOn, DisplayLogon, Active, PermissionToken, CompanyId and
                // CompanyAlias are read without null checks. A token missing any of them fails
                // here and ends up in the catch below.
                Id = xml.Element("Id").Value.ToString().ToInt();
                Name = xml.Element("Name").Value.ToString();
                LogOn = xml.Element("LogOn").Value.ToString();
                DisplayLogon = xml.Element("DisplayLogon").Value.ToString();
                Active = xml.Element("Active").Value.ToString().ToBoolean();
                Mail = xml.Element("Mail") != null ? xml.Element("Mail").Value.ToString() : null;
                // Here and below, XML names differ from property names: PermissionToken feeds
                // PermissionsToken, CompanyAlias feeds Company, SerialNumber feeds
                // PhysicalMediaSerialNumber and AssumeUserId feeds AssumedUserId.
                PermissionsToken = xml.Element("PermissionToken").Value;
                CompanyId = xml.Element("CompanyId").Value.ToInt();
                Company = xml.Element("CompanyAlias").Value;
                Token = token;
                PhysicalMediaSerialNumber = xml.Element("SerialNumber") != null ? xml.Element("SerialNumber").Value : null;
                NumberLevelsPool = xml.Element("NumberLevelsPool") != null ? xml.Element("NumberLevelsPool").Value.ToInt() : 0;
                // Convert.ToBoolean accepts only "True" or "False", in any letter case, and throws
                // on anything else, including "1".
                SilentLogin = xml.Element("IsSilentLogin") != null ? Convert.ToBoolean(xml.Element("IsSilentLogin").Value) : false;
                PoolCode = xml.Element("PoolCode") != null ? xml.Element("PoolCode").Value : null;
                PoolAlias = xml.Element("PoolAlias") != null ? xml.Element("PoolAlias").Value : null;
                if (xml.Element("PoolId") != null)
                    PoolId = Convert.ToInt32(xml.Element("PoolId").Value);
                if (xml.Element("HomePageId") != null)
                    HomePageId = xml.Element("HomePageId").Value.ToNullableInt();
                if (xml.Element("AssumeUserId") != null)
                    AssumedUserId = xml.Element("AssumeUserId").Value.ToNullableInt();
                if (xml.Element("Embed") != null)
                    Embed = xml.Element("Embed").Value.ToBoolean();
                FingerPrint = xml.Element("FingerPrint")?.Value.ToString();
            }
            catch (Exception ex)
            {
                // Every failure, whether in decryption, XML parsing or element reading, is
                // rethrown as FenbetoCustomException with code "NotSpecified" and the full
                // exception text.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        public bool IsTheFingerPrintValid()
        {
            // The request fingerprint is never null, so a token without FingerPrint always fails.
            // The comparison is exact, so any change of IP, user agent or language also fails.
            return FingerPrint == ProfileHelper.GetFingerPrintByUserDevice();
        }
    }
}
