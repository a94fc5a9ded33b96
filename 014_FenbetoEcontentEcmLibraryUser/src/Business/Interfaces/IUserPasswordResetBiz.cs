/*
 * Add takes a user id and returns a string, and Get looks up a UserPasswordResetEntity by a token
 * string.
 */
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IUserPasswordResetBiz
    {
        string Add(int userId);

        UserPasswordResetEntity Get(string token);
    }
}
