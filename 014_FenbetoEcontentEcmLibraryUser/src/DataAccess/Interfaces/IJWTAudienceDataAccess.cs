/*
 * Declares reading JWT audiences by Guid or the first active one, and reading and inserting
 * audience token log rows keyed by a jti string.
 */
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IJWTAudienceDataAccess
    {
        DataTable Get(Guid uId);

        DataTable GetAudienceTokenLog(string jti);

        DataTable GetFirstAudienceActive();

        void InsertAudienceTokenLog(string jti, string token);
    }
}
