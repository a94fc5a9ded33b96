// Stand-in for the eContent server's DesktopIntegration WCF service: the operation that the tray program's recovery of
// interrupted closings (016 RestructureHelper) calls when a closing can't be finished; the error is kept in the log file.
using System.ServiceModel;
using System.Xml.Linq;

namespace EContentServices
{
    public partial interface IDesktopIntegration
    {
        [OperationContract] bool SaveLogRestructorError(long? id, int userId, string applicationCode, string error, int? userAssumeId);
    }

    public partial class DesktopIntegrationService
    {
        public bool SaveLogRestructorError(long? id, int userId, string applicationCode, string error, int? userAssumeId)
        {
            return Log(new XElement("restructureError", new XAttribute("id", id?.ToString() ?? ""), new XAttribute("userId", userId),
                new XAttribute("applicationCode", applicationCode ?? ""), error));
        }
    }
}
