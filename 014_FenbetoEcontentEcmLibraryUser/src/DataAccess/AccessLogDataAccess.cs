using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class AccessLogDataAccess : BaseDataAccess, IAccessLogDataAccess
    {
        public AccessLogDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper) { }

        public void Save(int accessLogTypeId, string userLogin, string IP, string userLoginAdHoc, AccessLogInformation accessInfo)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("accessLogTypeId", ParameterDirection.Input, accessLogTypeId, DbType.Int32, false);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, true);
            parameters.Add("ip", ParameterDirection.Input, IP, DbType.String, true);
            parameters.Add("userLoginAdHoc", ParameterDirection.Input, userLoginAdHoc, DbType.String, true);
            parameters.Add("browserName", ParameterDirection.Input, accessInfo.BrowserName, DbType.String, true);
            parameters.Add("browserVersion", ParameterDirection.Input, accessInfo.BrowserVersion, DbType.String, true);
            parameters.Add("operatingSystem", ParameterDirection.Input, accessInfo.OperatingSystem, DbType.String, true);
            parameters.Add("accessDetails", ParameterDirection.Input, accessInfo.AccessDetails, DbType.String, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_AccessLog", "spSaveAccessLog", parameters);
            connection.Close();
        }
    }
}
