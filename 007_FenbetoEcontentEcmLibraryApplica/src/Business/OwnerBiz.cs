/*
 * Manages owner records and writes an audit entry for each change made through Save, Disabled and
 * Delete. Each of those reads the connection from the connection helper, opens it and starts a
 * ReadCommitted transaction. It then passes that same connection to both the owner data access and
 * the owner log component, and commits, so the change and its log entry are committed together.
 * Reads go through one generic Get, which by the type argument's name returns a DataTable, a
 * collection or a single entity. ResultType decides between the short and the detailed shape.
 */
using System.Data;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    public class OwnerBiz : IOwnerBiz
    {
        private readonly IConnectionHelper _connectionHelper;
        private readonly IOwnerDataAccess _dataAccess;
        private readonly IOwnerLogBiz _ownerLogBiz;

        public OwnerBiz(IConnectionHelper connectionHelper, IOwnerDataAccess dataAccess, IOwnerLogBiz ownerLogBiz)
        {
            _connectionHelper = connectionHelper;
            _dataAccess = dataAccess;
            _ownerLogBiz = ownerLogBiz;
        }

        #region IOwnerBiz Members

        /// <summary>
        /// The log type is Insert when id is null and Update otherwise. The XML snapshot uses the
        /// id returned by the data access, so a new owner is logged with its assigned id. A
        /// FenbetoCustomException rolls the transaction back and is re-raised with code
        /// NotSpecified and the exception's full ToString text, stack trace included. The finally
        /// block closes the connection whether the method returns or throws.
        /// </summary>
        public int Save(int? id, int compId, string name, string alias, string registration, int typeId, int userId,
                        CommonLogInformation logInfo)
        {
            var connection = _connectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                // ReadCommitted lets the statements in this transaction see only data that other
                // sessions have already committed.
                connection.BeginTransaction(IsolationLevel.ReadCommitted);

                var returnId = _dataAccess.Save(id, compId, name, alias, registration, typeId, connection);

                var logType = id == null ? OwnerLogType.Insert : OwnerLogType.Update;
                var xmlOwner = OwnerLogBiz.GetXmlOwner(returnId, compId, name, alias, registration, typeId);
                _ownerLogBiz.Save(logType, returnId, userId, logInfo, xmlOwner, connection);

                connection.CommitTransaction();

                return returnId;
            }
            catch (FenbetoCustomException ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                
                connection.Close();
            }
        }

        /// <summary>
        /// A true disabled value is logged as Disabled and false as Enabled; no XML snapshot is
        /// attached to this change, only null.
        /// </summary>
        public void Disabled(int id, bool disabled, int userId, CommonLogInformation logInfo)
        {
            var connection = _connectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);

                _dataAccess.Disabled(id, disabled, connection);

                var logType = disabled ? OwnerLogType.Disabled : OwnerLogType.Enabled;
                _ownerLogBiz.Save(logType, id, userId, logInfo, null, connection);

                connection.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// The owner's details are read before the transaction starts, because the log needs a
        /// snapshot of the row that the delete removes. That read uses Get with ResultType.Details
        /// and is not given the transaction's connection.
        /// </summary>
        public void Delete(int id, int userId, CommonLogInformation logInfo)
        {
            var connection = _connectionHelper.FenbetoConnection;
            try
            {
                var owner = Get(new OwnerDetailsEntity(), id, null, null, null, ResultType.Details);
                var xmlOwner = OwnerLogBiz.GetXmlOwner(owner.Id, owner.CompanyId, owner.Name, owner.Alias,
                                                       owner.Registration, owner.TypeId);

                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);

                _dataAccess.Delete(id, connection);

                _ownerLogBiz.Save(OwnerLogType.Delete, id, userId, logInfo, xmlOwner, connection);

                connection.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                connection.Close();
            }
        }

        

        /// <summary>
        /// The shortest overload passes null for company, filter, permission and showActive, and
        /// discards the row count.
        /// </summary>
        public TResult Get<TResult>(TResult result, int? id, int? currentUserId, string orderBy, string sortDir, ResultType resultType)
        {
            int? count;

            return Get(result, id, null, null, out count, currentUserId, null, null, orderBy, sortDir, resultType);
        }

        /// <summary>
        /// Forwards with showActive set to null; count is overwritten by the call it forwards to.
        /// </summary>
        public TResult Get<TResult>(TResult result, int? id, int? companyId, Filter filter, out int? count, int? currentUserId, int? permissionId, string orderBy, string sortDir, ResultType resultType)
        {
            count = 0;
            return Get(result, id, companyId, filter, out count, currentUserId, permissionId, null, orderBy, sortDir, resultType);
        }

        /// <summary>
        /// Each supported branch passes every argument to the data access, which also sets count
        /// through its out parameter. OwnerEntity and OwnerDetailsEntity share one branch: the
        /// object built depends on resultType, not on TResult, and an empty table returns null.
        /// Example: Delete asks for an OwnerDetailsEntity with ResultType.Details and gets an
        /// OwnerDetailsEntity bound from the first row.
        /// </summary>
        public TResult Get<TResult>(TResult result, int? id, int? companyId, Filter filter, out int? count, int? currentUserId, int? permissionId, bool? showActive, string orderBy, string sortDir, ResultType resultType)
        {
            count = 0;
            object temp;

            try
            {
                var returnType = typeof (TResult).Name;

                switch (returnType)
                {
                    case "OwnerCollection":
                        temp = BindOwners(_dataAccess.Get(id, companyId, filter, out count, currentUserId, permissionId, showActive, orderBy, sortDir, resultType), resultType);
                        break;
                    case "OwnerEntity":
                    case "OwnerDetailsEntity":
                        temp = BindOwnerEntity(_dataAccess.Get(id, companyId, filter, out count, currentUserId, permissionId, showActive, orderBy, sortDir, resultType), resultType);
                        break;
                    case "DataTable":
                        temp = _dataAccess.Get(id, companyId, filter, out count, currentUserId, permissionId, showActive, orderBy, sortDir, resultType);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", string.Format("Return type '{0}' is not supported.", typeof (TResult).ToString()));
                }
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }

            result = (TResult)temp;

            return result;
        }

        /// <summary>
        /// Returns the data access table of the owner's relation counts unchanged and without
        /// exception wrapping; judging from it whether the delete may proceed is up to the caller.
        /// </summary>
        public DataTable CanDelete(int id)
        {
            return _dataAccess.GetRelationsCount(id);
        }

        #endregion

        /// <summary>
        /// Binds only the first row. Summary reads just the id, name and alias. Any other
        /// ResultType also reads company id and name, the disabled flag, registration, type id and
        /// alias, and the insert and update dates, so queries for those results must return these
        /// columns.
        /// </summary>
        AOwnerEntity BindOwnerEntity(DataTable dataTable, ResultType resultType)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            if(resultType == ResultType.Summary)
                return new OwnerEntity(ExtendsHelper.ToInt(dataTable.Rows[0]["OWNR_ID"].ToString()),
                                          dataTable.Rows[0]["OWNR_NAME"].ToString(),
                                          dataTable.Rows[0]["OWNR_ALIAS"].ToString());

            return new OwnerDetailsEntity(ExtendsHelper.ToInt(dataTable.Rows[0]["OWNR_ID"].ToString()),
                                          dataTable.Rows[0]["OWNR_NAME"].ToString(),
                                          dataTable.Rows[0]["OWNR_ALIAS"].ToString(),
                                          ExtendsHelper.ToInt(dataTable.Rows[0]["COMP_ID"].ToString()),
                                          dataTable.Rows[0]["COMP_NAME"].ToString(),
                                          ExtendsHelper.ToBoolean(dataTable.Rows[0]["OWNR_DISABLED"].ToString(), false),
                                          dataTable.Rows[0]["OWNR_REGISTRATION"].ToString(),
                                          ExtendsHelper.ToInt(dataTable.Rows[0]["OWNRTYPE_ID"].ToString()),
                                          dataTable.Rows[0]["OWNRTYPE_ALIAS"].ToString(),
                                          ExtendsHelper.ToDateTime(dataTable.Rows[0]["OWNR_INSERTDATE"].ToString()),
                                          ExtendsHelper.ToDateTime(dataTable.Rows[0]["OWNR_UPDATEDATE"].ToString()));
        }

        /// <summary>
        /// Applies the same Summary-or-detailed choice to every row, so all entities in one
        /// collection share a shape; an empty table gives an empty collection.
        /// </summary>
        OwnerCollection BindOwners(DataTable dataTable, ResultType resultType)
        {
            var returnCollection = new OwnerCollection();

            foreach (DataRow row in dataTable.Rows)
            {
                if (resultType == ResultType.Summary)
                    returnCollection.Add(new OwnerEntity(ExtendsHelper.ToInt(row["OWNR_ID"].ToString()),
                                                         row["OWNR_NAME"].ToString(),
                                                         row["OWNR_ALIAS"].ToString()));
                else
                    returnCollection.Add(new OwnerDetailsEntity(ExtendsHelper.ToInt(row["OWNR_ID"].ToString()),
                                                         row["OWNR_NAME"].ToString(),
                                                         row["OWNR_ALIAS"].ToString(),
                                                         ExtendsHelper.ToInt(row["COMP_ID"].ToString()),
                                                         row["COMP_NAME"].ToString(),
                                                         ExtendsHelper.ToBoolean(row["OWNR_DISABLED"].ToString(), false),
                                                         row["OWNR_REGISTRATION"].ToString(),
                                                         ExtendsHelper.ToInt(row["OWNRTYPE_ID"].ToString()),
                                                         row["OWNRTYPE_ALIAS"].ToString(),
                                                         ExtendsHelper.ToDateTime(row["OWNR_INSERTDATE"].ToString()),
                                                         ExtendsHelper.ToDateTime(row["OWNR_UPDATEDATE"].ToString())));
            }

            return returnCollection;
        }
    }
}
