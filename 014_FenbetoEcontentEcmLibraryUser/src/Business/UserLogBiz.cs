/*
 * Wraps the user-log data access: it reads log entries, saves them with or without a caller's open
 * connection, and builds XML snapshots to store with them. GetXml and GetProfileXml only build
 * strings, and callers such as UserProfileBiz pass the result as the xml argument of Save. The
 * three Save overloads chain into each other, so every write reaches the same data access method.
 * A FenbetoCustomException from the data access is rethrown as a new one with code NotSpecified
 * and the original exception text as its message; other exception types pass through unchanged.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using Fenbeto.CustomException;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    public class UserLogBiz : IUserLogBiz
    {
        private readonly IUserLogDataAccess _dataAccess;

        ///<summary>
        ///Default constructor.
        ///</summary>
        public UserLogBiz(IUserLogDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        ///<summary>
        /// Get User Logs.
        ///</summary>
        public DataTable get(string userLogOn, string userAdmin, DateTime? startDate, DateTime? endDate, UserLogTypes? logType, Filter filter, out int? count)
        {
            DataTable result = null;
            count = 0;

            try
            {
                // The data access sets both the table and count through its out parameter,
                // replacing the null and zero assigned above.
                result = _dataAccess.Get(userLogOn, userAdmin, startDate, endDate, logType, filter, out count);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            return result;
        }

        ///<summary>
        /// Save log.
        ///</summary>
        public void Save(int userId, string userLogOn, UserLogTypes? logType, int adminUserId, string userAdmin, CommonLogInformation logInfo)
        {
            // Records an entry with no access group and no XML snapshot by forwarding nulls for
            // both to the overload below, which in turn supplies no connection.
            Save(userId, userLogOn, logType, adminUserId, userAdmin, null, null, logInfo);
        }

        ///<summary>
        // Save log.
        /// </summary>
        public void Save(int userId, string userLogOn, UserLogTypes? logType, int adminUserId, string userAdmin, int? accessGroupId, string xml, CommonLogInformation logInfo)
        {
            try
            {
                _dataAccess.Save(userId, userLogOn, logType, adminUserId, userAdmin, accessGroupId, xml, logInfo, null);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        ///<summary>
        // Save log.
        /// </summary>
        public void Save(int userId, string userLogOn, UserLogTypes? logType, int adminUserId, string userAdmin, int? accessGroupId, string xml, CommonLogInformation logInfo, IFenbetoConnection connection)
        {
            try
            {
                // Hands the caller's connection to the data access so the entry is written with
                // the caller's other work on it, as UserProfileBiz.Save does inside its
                // transaction.
                _dataAccess.Save(userId, userLogOn, logType, adminUserId, userAdmin, accessGroupId, xml, logInfo, connection);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// Create the xml that will be save in the log from the user manager.
        /// </summary>
        public string GetXml(string name, string logOn, int companyId, int authenticateType, string mail,
            int? applicationPoolId, int countryId, string registration, string position, string passport, string cpf,
            string mobile, string phone, string phoneExtension, int? homePageId, bool silentLogin, bool onlyIntegration)
        {
            // name, logOn and mail go in unchanged, and XAttribute throws ArgumentNullException
            // for a null value, so those three must not be null.
            var userNode = new XElement("user");
            userNode.Add(new XAttribute("name", name));
            userNode.Add(new XAttribute("logOn", logOn));
            userNode.Add(new XAttribute("companyId", companyId));
            userNode.Add(new XAttribute("authenticateType", authenticateType));
            userNode.Add(new XAttribute("mail", mail));
            // A missing pool still produces the attribute: null gives applicationPoolId="" and 4
            // gives applicationPoolId="4".
            userNode.Add(new XAttribute("applicationPoolId", (applicationPoolId.HasValue ? applicationPoolId.ToString() : string.Empty)));
            userNode.Add(new XAttribute("countryId", countryId));

            // Null or empty optional text becomes an empty string, so every attribute is present
            // and XAttribute never receives a null here.
            var additionalInformationNode = new XElement("aditionalInformation");
            additionalInformationNode.Add(new XAttribute("registration", (string.IsNullOrEmpty(registration) ? string.Empty : registration)));
            additionalInformationNode.Add(new XAttribute("position", (string.IsNullOrEmpty(position) ? string.Empty : position)));
            additionalInformationNode.Add(new XAttribute("passport", (string.IsNullOrEmpty(passport) ? string.Empty : passport)));
            additionalInformationNode.Add(new XAttribute("cpf", (string.IsNullOrEmpty(cpf) ? string.Empty : cpf)));
            additionalInformationNode.Add(new XAttribute("mobile", (string.IsNullOrEmpty(mobile) ? string.Empty : mobile)));
            additionalInformationNode.Add(new XAttribute("phone", (string.IsNullOrEmpty(phone) ? string.Empty : phone)));
            additionalInformationNode.Add(new XAttribute("phoneExtension", (string.IsNullOrEmpty(phoneExtension) ? string.Empty : phoneExtension)));
            userNode.Add(additionalInformationNode);

            var accessNode = new XElement("access");
            accessNode.Add(new XAttribute("homePageId", (homePageId.HasValue ? homePageId.ToString() : string.Empty)));
            // XAttribute writes booleans through XmlConvert, so they appear as lowercase true or
            // false.
            accessNode.Add(new XAttribute("silentLogin", silentLogin));
            accessNode.Add(new XAttribute("onlyIntegration", onlyIntegration));
            userNode.Add(accessNode);

            return userNode.ToString();
        }

        /// <summary>
        /// Create the xml that will be save in the log from the manager profile.
        /// </summary>
        public string GetProfileXml(int[] profileIds)
        {
            // Adds one child per id in array order: {3, 7} gives <profiles> holding profileId="3"
            // and profileId="7", an empty array gives <profiles />, and a null array throws at the
            // foreach.
            var userNode = new XElement("profiles");

            foreach (var profileId in profileIds)
            {
                var profile = new XElement("profile");
                profile.Add(new XAttribute("profileId", profileId));
                userNode.Add(profile);
            }

            return userNode.ToString();
        }
    }
}
