/*
 * Exposes document-group reads and writes by passing each call to IDocumentGroupDataAccess, and to
 * IDocumentTypeDataAccess for the combined update. Reads come back as DataTable objects. The
 * generic Get overloads choose a binder by the short name of the requested TResult: the first row
 * becomes a single entity, every row becomes a DocumentGroupCollection, or the raw table is
 * returned. Most failures are rethrown as FenbetoCustomException with code "NotSpecified".
 * UpdateDocumentGroupAndDocType is the only method that uses the connection helper, running the
 * group save and every document-type save on one connection inside one transaction.
 */
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    public class DocumentGroupBiz : IDocumentGroupBiz
    {
        private readonly IDocumentGroupDataAccess _dataAccess;
        /// <summary>
        /// Only UpdateDocumentGroupAndDocType uses this, to save document types on the same
        /// connection as the group.
        /// </summary>
        private readonly IDocumentTypeDataAccess _documentTypeDataAccess;
        /// <summary>
        /// Supplies the connection whose transaction UpdateDocumentGroupAndDocType opens, commits
        /// or rolls back; no other method touches it.
        /// </summary>
        private readonly IConnectionHelper _connectionHelper;

        public DocumentGroupBiz(IDocumentGroupDataAccess dataAccess, IDocumentTypeDataAccess documentTypeDataAccess, IConnectionHelper connectionHelper)
        {
            _dataAccess = dataAccess;
            _connectionHelper = connectionHelper;
            _documentTypeDataAccess = documentTypeDataAccess;
        }

        /// <summary>
        /// TResult decides the query shape: DocumentGroupEntity asks the data layer for
        /// ResultType.Simple and DocumentGroupDetailsEntity for ResultType.Detail, so the columns
        /// each binder reads are present. An id with no row yields null, because the binders return
        /// null on an empty table.
        /// </summary>
        public TResult Get<TResult>(int id)
        {
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "DocumentGroupEntity":
                        // The cast goes through Object because C# cannot convert a concrete class
                        // straight to an unconstrained type parameter; the check happens at run
                        // time instead.
                        return (TResult)(Object)BindDocumentGroupEntity(_dataAccess.Get(id, ResultType.Simple));
                    case "DocumentGroupDetailsEntity":
                        return (TResult)(Object)BindDocumentGroupDetailsEntity(_dataAccess.Get(id, ResultType.Detail));
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException customEx)
            {
                // Only FenbetoCustomException is caught, so the unsupported-type error from the
                // default case is rethrown under code "NotSpecified" with the full ToString() text
                // of the first exception, stack trace included; data-layer exceptions of other
                // types pass through unwrapped.
                throw new FenbetoCustomException("NotSpecified", customEx.ToString());
            }
        }

        /// <summary>
        /// The result argument only lets the compiler infer TResult; every case overwrites it or
        /// throws, so its incoming value is never returned. count is set by the data layer from the
        /// same query that applies startRow and endRow.
        /// </summary>
        public TResult Get<TResult>(TResult result, string id, string name, string groupCompAlias, int? docTypeId, string docTypeName
            , string typecompAlias, int? applicationId, int startRow, int endRow, out int count, int? currentUserId, ResultType resultType
            , int? compId, string permissionName, bool showGlobal, string orderBy, string sortDir)
        {
            try
            {
                var table = _dataAccess.Get(id, name, groupCompAlias, docTypeId, docTypeName, typecompAlias, applicationId, startRow, endRow
                    , out count, currentUserId, resultType, compId, permissionName, showGlobal, orderBy, sortDir);

                switch (typeof(TResult).Name)
                {
                    // Only the first row is bound, so a filter matching several groups still
                    // yields one entity, or null when nothing matches.
                    case "DocumentGroupEntity":
                        result = (TResult)(Object)BindDocumentGroupEntity(table);
                        break;
                    case "DocumentGroupCollection":
                        // resultType is passed on so each row is bound with the same shape the
                        // data layer was asked to return.
                        result = (TResult)(Object)BindDocumentGroups(table, resultType);
                        break;
                    // The query result is returned unchanged, with whatever columns the data layer
                    // selected.
                    case "DataTable":
                        result = (TResult)(Object)table;
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }

                return result;
            }
            catch (FenbetoCustomException customEx)
            {
                // Here only Message is kept, unlike the single-id Get, so the original stack trace
                // is not carried into the new exception.
                throw new FenbetoCustomException("NotSpecified", customEx.Message);
            }
        }

        /// <summary>
        /// Unpaged twin of the overload above: it passes null for both row bounds and discards the
        /// count the data layer reports; the binding cases are the same.
        /// </summary>
        public TResult Get<TResult>(TResult result, string id, string name, string groupCompAlias, int? docTypeId, string docTypeName
            , string typecompAlias, int? applicationId, int? currentUserId, ResultType resultType
            , int? compId, string permissionName, bool showGlobal, string orderBy, string sortDir)
        {
            try
            {
                int count;
                var table = _dataAccess.Get(id, name, groupCompAlias, docTypeId, docTypeName, typecompAlias, applicationId
                    , null, null, out count, currentUserId, resultType, compId, permissionName, showGlobal, orderBy, sortDir);

                switch (typeof(TResult).Name)
                {
                    case "DocumentGroupEntity":
                        result = (TResult)(Object)BindDocumentGroupEntity(table);
                        break;
                    case "DocumentGroupCollection":
                        result = (TResult)(Object)BindDocumentGroups(table, resultType);
                        break;
                    case "DataTable":
                        result = (TResult)(Object)table;
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }

                return result;
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.Message);
            }
        }

        /// <summary>
        /// Any exception from the lookup, not just FenbetoCustomException, is wrapped with code
        /// "NotSpecified" and its message.
        /// </summary>
        public int GetDocumentGroupId(string name, int? compId)
        {
            try
            {
                return _dataAccess.GetDocumentGroupId(name, compId);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// No try/catch here, so data-layer exceptions reach the caller in their original type.
        /// </summary>
        public bool CheckExists(string name, int? compId, int userId, string permissionName)
        {
            return _dataAccess.CheckExists(name, compId, userId, permissionName);
        }

        /// <summary>
        /// Reads GROUPDOC_ID and GROUPDOC_NAME from the first row only; an empty table gives null
        /// rather than an exception. Each value is turned into a string before conversion, so a
        /// database null arrives as an empty string.
        /// </summary>
        private DocumentGroupEntity BindDocumentGroupEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            return new DocumentGroupEntity(dataTable.Rows[0]["GROUPDOC_ID"].ToString().ToInt(),
                dataTable.Rows[0]["GROUPDOC_NAME"].ToString());
        }

        /// <summary>
        /// Follows the same first-row rule as the simple binder and adds the description, the
        /// insert and update dates, COMP_ID as a nullable int and COMP_Alias, which a Detail query
        /// has to supply.
        /// </summary>
        private DocumentGroupDetailsEntity BindDocumentGroupDetailsEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            return new DocumentGroupDetailsEntity(dataTable.Rows[0]["GROUPDOC_ID"].ToString().ToInt(),
                dataTable.Rows[0]["GROUPDOC_NAME"].ToString(), dataTable.Rows[0]["GROUPDOC_DESC"].ToString(),
                dataTable.Rows[0]["GROUPDOC_INSERTDATE"].ToString().ToDateTime(), dataTable.Rows[0]["GROUPDOC_UPDATEDATE"].ToString().ToDateTime(),
                dataTable.Rows[0]["COMP_ID"].ToString().ToNullableInt(), dataTable.Rows[0]["COMP_Alias"].ToString());
        }

        /// <summary>
        /// Builds one entity per row in table order; an empty table yields an empty collection, not
        /// null.
        /// </summary>
        private DocumentGroupCollection BindDocumentGroups(DataTable dataTable, ResultType type)
        {
            var documentGroups = new DocumentGroupCollection();
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
                // Only ResultType.Simple gives plain entities; every other ResultType value binds
                // the detail columns, which the table must then contain.
                if (type == ResultType.Simple)
                    documentGroups.Add(new DocumentGroupEntity(row["GROUPDOC_ID"].ToString().ToInt(), row["GROUPDOC_NAME"].ToString()));
                else
                    documentGroups.Add(new DocumentGroupDetailsEntity(row["GROUPDOC_ID"].ToString().ToInt(), row["GROUPDOC_NAME"].ToString(), row["GROUPDOC_DESC"].ToString(),
                    row["GROUPDOC_INSERTDATE"].ToString().ToDateTime(), row["GROUPDOC_UPDATEDATE"].ToString().ToDateTime()
                    , row["COMP_ID"].ToString().ToNullableInt(), row["COMP_Alias"].ToString()));

            }
            return documentGroups;
        }

        /// <summary>
        /// Insert overload that returns the id the data layer reports for the new group. Any
        /// failure is wrapped and thrown, so the initial 0 never reaches a caller.
        /// </summary>
        public int Save(string name, string description, string userLogin, int? compId)
        {
            int id = 0;
            try
            {
                id = _dataAccess.Save(name, description, userLogin, compId);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            return id;
        }

        /// <summary>
        /// Update overload keyed by id; with no return value, success shows only as the absence of
        /// an exception.
        /// </summary>
        public void Save(int id, string name, string description, string userLogin, int? compId)
        {
            try
            {
                _dataAccess.Save(id, name, description, userLogin, compId);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Saves the group, then each document type, through one connection so they commit together
        /// under ReadCommitted; if any step throws, RollbackTransaction is called. Each type keeps
        /// its own DocumentGroupId, while compId and userLogin come from the parameters.
        /// </summary>
        public void UpdateDocumentGroupAndDocType(int id, string name, string description, string userLogin, int? compId, DocumentTypeCollection documentTypeCollection)
        {
            var connection = _connectionHelper.FenbetoConnection;

            try
            {
                // The connection is opened before the transaction begins, and both data-access
                // calls receive it so their saves join that transaction.
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);

                _dataAccess.Save(id, name, description, userLogin, compId, connection);

                // The foreach casts every element to DocumentTypeDetailsEntity. An element of
                // another type throws InvalidCastException after the group has been saved, and
                // that exception lands in the catch below.
                foreach (DocumentTypeDetailsEntity documentType in documentTypeCollection)
                {
                    _documentTypeDataAccess.Save(documentType.Id, documentType.Name, documentType.Command, documentType.Description
                        , documentType.DocumentGroupId, userLogin, documentType.TemporalityDay, compId, connection);
                }

                connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                // The rollback runs before wrapping, so the group save and any completed type
                // saves are not committed.
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                // Closing in finally releases the connection on both success and failure.
                connection.Close();
            }
        }

        public void Delete(int id)
        {
            try
            {
                // Any data-layer failure is wrapped in a FenbetoCustomException carrying the
                // original message.
                _dataAccess.Delete(id);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }
    }
}
