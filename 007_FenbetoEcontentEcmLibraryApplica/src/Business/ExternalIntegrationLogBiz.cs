/*
 * Records an external integration call by turning the called method and its parameter string into
 * XML with a helper, then saving that XML with the caller's user id and the common log information
 * through the data access layer.
 */
using System.Reflection;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    public class ExternalIntegrationLogBiz : IExternalIntegrationLogBiz
    {
        private readonly IExternalIntegrationLogDataAccess _dataAccess;

        public ExternalIntegrationLogBiz(IExternalIntegrationLogDataAccess dataAccess)
        {
            this._dataAccess = dataAccess;
        }

        /// <summary>
        /// Save the log
        /// </summary>
        /// <param name="userId">The id of the user requesting the integration</param>
        /// <param name="logInfo">Common log information</param>
        /// <param name="methodInfo">The method information</param>
        /// <param name="param">Params as string</param>
        public void Save(int? userId, CommonLogInformation logInfo, MethodBase methodInfo, string param)
        {
            var xml = string.Empty;
            try
            {
                // The XML is built before anything is saved, so if the helper throws, no log row
                // is written.
                xml = ExternalIntegrationLogHelper.CreatXmlMethod(methodInfo, param);
                this._dataAccess.Save(userId, logInfo, xml);
            }
            catch (FenbetoCustomException ex)
            {
                // Only custom exceptions are rewrapped, as "NotSpecified" with the original's full
                // text; any other exception passes up unchanged.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }
    }
}
