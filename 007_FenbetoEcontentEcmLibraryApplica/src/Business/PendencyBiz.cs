/*
 * Reads, saves and links pendency records through IPendencyDataAccess, returning typed entities,
 * collections or raw DataTables according to the requested generic type. Single-record overloads
 * wrap an id, name or alias in a Filter and go through the private Get, which fixes the
 * permission, company, ordering and global-visibility arguments. List overloads go through
 * GetPaged, which forwards paging, sorting, company and permission arguments and reports a total
 * count. Row-to-object mapping lives in the three Bind methods, and the injected data access
 * object is the only state. Many failures are rewrapped as FenbetoCustomException with code
 * NotSpecified, some carrying the full exception text.
 */
using Fenbeto.Connection;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    public class PendencyBiz : IPendencyBiz
    {
        /// <summary>
        /// Only state of the class, set once in the constructor; every operation hands storage work
        /// to it.
        /// </summary>
        private readonly IPendencyDataAccess _dataAccess;
        #region Constructors

        public PendencyBiz(IPendencyDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }
        #endregion
        #region  public methods
        /// <summary>
        /// Looks a pendency up by id through the filter key pendencyId, scoped to the given
        /// application and the logged user's Id. The total count from the search is discarded and
        /// no explicit connection is used.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id, int? applicationId, UserLoggedEntity user)
        {
            int? totalRecord = 0;
            var filter = new Filter(true);
            filter.Add("pendencyId", id.ToString());
            return Get(result, filter, applicationId, out totalRecord, user.Id, null);
        }

        /// <summary>
        /// Same lookup, but the caller's connection is passed through to the data access layer.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id, int? applicationId, UserLoggedEntity user, IFenbetoConnection connection)
        {
            int? totalRecord = 0;
            var filter = new Filter(true);
            filter.Add("pendencyId", id.ToString());
            return Get(result, filter, applicationId, out totalRecord, user.Id, connection);
        }

        /// <summary>
        /// Variant that takes a raw user id instead of a UserLoggedEntity, for callers without a
        /// logged-user object.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id, int? applicationId, int userId, IFenbetoConnection connection)
        {
            int? totalRecord = 0;
            var filter = new Filter(true);
            filter.Add("pendencyId", id.ToString());
            return Get(result, filter, applicationId, out totalRecord, userId, connection);
        }

        /// <summary>
        /// Name lookup through the pendencyName filter key; otherwise identical to the id version.
        /// </summary>
        public TResult Get<TResult>(TResult result, string name, int? applicationId, UserLoggedEntity user)
        {
            int? totalRecord = 0;
            var filter = new Filter(true);
            filter.Add("pendencyName", name);
            return Get(result, filter, applicationId, out totalRecord, user.Id, null);
        }

        /// <summary>
        /// Alias lookup through pendencyAlias. Here applicationId comes before alias, which keeps
        /// this signature distinct from the name overload above, since both take a string and an
        /// int?.
        /// </summary>
        public TResult Get<TResult>(TResult result, int? applicationId, string alias, UserLoggedEntity user)
        {
            int? totalRecord = 0;
            var filter = new Filter(true);
            filter.Add("pendencyAlias", alias);
            return Get(result, filter, applicationId, out totalRecord, user.Id, null);
        }


        /// <summary>
        /// List query with no application scope. The caller controls company, global visibility,
        /// sort and result shape, and count receives the total that the data access layer reports.
        /// </summary>
        public TResult Get<TResult>(TResult result, Filter filter, out int? count, int? compId, bool showGlobal, int userId, string orderBy, string sortDir, ResultType type)
        {
            return GetPaged(result, filter, null, userId, null, compId, out count, showGlobal, orderBy, sortDir, type);
        }

        public TResult Get<TResult>(TResult result, Filter filter, int? applicationId, out int? count, int? compId, bool showGlobal, int userId, string orderBy, string sortDir, ResultType type)
        {
            return GetPaged(result, filter, applicationId, userId, null, compId, out count, showGlobal, orderBy, sortDir, type);
        }

        /// <summary>
        /// Shortest list overload: no application, company or permission filter, global entries
        /// shown, and null order and sort direction.
        /// </summary>
        public TResult Get<TResult>(TResult result, Filter filter, out int? count, int userId, ResultType type)
        {
            return GetPaged(result, filter, null, userId, null, null, out count, true, null, null, type);
        }

        /// <summary>
        /// The only overload that forwards a permission name; global entries are always included.
        /// </summary>
        public TResult GetByApplication<TResult>(TResult result, int? applicationId, int? userId, string permissionName, int? compId, Filter filter, out int? count, string orderBy, string sortDir, ResultType type)
        {
            return GetPaged(result, filter, applicationId, userId, permissionName, compId, out count, true, orderBy, sortDir, type);
        }

        public DataTable GetPendencyApplication(int applicationId)
        {
            return _dataAccess.GetPendencyApplication(applicationId);
        }

        public bool IsAssociated(int pendencyId)
        {
            // The initial true is never returned, because the call either overwrites it or throws.
            var result = true;
            try
            {
                result = _dataAccess.IsAssociated(pendencyId);
            }
            catch (Exception ex)
            {
                // Catches every exception type, including FenbetoCustomException, and rewraps it
                // as NotSpecified with ex.ToString(), so the message carries the exception type
                // and stack trace rather than just the text.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            return result;
        } 

        public bool ApplicationIsAssociated(int pendencyId, int applicationId)
        {
            var result = true;
            try
            {
                result = _dataAccess.ApplicationIsAssociated(pendencyId, applicationId);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            return result;
        }

        public void Delete(int pendencyId)
        {
            // Pass-through with no exception wrapping.
            _dataAccess.Delete(pendencyId);
        }

        /// <summary>
        /// Uses the data access layer's GetPendencyId directly, not this class's GetPendencyId, and
        /// treats any id above 0 as existing.
        /// </summary>
        public bool CheckPendencyExist(int? compId, string pendencyName)
        {
            return (_dataAccess.GetPendencyId(pendencyName, compId) > 0);
        }

        public int GetPendencyId(string pendencyName, int? compId)
        {
            try
            {
                // BindPendencyEntity returns null on an empty table, so a name with no match
                // yields 0 here.
                var pendency = BindPendencyEntity(_dataAccess.GetByName(pendencyName, compId));
                return pendency == null ? 0 : pendency.Id;
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// There is no result argument to infer TResult from, so callers must name it explicitly,
        /// as in GetByName&lt;PendencyEntity&gt;(name, compId). That form returns null when no row
        /// matches.
        /// </summary>
        public TResult GetByName<TResult>(string name, int compId)
        {
            object data = null;
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "PendencyEntity":
                        data = BindPendencyEntity(_dataAccess.GetByName(name, compId));
                        break;
                    case "DataTable":
                        data = _dataAccess.GetByName(name, compId);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            return (TResult)data;
        }
        #endregion
        #region PrivateMethods
        /// <summary>
        /// Single-record path: permission and company are null, global entries are shown and
        /// ordering is left null. PendencyEntity is read with ResultType.Basic, while
        /// PendencyDetailsEntity and PendencyCollection use ResultType.Full, so a collection built
        /// here always holds details entities.
        /// </summary>
        private TResult Get<TResult>(TResult result, Filter filter, int? applicationId, out int? count, int currentUserId, IFenbetoConnection connection)
        {
            object data;
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "PendencyEntity":
                        data = BindPendencyEntity(_dataAccess.Get(filter, applicationId, currentUserId, null, null, out count, true, null, null, ResultType.Basic, connection));
                        break;

                    case "PendencyDetailsEntity":
                        data = BindPendencyDetailsEntity(_dataAccess.Get(filter, applicationId, currentUserId, null, null, out count, true, null, null, ResultType.Full, connection));
                        break;

                    case "PendencyCollection":
                        data = BindPendencies(_dataAccess.Get(filter, applicationId, currentUserId, null, null, out count, true, null, null, ResultType.Full, connection), ResultType.Full);
                        break;

                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// List path: every filter, paging and sort argument is forwarded, and the connection is
        /// always null. The type argument both shapes the query and decides how BindPendencies
        /// builds each item.
        /// </summary>
        private TResult GetPaged<TResult>(TResult result, Filter filter, int? applicationId, int? userId, string permissionName, int? compId, out int? count, bool showGlobal, string orderBy, string sortDir, ResultType type)
        {
            count = 0;
            object data;
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "PendencyCollection":
                        data = BindPendencies(_dataAccess.Get(filter, applicationId, userId, permissionName, compId, out count, showGlobal, orderBy, sortDir, type, null), type);
                        break;

                    case "DataTable":
                        data = _dataAccess.Get(filter, applicationId, userId, permissionName, compId, out count, showGlobal, orderBy, sortDir, type, null);
                        break;

                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// Unlike the FieldBiz binders, an empty table gives null, which GetPendencyId turns into
        /// 0. Only the first row is mapped.
        /// </summary>
        private PendencyEntity BindPendencyEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
            {
                return null;
            }

            return new PendencyEntity(
                dataTable.Rows[0]["PNDRSN_ID"].ToString().ToInt(),
                dataTable.Rows[0]["PNDRSN_NAME"].ToString(),
                dataTable.Rows[0]["PNDRSN_ALIAS"].ToString());
        }

        /// <summary>
        /// Also reads the description, timestamp, user login and company columns, and COMP_ID is
        /// the only number read as a nullable int. An empty table gives null.
        /// </summary>
        private PendencyDetailsEntity BindPendencyDetailsEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
            {
                return null;
            }

            return new PendencyDetailsEntity(
                dataTable.Rows[0]["PNDRSN_ID"].ToString().ToInt(),
                dataTable.Rows[0]["PNDRSN_NAME"].ToString(),
                dataTable.Rows[0]["PNDRSN_ALIAS"].ToString(),
                dataTable.Rows[0]["PNDRSN_DESC"].ToString(),
                dataTable.Rows[0]["PNDRSN_INSERTDATE"].ToString().ToDateTime(),
                dataTable.Rows[0]["PNDRSN_UPDATEDATE"].ToString().ToDateTime(),
                dataTable.Rows[0]["USER_LOGIN"].ToString(),
                dataTable.Rows[0]["COMP_ID"].ToString().ToNullableInt(),
                dataTable.Rows[0]["COMP_ALIAS"].ToString());
        }

        /// <summary>
        /// ResultType.Basic builds the three-column PendencyEntity; any other type builds
        /// PendencyDetailsEntity, so the table must then carry the extra columns or the DataRow
        /// indexer throws ArgumentException. An empty table gives an empty collection.
        /// </summary>
        private PendencyCollection BindPendencies(DataTable dataTable, ResultType type)
        {
            var entities = new PendencyCollection();
            foreach (DataRow row in dataTable.Rows)
            {
                if (type == ResultType.Basic)
                {
                    entities.Add(new PendencyEntity(row["PNDRSN_ID"].ToString().ToInt(), row["PNDRSN_NAME"].ToString(), row["PNDRSN_ALIAS"].ToString()));
                }
                else
                {
                    entities.Add(new PendencyDetailsEntity(
                    row["PNDRSN_ID"].ToString().ToInt(),
                    row["PNDRSN_NAME"].ToString(),
                    row["PNDRSN_ALIAS"].ToString(),
                    row["PNDRSN_DESC"].ToString(),
                    row["PNDRSN_INSERTDATE"].ToString().ToDateTime(),
                    row["PNDRSN_UPDATEDATE"].ToString().ToDateTime(),
                    row["USER_LOGIN"].ToString(),
                    row["COMP_ID"].ToString().ToNullableInt(),
                    row["COMP_ALIAS"].ToString()));
                }
            }
            return entities;
        }

        /// <summary>
        /// Returns the integer the data access layer gives back; any exception is rewrapped as
        /// NotSpecified, keeping only its message.
        /// </summary>
        public int Save(int? id, string name, string alias, string description, int? companyId, string userLogin)
        {
            try
            {
                return _dataAccess.Save(id, name, alias, description, companyId, userLogin);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// The associate flag is passed through unchanged, and the result is whatever the data
        /// access layer reports. Failures are rewrapped as NotSpecified with their message.
        /// </summary>
        public bool SaveAssociate(int pendencyId, int applicationId, string userLogin, bool associate)
        {
            var result = false;
            try
            {
                result = _dataAccess.SaveAssociate(pendencyId, applicationId, userLogin, associate);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            return result;
        }

        #endregion
    }
}
