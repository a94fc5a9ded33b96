/*
 * Declares fetching a Jwt by Guid and system code, reading the first active audience, and
 * validating and registering a token by jti.
 */
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IJWTAudienceBiz
    {
        Jwt Get(Guid uId, int codSystem);
        DataTable GetFirstAudienceActive();
        bool IsValidAudienceTokenAndRegister(string jti, string token);
    }
}
