/*
 * Declares one member that builds a restore string for an index from its ids, its application code
 * and a connection the caller supplies.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
    public interface IIndexRestoreXmlHelper
    {
        string GenerateIndexRestoreXml(long indexId, int applicationId, string applicationCode, IFenbetoConnection connection);
    }
}
