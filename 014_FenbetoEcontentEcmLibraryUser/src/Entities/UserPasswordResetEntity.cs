/*
 * Password reset record holding a token, a Guid key, the user id and the insert date, plus a
 * method that joins the key, user id and date into one string.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class UserPasswordResetEntity
    {
        public UserPasswordResetEntity() { }
        public UserPasswordResetEntity(int id, string token, Guid key, int userId, DateTime insertDate)
        {
            Id = id;
            Token = token;
            Key = key;
            UserId = userId;
            InsertDate = insertDate;
        }

        public int Id { get; set; }
        public string Token { get; set; }
        public Guid Key { get; set; }
        public int UserId { get; set; }
        public DateTime InsertDate { get; set; }

        public string ConcatToEncrypt()
        {
            // Joins the parts with no separator. The Guid uses its default hyphenated form and the
            // date uses the current culture's format, so the result changes when the culture
            // changes.
            return Key + UserId.ToString() + InsertDate;
        }
    }
}
