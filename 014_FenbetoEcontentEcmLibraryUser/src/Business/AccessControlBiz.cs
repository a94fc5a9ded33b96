/*
 * Rebuilds and stores a user's permission tokens, then reads and tests them. RecalculateToken
 * deletes the user's stored tokens and splits the grouped permission rows into integration and web
 * sets. RecalculateTokenByType then saves one token per distinct company/owner/app scope, merging
 * the global rows with the rows of each narrower level. A token is a run of letter group codes,
 * each followed by a number whose bits are that group's positions, and HasPermission tests one
 * such code against a token. GetToken can trigger a rebuild before it reads.
 */
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using static Fenbeto.Econtent.Ecm.Library.Helper.ExtendsHelper;
using static Fenbeto.Econtent.Ecm.Library.Helper.GeneralHelper;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    public class AccessControlBiz : IAccessControlBiz
    {
        private readonly IAccessControlDataAccess _dataAccess;
        private readonly IAccessGroupDataAccess _accessGroupDataAccess;
        /// <summary>
        /// Captures one or two letters as the group and one to four digits as the bit mask; it
        /// splits whole tokens and parses a single permission alike.
        /// </summary>
        private Regex TokenRegex = new Regex("([a-zA-Z]{1,2})([0-9]{1,4})", RegexOptions.Compiled);
        public AccessControlBiz(IAccessControlDataAccess dataAccess, IAccessGroupDataAccess accessGroupDataAccess)
        {
            _dataAccess = dataAccess;
            _accessGroupDataAccess = accessGroupDataAccess;
        }

        private void RecalculateTokenByType(int userId, DataTable dtPermissions, bool isIntegration)
        {
            // Template whose shape Cast maps each permission to, so cal_token can read Group and
            // Position.
            var type = new { CompId = default(int?), OwnrId = default(int?), AppId = default(int?), Group = string.Empty, Position = 0, IsIntegration = false, IsWeb = false };

            // Groups the permissions by Group and combines their Positions with BitwiseOr, so rows
            // A/1, A/4 and B/2 give "A5B2"; an empty set gives an empty string.
            Func<object[], string> cal_token = (permission) =>
            {
                string token = string.Empty;
                foreach (var t in from x in from p in permission select Cast(type, p) group x by x.Group into g select new { Group = g.Key, Position = g.BitwiseOr(x => x.Position) })
                {
                    token += t.Group + t.Position.ToString();
                }
                return token;
            };

            // Ordering by scope and group fixes the order in which groups appear inside each
            // token.
            var allPermissions = (from row in dtPermissions.AsEnumerable() select new { CompId = (row["COMP_ID"].ToString()).ToNullableInt(), OwnrId = (row["OWNR_ID"].ToString()).ToNullableInt(), AppId = (row["APP_ID"].ToString()).ToNullableInt(), Group = row["PRM_GROUP"].ToString(), Position = (row["PRM_POSITION"].ToString()).ToInt(), IsIntegration = (row["ACCGRP_INTEGRATION"].ToString()).ToBoolean(), IsWeb = (row["ACCGRP_WEB"].ToString()).ToBoolean() } into x orderby x.CompId, x.OwnrId, x.AppId, x.Group select x).ToList();
            var headPermissionTypes = from x in allPermissions select new { x.CompId, x.OwnrId, x.AppId, x.IsIntegration, x.IsWeb };
            // Distinct works because anonymous types compare by value, so each scope and flag
            // combination is saved once.
            foreach (var p in headPermissionTypes.Distinct())
            {
                var globalPermissions = allPermissions.Where(pe => pe.CompId is null && pe.OwnrId is null && pe.AppId is null);
                var cmpPermissions = allPermissions.Where(pe => p.CompId != null && pe.CompId == p.CompId && pe.OwnrId is null && pe.AppId is null);
                // Owner rows are matched by owner id alone, and app rows by app id alone, not by
                // their parent ids.
                var ownrPermissions = allPermissions.Where(pe => p.OwnrId != null && pe.OwnrId == p.OwnrId && pe.AppId is null);
                var appPermissions = allPermissions.Where(pe => p.AppId != null && pe.AppId == p.AppId);

                // The most specific non-null id picks the level, and the token includes every
                // level above it; Union drops rows repeated across levels.
                if (p.CompId is null && p.OwnrId is null && p.AppId is null)
                    _dataAccess.SaveToken(userId, null, null, null, cal_token(globalPermissions.ToArray()), isIntegration);
                else if (p.OwnrId is null && p.AppId is null)
                    _dataAccess.SaveToken(userId, p.CompId.Value, null, null, cal_token(globalPermissions.Union(cmpPermissions).ToArray()), isIntegration);
                else if (p.AppId is null)
                    _dataAccess.SaveToken(userId, p.CompId.Value, p.OwnrId.Value, null, cal_token(globalPermissions.Union(cmpPermissions).Union(ownrPermissions).ToArray()), isIntegration);
                else
                    _dataAccess.SaveToken(userId, p.CompId.Value, p.OwnrId.Value, p.AppId.Value, cal_token(globalPermissions.Union(cmpPermissions).Union(ownrPermissions).Union(appPermissions).ToArray()), isIntegration);
            };
        }
        public void RecalculateToken(int userId)
        {
            // Deleting first means a scope that no longer has permissions leaves no old token
            // behind.
            _dataAccess.DeleteToken(userId);
            var groupedPermissions = _dataAccess.GetGroupedPermissions(userId);
            var dtIntergration = groupedPermissions.Select($"ACCGRP_INTEGRATION = {1}");
            var dtWeb = groupedPermissions.Select($"ACCGRP_WEB = {1}");

            // CopyToDataTable throws on an empty sequence, hence the count checks.
            if (dtIntergration.Count() > 0)
            {
                RecalculateTokenByType(userId, dtIntergration.CopyToDataTable(), true);
            }

            // A row flagged both integration and web is fed into both passes.
            if (dtWeb.Count() > 0)
            {
                RecalculateTokenByType(userId, dtWeb.CopyToDataTable(), false);
            }
        }
        public void UpdateUserToken(int userId, bool updateToken)
        {

            if (updateToken)
            {
                RecalculateToken(userId);
                // After the rebuild, false is written for this user through UpdateUserUpdateToken.
                _accessGroupDataAccess.UpdateUserUpdateToken(null, userId, false, null);
            }
        }
        public string GetToken(int userId, int? companyId, int? ownerId, int? appId, bool updateToken, bool isIntegration)
        {
            // When updateToken is true, the tokens are rebuilt first, so the value read reflects
            // current permissions.
            UpdateUserToken(userId, updateToken);
            return _dataAccess.GetToken(userId, companyId, ownerId, appId, isIntegration);

        }
        public DataTable GetToken(int userId, bool isIntegration)
        {
            return _dataAccess.GetToken(userId, isIntegration);

        }
        /// <summary>
        /// Only the first group code in permission is used, and the first token group with the same
        /// letters decides the result. Token "A5B2" with "A4" gives 5 &amp; 4 = 4, so true; with
        /// "B1" it gives 2 &amp; 1 = 0, so false. A null or empty token, or one with no matching
        /// group, returns false.
        /// </summary>
        public bool HasPermission(string token, string permission)
        {
            bool flag = false;
            var group_value = TokenRegex.Match(permission);

            if (!string.IsNullOrEmpty(token))
            {
                var group_tokens = TokenRegex.Matches(token);

                foreach (Match group_token in group_tokens)
                    if (group_token.Groups[1].Value.Equals(group_value.Groups[1].Value))
                    {
                        // Any shared bit grants the permission; the regex caps each number at four
                        // digits, so it always fits an int.
                        flag = (int.Parse(group_token.Groups[2].Value) & int.Parse(group_value.Groups[2].Value)) != 0;
                        break;
                    }
            }

            return flag;
        }
    }
}
