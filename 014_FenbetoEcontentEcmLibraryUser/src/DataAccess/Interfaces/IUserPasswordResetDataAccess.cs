/*
 * Declares inserting a password-reset entity and reading its row back by a token string.
 */
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IUserPasswordResetDataAccess

    {
        DataTable Get(string token);

        void Insert(UserPasswordResetEntity passwordResetEntity);
    }
}
