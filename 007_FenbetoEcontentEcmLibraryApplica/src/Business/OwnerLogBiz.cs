/*
 * Writes owner audit entries through the injected data access. It also builds the XML snapshot of
 * an owner that OwnerBiz attaches to inserts, updates and deletes.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    public class OwnerLogBiz : IOwnerLogBiz
    {
        private readonly IOwnerLogDataAccess _dataAccess;

        public OwnerLogBiz(IOwnerLogDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #region IOwnerLogBiz Members

        /// <summary>
        /// Unpacks logInfo into separate values and forwards the caller's connection, so the entry
        /// joins whatever transaction is open on it; a null logInfo throws before the data access
        /// is reached.
        /// </summary>
        public int Save(OwnerLogType logType, int ownerId, int userId, CommonLogInformation logInfo, string xml,
                        IFenbetoConnection connection)
        {
            return _dataAccess.Save(logType, ownerId, userId, logInfo.IsSsl, logInfo.MachineClient, logInfo.IpClient, logInfo.ServerName, logInfo.IpServer, xml, logInfo.Url, connection);
        }

        #endregion

        /// <summary>
        /// Produces one element carrying only attributes, for example an owner element with id 5,
        /// companyId 2, name, alias, registration and typeId 1. XAttribute throws
        /// ArgumentNullException if name, alias or registration is null.
        /// </summary>
        internal static string GetXmlOwner(int ownerId, int compId, string name, string alias, string registration,
                                           int typeId)
        {
            var xmlOwner = new XElement("owner");
            xmlOwner.Add(new XAttribute("id", ownerId));
            xmlOwner.Add(new XAttribute("companyId", compId));
            xmlOwner.Add(new XAttribute("name", name));
            xmlOwner.Add(new XAttribute("alias", alias));
            xmlOwner.Add(new XAttribute("registration", registration));
            xmlOwner.Add(new XAttribute("typeId", typeId));
            return xmlOwner.ToString();
        }
    }
}
