/*
 * Declares storage for cover records tied to index files. Operations add a cover from XML, read by
 * cover, file or index id, and update content or use flags. Removal goes through Delete or
 * PhysicalDelete.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Data;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface IPreIndexDataAccess
    {
        long AddFileCover(long indexId, long idxImgId, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes? logType, XElement coverXml, IFenbetoConnection connection);
        /// <summary>
        /// Returns a long and takes an optional connection, unlike PhysicalDelete, which returns
        /// nothing and takes none.
        /// </summary>
        long Delete(long coverId, string applicationCode, IFenbetoConnection connection = null);
        void FileCoverUpdate(long cvrId, long imgIdxId, bool isUsed, bool reusable, XElement xml, string applicationCode);
        void FileCoverUpdateUse(string applicationCode, long indexId);
        DataTable Get(long? coverId, long? idxImgId, long? indId, string applicationCode);
        void PhysicalDelete(long coverId, string applicationCode);
    }
}
