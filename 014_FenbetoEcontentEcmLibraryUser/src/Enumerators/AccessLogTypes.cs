/*
 * Numbers access-log event kinds from 1 to 11, covering login results, password events, silent
 * login, logout, user assumption and session kills.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.Enumerators
{
    public enum AccessLogTypes
    {
        LoginSuccessful = 1,
        LoginFailure = 2,
        PasswordRequest = 3,
        PasswordChange = 4,
        SilentLogin = 5,
        LogOut = 6,
        AssumeUser = 7,
        UndoAssumeUser = 8,
        LoginRefused = 9,
        LoginKillSessions = 10,
        DisableCompanyKillSessions = 11
    }
}
