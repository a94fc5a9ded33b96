/*
 * Declares saving one substitute audit entry on a caller-supplied connection. The entry holds its
 * UserSubstituteLogTypes value, admin, user, substitute, optional period, XML and log information.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using System;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IUserSubstituteLogDataAccess
    {
        void Save(int adminUserId, UserSubstituteLogTypes logType, int userId, int userSbtUserId, DateTime? periodInitial, DateTime? periodEnd, string xml, CommonLogInformation logInfo, IFenbetoConnection connection);
    }
}
