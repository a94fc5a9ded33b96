/*
 * Writes and reads audit records for access groups through stored procedures and a few direct
 * queries. Get pages through existing log rows on a connection it opens and closes itself. The
 * Save overloads and the public SavePermission instead run on a connection the caller passes in
 * and never open or close it. A typical write first calls Save, which inserts a header row, gets
 * its id and adds an XML detail row. It then calls SavePermission with that id, which reads the
 * group's grouped permissions and writes one permission row per scope with a token and queue and
 * document-type XML.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using Fenbeto.Connection.Helpers;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    /// <summary>
    /// Every write method takes the caller's connection, so several log rows can share whatever
    /// connection state the caller has set up; Get alone uses ConnectionHelper's connection.
    /// </summary>
    public class AccessGroupLogDataAccess :BaseDataAccess, IAccessGroupLogDataAccess
    {
        /// <summary>
        /// Construtor padrão da classe
        /// </summary>
        public AccessGroupLogDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {

        }

        #region OverrideMethods
        /// <summary>
        /// Returns one page of access group log rows and reports the total row count through count;
        /// every filter argument may be null.
        /// </summary>
        public DataTable Get(string groupName, string userLogOn, DateTime? startDate, DateTime? endDate, AccessGroupLogTypes? logType, Filter filter, out int? count)
        {
            DataTable dt = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("startDate", ParameterDirection.Input, startDate, DbType.DateTime, true);
            parameters.Add("endDate", ParameterDirection.Input, endDate, DbType.DateTime, true);
            parameters.Add("groupName", ParameterDirection.Input, groupName, DbType.String, true);
            parameters.Add("userLogOn", ParameterDirection.Input, userLogOn, DbType.String, true);
            // The enum is sent as its integer value, or as null when no log type is given.
            parameters.Add("logTypeId", ParameterDirection.Input, logType == null ? (int?)null : ((int?)logType.GetValueOrDefault()), DbType.Int32, true);
            // A null filter sends null for both row bounds.
            parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);

            // This connection is opened and closed here, unlike the one passed to the Save
            // methods.
            IFenbetoConnection connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            dt = connection.Execute<DataTable>(dt, "p_AccessGroup", "spGetAccessGroupLog", parameters);
            // The total is read from the TOTALRECORDS column of the first row; a null or empty
            // table gives 0.
            count = dt != null && dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["TOTALRECORDS"]) : 0;

            connection.Close();
            return dt;
        }

        /// <summary>
        /// Faz a gravação das informações de auditoria de grupo de acesso
        /// </summary>
        public long Save(int id, string name, string description, bool disabled, int? compId, bool isIntegration, bool isWeb, int userId, CommonLogInformation logInfo, AccessGroupLogTypes logType, IFenbetoConnection connection)
        {
            // Wraps the loose fields in an entity so the entity overload does the work.
            // GetGroupInformationXML reads only name, company id, integration, web and
            // description, so the other constructor values never reach the detail row.
            var group = new AccessGroupEntity(id, name, description, string.Empty, disabled, compId, string.Empty, DateTime.Now, DateTime.Now, isIntegration, isWeb);
            return Save(group, userId, logInfo, logType, connection);
        }

        /// <summary>
        /// Logs one change to a group as a header row plus a detail row holding the group's fields
        /// as XML, and returns the header id.
        /// </summary>
        public long Save(AccessGroupEntity group, int userId, CommonLogInformation logInfo, AccessGroupLogTypes logType, IFenbetoConnection connection)
        {
            // The header must be written first because its id keys the detail row and goes into
            // the detail hash.
            long id = this.Save(group.Id, userId, logInfo, logType, connection);

            string xmlFields = GetGroupInformationXML(group);

            // The hash input is the XML text followed by the id, e.g. the XML then "42" for log
            // 42, so identical XML under two logs gives two different hash inputs.
            SaveDetail(id, xmlFields, logInfo.Url, (xmlFields+id).GetHashCode(), connection);

            return id ;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Faz a gravação das informações de auditoria de grupo de acesso
        /// </summary>
        private long Save(int groupId, int userId, CommonLogInformation logInfo, AccessGroupLogTypes logType, IFenbetoConnection connection)
        {
            // Starts at 0 and stays 0 when the procedure returns no usable id, so callers receive
            // 0 rather than an exception.
            long? result = 0;

            ParameterCollection parameters = new ParameterCollection();
            // id is input-output, so the procedure's new key comes back through
            // connection.OutputParameters after Execute.
            parameters.Add("id", ParameterDirection.InputOutput, result, DbType.Int64, true);
            parameters.Add("groupId", ParameterDirection.Input, groupId, DbType.Int32);
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32);
            parameters.Add("logTypeId", ParameterDirection.Input, (int)logType, DbType.Int32);
            
            parameters.Add("machineClient", ParameterDirection.Input, logInfo.MachineClient, DbType.String, true);
            parameters.Add("isSSL", ParameterDirection.Input, logInfo.IsSsl, DbType.Boolean); 
            parameters.Add("ipClient", ParameterDirection.Input, logInfo.IpClient, DbType.String); 
            parameters.Add("ipServer", ParameterDirection.Input, logInfo.IpServer, DbType.String); 
            parameters.Add("serverName", ParameterDirection.Input, logInfo.ServerName, DbType.String);
           
            
            connection.Execute<Type>(typeof(int), "p_AccessGroup", "spSaveAccessGroupLog", parameters);

            // A DBNull output prints as an empty string, which also leaves the result at 0.
            if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["id"].Value.ToString()))
            {
                result = connection.OutputParameters["id"].Value.ToString().ToInt();
            }

            return result.Value;
        }

        /// <summary>
        /// Inserts the detail row tied to a header id; the caller computes the hash and this method
        /// only passes it through.
        /// </summary>
        private void SaveDetail(long accessGroupLogId, string xmlFields, string url, int hashCode, IFenbetoConnection connection)
        {
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("acessGroupLogId", ParameterDirection.Input, accessGroupLogId, DbType.Int64);
            parameters.Add("fields", ParameterDirection.Input, xmlFields, DbType.String);
            parameters.Add("url", ParameterDirection.Input, url, DbType.String);
            parameters.Add("hashCode", ParameterDirection.Input, hashCode, DbType.Int32);

            connection.Execute<Type>(typeof(int), "p_AccessGroup", "spSaveAccessGroupLogDetail", parameters);
        }

        /// <summary>
        /// Inserts one permission row for a scope that is global, company, owner or app level,
        /// depending on which ids are null.
        /// </summary>
        private void SavePermission(long accessGroupLogId, int? companyId, int? ownerId, int? applicationId, string token, string xmlQueue, string xmlDcoType, int? queueHashCode, int? docTypeHashCode, IFenbetoConnection connection)
        {
            int? tokenHashCode = null;

            // The token hash is computed from the token followed by the log id, and only when the
            // token is not empty. Null tokens from the second pass in CalculateToken, and empty
            // tokens when a scope has no permission rows, leave it null.
            if (!string.IsNullOrEmpty(token))
            {
                tokenHashCode = (token + accessGroupLogId).GetHashCode();
            }

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("acessGroupLogId", ParameterDirection.Input, accessGroupLogId, DbType.Int64);
            parameters.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            parameters.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, true);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);
            parameters.Add("token", ParameterDirection.Input, token, DbType.String, true);
            parameters.Add("queue", ParameterDirection.Input, xmlQueue, DbType.String, true);
            parameters.Add("docType", ParameterDirection.Input, xmlDcoType, DbType.String, true);
            parameters.Add("tokenHashCode", ParameterDirection.Input, tokenHashCode, DbType.Int32, true);
            parameters.Add("queueHashCode", ParameterDirection.Input, queueHashCode, DbType.Int32, true);
            parameters.Add("docTypeHashCode", ParameterDirection.Input, docTypeHashCode, DbType.Int32, true);

            connection.Execute<Type>(typeof(int), "p_AccessGroup", "spSaveAccessGroupLogPermission", parameters);
        }

        /// <summary>
        /// Must run after Save, because groupLogId is the header id that Save returned. queues and
        /// docTypes must not be null, since CalculateToken enumerates both.
        /// </summary>
        public void SavePermission(int groupId, long groupLogId, string[] queues, string[] docTypes, IFenbetoConnection connection)
        {
            var dtPermissions = GetGroupedPermission(groupId, connection);
            CalculateToken(groupLogId, dtPermissions, queues, docTypes, connection);
        }

        /// <summary>
        /// Yields rows with COMP_ID, OWNR_ID, APP_ID, PRM_GROUP, PRM_POSITION, ACCGRP_INTEGRATION
        /// and ACCGRP_WEB, which CalculateToken reads by these names.
        /// </summary>
        private DataTable GetGroupedPermission(int groupId, IFenbetoConnection connection)
        {
            DataTable dt = null;
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("groupId", ParameterDirection.Input, groupId, DbType.Int32, true);
            dt = connection.Execute<DataTable>(dt, "p_AccessGroup", "spGetGroupedPermissionLog", parameters);
            return dt;
        }

        /// <summary>
        /// For name "Ops", company 3, integration true, web false and description "x" this gives
        /// &lt;group name="Ops" compId="3" integration="true"
        /// web="false"&gt;&lt;description&gt;&lt;![CDATA[x]]&gt;&lt;/description&gt;&lt;/group&gt;.
        /// </summary>
        private string GetGroupInformationXML(AccessGroupEntity group)
        {
            XElement xml = new XElement("group");

            // A null CompanyId becomes an empty compId attribute. Name and Description must not be
            // null, because XAttribute and XCData reject null values.
            xml.Add(new XAttribute("name", group.Name),
                new XAttribute("compId", group.CompanyId.HasValue ? group.CompanyId.Value.ToString() : string.Empty),
                new XAttribute("integration", group.IsIntegration),
                new XAttribute("web", group.IsWeb),
                new XElement("description", new XCData(group.Description)));

            // DisableFormatting keeps the XML on one line without indentation, so the same group
            // always serializes to the same text and the hash in Save stays stable.
            return xml.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Runs in two passes. The first writes one permission row for each distinct scope in the
        /// permission rows, with a token and the queues and document types of that scope. The
        /// second writes rows, without a token, for scopes that appear only in the queue or
        /// document-type lists.
        /// </summary>
        private void CalculateToken(long groupLogId, DataTable dtPermissions, string[] queues, string[] docTypes,  IFenbetoConnection connection)
        {
            // Builds a scope's token from its permission rows. For each PRM_GROUP it appends the
            // group key, then the value BitwiseOr gives for that group's positions.
            Func<object[], string> getGroupedPermissionCode = permission =>
            {
                // This instance is only a shape that gives Cast the anonymous type of
                // permissionList, so its members must match that projection in name, type and
                // order.
                var type = new {
                    CompId = default(int?), 
                    OwnrId = default(int?), 
                    AppId = default(int?), 
                    Group = string.Empty, 
                    Position = 0, 
                    IsIntegration = false,
                    IsWeb = false
                };

                string token = string.Empty;

                // GroupBy keeps the order in which groups first appear. Because permissionList is
                // sorted by Group within each scope, groups A (positions 1 and 4) and B (position
                // 2) always yield A's part first, e.g. "A5B2" when 1 and 4 combine to 5.
                foreach (var group in permission.Select(obj => type.Cast(obj)).GroupBy(x => x.Group).Select(p => new { permissionGroup = p.Key, position = p.BitwiseOr(x => x.Position) }))
                {
                    token += group.permissionGroup + group.position.ToString();
                }

                return token;
            };

            // Parses entries shaped as an optional "c|", "o|" or "a|" prefix, a scope id, a pipe
            // and a queue id. For example "c|5|42" gives compId "5" and queueId "42", and plain
            // "42" gives no scope ids and queueId "42". A prefixed entry needs a second pipe, or
            // Substring fails on IndexOf returning -1.
            var queuesToSave = queues.Select(queue => new { queue = queue, compQueue = queue.Replace("c|", "")}).Select(p => new {p0 = p, ownerQueue = p.queue.Replace("o|", "")}).Select(p => new {p0 = p, appQueue = p.p0.queue.Replace("a|", "")}).Select(p => new {compId =  p.p0.p0.queue.StartsWith("c|") ? p.p0.p0.compQueue.Substring(0, p.p0.p0.compQueue.IndexOf('|')) : null, ownerId = p.p0.p0.queue.StartsWith("o|") ? p.p0.ownerQueue.Substring(0, p.p0.ownerQueue.IndexOf('|')) : null, appId = p.p0.p0.queue.StartsWith("a|") ? p.appQueue.Substring(0, p.appQueue.IndexOf('|')) : null, queueId = p.p0.p0.queue.Substring(p.p0.p0.queue.LastIndexOf('|') + 1, p.p0.p0.queue.Length - (p.p0.p0.queue.LastIndexOf('|') + 1))}).ToArray();
            // Same parsing for document types. "o|7|9" gives ownerId "7" and docTypeId "9", and at
            // most one of compId, ownerId or appId is set for any entry.
            var docTypesToSave = docTypes.Select(type => new { type = type, compType = type.Replace("c|", "")}).Select(p => new {p0 = p, ownerType = p.type.Replace("o|", "")}).Select(p => new {p0 = p, appType = p.p0.type.Replace("a|", "")}).Select(p => new {compId =  p.p0.p0.type.StartsWith("c|") ? p.p0.p0.compType.Substring(0, p.p0.p0.compType.IndexOf('|')) : null, ownerId = p.p0.p0.type.StartsWith("o|") ? p.p0.ownerType.Substring(0, p.p0.ownerType.IndexOf('|')) : null, appId = p.p0.p0.type.StartsWith("a|") ? p.appType.Substring(0, p.appType.IndexOf('|')) : null, docTypeId = p.p0.p0.type.Substring(p.p0.p0.type.LastIndexOf('|') + 1, p.p0.p0.type.Length - (p.p0.p0.type.LastIndexOf('|') + 1))}).ToArray();

            // Text conversions turn the DataTable values into nullable ids and flags. The sort
            // fixes both the order of groups inside each token and the order in which scopes are
            // written.
            var permissionList = dtPermissions.AsEnumerable().Select(row => new
            {
                CompId = row["COMP_ID"].ToString().ToNullableInt(),
                OwnrId = row["OWNR_ID"].ToString().ToNullableInt(),
                AppId = row["APP_ID"].ToString().ToNullableInt(),
                Group = row["PRM_GROUP"].ToString(),
                Position = row["PRM_POSITION"].ToString().ToInt(),
                IsIntegration = row["ACCGRP_INTEGRATION"].ToString().ToBoolean(),
                IsWeb = row["ACCGRP_WEB"].ToString().ToBoolean()
            }).OrderBy(x => x.CompId).ThenBy(x => x.OwnrId).ThenBy(x => x.AppId).ThenBy(x => x.Group).ToList();
            
            // Records which scopes the first pass wrote, so the second pass removes them and
            // doesn't write them twice.
            var isGlobalPermission = false;

            var companyAdded = new System.Collections.Generic.List<int> ();
            var ownerAdded = new System.Collections.Generic.List<int>();
            var appAdded = new System.Collections.Generic.List<int> ();

            // Distinct includes IsIntegration and IsWeb, so one scope whose rows differ in those
            // flags is written once per flag combination.
            foreach (var item in permissionList.Select(x => new { x.CompId, x.OwnrId, x.AppId, x.IsIntegration, x.IsWeb }).Distinct())
            {
                // These queries are deferred and only the one that matches the branch taken below
                // is enumerated. Each filters the full permission list for the rows of the current
                // scope.
                var company = permissionList.Where(pe => !pe.CompId.HasValue && !pe.OwnrId.HasValue && !pe.AppId.HasValue);
                var ownerList = permissionList.Where(pe => item.CompId.HasValue && pe.CompId == item.CompId && !pe.OwnrId.HasValue && !pe.AppId.HasValue);
                var owner = permissionList.Where(pe => item.OwnrId.HasValue && pe.OwnrId == item.OwnrId && !pe.AppId.HasValue);
                var app = permissionList.Where(pe => item.AppId.HasValue && pe.AppId == item.AppId);

                string xmlQueue = null;
                int? queueHashCode = null;
                XElement xmlQueueElement = new XElement("queues");

                string xmlDocType = null;
                int? docTypeHashCode = null;
                XElement xmlDocTypeElement = new XElement("docTypes");

                // The branch depends on which ids are set: none means global, company only means
                // company level, no app means owner level, otherwise app level.
                if (!item.CompId.HasValue && !item.OwnrId.HasValue && !item.AppId.HasValue)
                {
                    isGlobalPermission = true;

                    // Global rows receive only queue entries that carry no scope prefix.
                    xmlQueueElement.Add(queuesToSave.Where(x => string.IsNullOrEmpty(x.compId) && string.IsNullOrEmpty(x.ownerId) && string.IsNullOrEmpty(x.appId)).Select(x => new XElement("queue", x.queueId)));
                    // An empty list leaves both the XML and its hash null, so no empty <queues/>
                    // element is stored.
                    if (xmlQueueElement.HasElements)
                    {
                        xmlQueue = xmlQueueElement.ToString(SaveOptions.DisableFormatting);
                        queueHashCode = (xmlQueue + groupLogId).GetHashCode();
                    }

                    xmlDocTypeElement.Add(docTypesToSave.Where(x => string.IsNullOrEmpty(x.compId) && string.IsNullOrEmpty(x.ownerId) && string.IsNullOrEmpty(x.appId)).Select(x => new XElement("docType", x.docTypeId)));
                    if (xmlDocTypeElement.HasElements)
                    {
                        xmlDocType = xmlDocTypeElement.ToString(SaveOptions.DisableFormatting);
                        docTypeHashCode = (xmlDocType + groupLogId).GetHashCode();
                    }

                    SavePermission(groupLogId, null, null, null, getGroupedPermissionCode(company.ToArray()), xmlQueue, xmlDocType, queueHashCode, docTypeHashCode, connection);
                }
                else if (!item.OwnrId.HasValue && !item.AppId.HasValue)
                {
                    // Company level: only queue and document-type entries with a "c|" prefix for
                    // this company are included.
                    companyAdded.Add(item.CompId.Value);

                    xmlQueueElement.Add(queuesToSave.Where(x => string.Equals(x.compId, item.CompId.Value.ToString())).Select(x => new XElement("queue", x.queueId)));
                    if (xmlQueueElement.HasElements)
                    {
                        xmlQueue = xmlQueueElement.ToString(SaveOptions.DisableFormatting);
                        queueHashCode = (xmlQueue + groupLogId).GetHashCode();
                    }

                    xmlDocTypeElement.Add(docTypesToSave.Where(x => string.Equals(x.compId, item.CompId.Value.ToString())).Select(x =>  new XElement("docType", x.docTypeId)));
                    if(xmlDocTypeElement.HasElements)
                    {
                        xmlDocType = xmlDocTypeElement.ToString(SaveOptions.DisableFormatting);
                        docTypeHashCode = (xmlDocType + groupLogId).GetHashCode();
                    }

                    SavePermission(groupLogId, item.CompId.Value, null, null, getGroupedPermissionCode(ownerList.ToArray()), xmlQueue, xmlDocType, queueHashCode, docTypeHashCode, connection);
                }
                else if (!item.AppId.HasValue)
                {
                    // Owner level matches "o|" entries by owner id only, and requires CompId on
                    // the row, since .Value is read when saving.
                    ownerAdded.Add(item.OwnrId.Value);

                    xmlQueueElement.Add(queuesToSave.Where(x => string.Equals(x.ownerId, item.OwnrId.Value.ToString())).Select(x => new XElement("queue", x.queueId)));
                    if (xmlQueueElement.HasElements)
                    {
                        xmlQueue = xmlQueueElement.ToString(SaveOptions.DisableFormatting);
                        queueHashCode = (xmlQueue + groupLogId).GetHashCode();
                    }

                    xmlDocTypeElement.Add(docTypesToSave.Where(x => string.Equals(x.ownerId, item.OwnrId.Value.ToString())).Select(x => new XElement("docType", x.docTypeId)));
                    if(xmlDocTypeElement.HasElements)
                    {
                        xmlDocType = xmlDocTypeElement.ToString(SaveOptions.DisableFormatting);
                        docTypeHashCode = (xmlDocType + groupLogId).GetHashCode();
                    }

                    // The token comes from every permission row with this owner and no app,
                    // whatever company those rows carry.
                    SavePermission(groupLogId, item.CompId.Value, item.OwnrId.Value, null, getGroupedPermissionCode(owner.ToArray()), xmlQueue, xmlDocType, queueHashCode, docTypeHashCode, connection); 
                }
                else
                {
                    // App level matches "a|" entries by app id and requires CompId and OwnrId to
                    // be set on the row.
                    appAdded.Add(item.AppId.Value);

                    xmlQueueElement.Add(queuesToSave.Where(x => string.Equals(x.appId, item.AppId.Value.ToString())).Select(x => new XElement("queue", x.queueId)));
                    if (xmlQueueElement.HasElements)
                    {
                        xmlQueue = xmlQueueElement.ToString(SaveOptions.DisableFormatting);
                        queueHashCode = (xmlQueue + groupLogId).GetHashCode();
                    }

                    xmlDocTypeElement.Add(docTypesToSave.Where(x => string.Equals(x.appId, item.AppId.Value.ToString())).Select(x => new XElement("docType", x.docTypeId)));
                    if(xmlDocTypeElement.HasElements)
                    {
                        xmlDocType = xmlDocTypeElement.ToString(SaveOptions.DisableFormatting);
                        docTypeHashCode = (xmlDocType + groupLogId).GetHashCode();
                    }

                    SavePermission(groupLogId, item.CompId.Value, item.OwnrId.Value, item.AppId.Value, getGroupedPermissionCode(app.ToArray()), xmlQueue, xmlDocType, queueHashCode, docTypeHashCode, connection); 
                }
            }

            // Union merges the scope tuples of queues and document types and drops duplicates by
            // value, so each scope is considered once.
            var list = queuesToSave.Select(x => new { x.compId, x.ownerId, x.appId }).Union(docTypesToSave.Select(x => new { x.compId, x.ownerId, x.appId })).ToList();

            // Removes the scopes the first pass already wrote. A company removal only matches "c|"
            // entries, because owner and app entries have a null compId.
            if(isGlobalPermission)
            {
                list.RemoveAll(x => string.IsNullOrEmpty(x.compId) && string.IsNullOrEmpty(x.ownerId) && string.IsNullOrEmpty(x.appId));
            }

            if(companyAdded.Count > 0)
            {
                // Convert.ToInt32 needs numeric scope ids here; a non-numeric id parsed from the
                // input throws.
                list.RemoveAll(x => !string.IsNullOrEmpty(x.compId) && companyAdded.Contains(Convert.ToInt32(x.compId)));
            }

            if(ownerAdded.Count > 0)
            {
                list.RemoveAll(x => !string.IsNullOrEmpty(x.ownerId) && ownerAdded.Contains(Convert.ToInt32(x.ownerId)));
            }

            if(appAdded.Count > 0)
            {
                list.RemoveAll(x => !string.IsNullOrEmpty(x.appId) && appAdded.Contains(Convert.ToInt32(x.appId)));
            }

            // Reused across iterations and reassigned before every read, so no lookup result
            // carries over to another scope.
            DataTable dtCompany = null;
            // Sorting descending on each string key puts null keys last, so app scopes are written
            // before owner scopes, then company scopes, then the unscoped entry.
            foreach (var item in list.OrderByDescending(x => x.appId).ThenByDescending(x => x.ownerId).ThenByDescending(x => x.compId))
            {
                string xml = null;
                int? hashcode = null;
                XElement xmlQueueElementGroup = new XElement("queues");

                string xmlDocType = null;
                int? docTypeHashCode = null;
                XElement xmlDocTypeElement = new XElement("docTypes");

                if (!string.IsNullOrEmpty(item.appId))
                {
                    // App entries carry only the app id, so the company and owner are looked up.
                    // An app with no match is skipped without writing a row.
                    dtCompany = GetApplicationCompanyAndOwner(Convert.ToInt32(item.appId, CultureInfo.CurrentCulture), connection);

                    if (dtCompany != null && dtCompany.Rows.Count > 0)
                    {
                        xmlQueueElementGroup.Add(queuesToSave.Where(x => string.Equals(x.appId, item.appId)).Select(x => new XElement("queue", x.queueId)));
                        if (xmlQueueElementGroup.HasElements)
                        {
                            xml = xmlQueueElementGroup.ToString(SaveOptions.DisableFormatting);
                            hashcode = (xml + groupLogId).GetHashCode();
                        }

                        xmlDocTypeElement.Add(docTypesToSave.Where(x => string.Equals(x.appId, item.appId)).Select(x => new XElement("docType", x.docTypeId)));
                        if (xmlDocTypeElement.HasElements)
                        {
                            xmlDocType = xmlDocTypeElement.ToString(SaveOptions.DisableFormatting);
                            docTypeHashCode = (xmlDocType + groupLogId).GetHashCode();
                        }

                        // These rows have no permission rows to build a token from, so the token
                        // is null and no token hash is stored.
                        SavePermission(groupLogId, dtCompany.Rows[0]["COMP_ID"].ToString().ToInt(), dtCompany.Rows[0]["OWNR_ID"].ToString().ToInt(), dtCompany.Rows[0]["APP_ID"].ToString().ToInt(), null, xml, xmlDocType, hashcode, docTypeHashCode, connection);
                    }
                }
                else if (!string.IsNullOrEmpty(item.ownerId))
                {
                    // Owner entries carry only the owner id, so the company comes from the owner
                    // lookup. An owner with no match is skipped.
                    dtCompany = GetOwnerCompany(Convert.ToInt32(item.ownerId, CultureInfo.CurrentCulture), connection);
                    if (dtCompany != null && dtCompany.Rows.Count > 0)
                    {
                        xmlQueueElementGroup.Add(queuesToSave.Where(x => string.Equals(x.ownerId, item.ownerId)).Select(x => new XElement("queue", x.queueId)));
                        if (xmlQueueElementGroup.HasElements)
                        {
                            xml = xmlQueueElementGroup.ToString(SaveOptions.DisableFormatting);
                            hashcode = (xml + groupLogId).GetHashCode();
                        }

                        xmlDocTypeElement.Add(docTypesToSave.Where(x => string.Equals(x.ownerId, item.ownerId)).Select(x => new XElement("docType", x.docTypeId)));
                        if(xmlDocTypeElement.HasElements)
                        {
                            xmlDocType = xmlDocTypeElement.ToString(SaveOptions.DisableFormatting);
                            docTypeHashCode = (xmlDocType + groupLogId).GetHashCode();
                        }
                        
                        SavePermission(groupLogId, dtCompany.Rows[0]["COMP_ID"].ToString().ToInt(), dtCompany.Rows[0]["OWNR_ID"].ToString().ToInt(), null, null, xml, xmlDocType, hashcode, docTypeHashCode, connection);
                    }
                }
                else if (!string.IsNullOrEmpty(item.compId))
                {
                    // Company entries already hold their company id, so no lookup is needed.
                    xmlQueueElementGroup.Add(queuesToSave.Where(x => string.Equals(x.compId, item.compId)).Select(x => new XElement("queue", x.queueId)));
                    if (xmlQueueElementGroup.HasElements)
                    {
                        xml = xmlQueueElementGroup.ToString(SaveOptions.DisableFormatting);
                        hashcode = (xml + groupLogId).GetHashCode();
                    }

                    xmlDocTypeElement.Add(docTypesToSave.Where(x => string.Equals(x.compId, item.compId)).Select(x => new XElement("docType", x.docTypeId)));
                    if(xmlDocTypeElement.HasElements)
                    {
                        xmlDocType = xmlDocTypeElement.ToString(SaveOptions.DisableFormatting);
                        docTypeHashCode = (xmlDocType + groupLogId).GetHashCode();
                    }

                    SavePermission(groupLogId, item.compId.ToInt(), null, null, null, xml, xmlDocType, hashcode, docTypeHashCode, connection);
                }
                else if(!isGlobalPermission)
                {
                    // Unscoped entries are written here only when the first pass wrote no global
                    // row.
                    xmlQueueElementGroup.Add(queuesToSave.Where(x => string.IsNullOrEmpty(x.compId) && string.IsNullOrEmpty(x.ownerId) && string.IsNullOrEmpty(x.appId)).Select(x => new XElement("queue", x.queueId)));

                    if (xmlQueueElementGroup.HasElements)
                    {
                        xml = xmlQueueElementGroup.ToString(SaveOptions.DisableFormatting);
                        hashcode = (xml + groupLogId).GetHashCode();
                    }

                    xmlDocTypeElement.Add(docTypesToSave.Where(x => string.IsNullOrEmpty(x.compId) && string.IsNullOrEmpty(x.ownerId) && string.IsNullOrEmpty(x.appId)).Select(x => new XElement("docType", x.docTypeId)));
                    if(xmlDocTypeElement.HasElements)
                    {
                        xmlDocType = xmlDocTypeElement.ToString(SaveOptions.DisableFormatting);
                        docTypeHashCode = (xmlDocType + groupLogId).GetHashCode();
                    }

                    SavePermission(groupLogId, null, null, null, null, xml, xmlDocType, hashcode, docTypeHashCode, connection);
                }
            }
        }

        /// <summary>
        /// Gives one row with COMP_ID, OWNR_ID and APP_ID for an app joined through its owner to a
        /// company, or no rows when a join fails.
        /// </summary>
        private DataTable GetApplicationCompanyAndOwner(int applicationId, IFenbetoConnection connection)
        {
            // The id is an int and is formatted straight into the query text.
            var sqlText = String.Format(@"SELECT TOP 1 [COMPANY].COMP_ID, [OWNER].OWNR_ID, APP_ID FROM APP WITH (NOLOCK) INNER JOIN [OWNER] WITH (NOLOCK) ON [OWNER].OWNR_ID = APP.OWNR_ID INNER JOIN COMPANY WITH (NOLOCK) ON [COMPANY].COMP_ID = [OWNER].COMP_ID WHERE APP_ID = {0}", applicationId);
            return ExecuteCommand(sqlText, connection);
        }

        /// <summary>
        /// Gives one row with COMP_ID and OWNR_ID for an owner and its company, or no rows when
        /// there is no match.
        /// </summary>
        private DataTable GetOwnerCompany(int ownerId, IFenbetoConnection connection)
        {
            var sqlText = String.Format(@"SELECT TOP 1 [COMPANY].COMP_ID, OWNR_ID FROM [OWNER] WITH (NOLOCK) INNER JOIN COMPANY WITH (NOLOCK) ON [COMPANY].COMP_ID = [OWNER].COMP_ID WHERE OWNR_ID = {0}", ownerId);
            return ExecuteCommand(sqlText, connection);
        }

        /// <summary>
        /// Runs raw SQL text on the caller's connection; the second pass reads its DataTable
        /// result.
        /// </summary>
        private DataTable ExecuteCommand(string command, IFenbetoConnection connection)
        {
            DataTable result = null;
            result = connection.Execute<DataTable>(result, command);
            return result;
        }

        #endregion
    }
}
