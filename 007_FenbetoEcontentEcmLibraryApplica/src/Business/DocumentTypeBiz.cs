/*
 * Handles document-type reads and writes by passing each call to IDocumentTypeDataAccess and
 * turning the returned DataTable into entities. The generic methods choose their output by the
 * short name of TResult. DocumentTypeEntity and DocumentTypeDetailsEntity bind the first row,
 * DocumentTypeCollection binds every row, and DataTable returns the table untouched. Which columns
 * a binder reads depends on ResultType, so the value sent to the data layer and the one used for
 * binding have to agree. Errors are mostly rethrown as FenbetoCustomException with code
 * "NotSpecified", though some methods wrap only that type and let other exceptions escape
 * unchanged.
 */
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
    public class DocumentTypeBiz : IDocumentTypeBiz
    {
        /// <summary>
        /// The class's only dependency; every public method is a thin layer over one of its calls.
        /// </summary>
        private readonly IDocumentTypeDataAccess _dataAccess;
        public DocumentTypeBiz(IDocumentTypeDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }


        /// <summary>
        /// DocumentTypeEntity requests a Simple query and DocumentTypeDetailsEntity a Detail query,
        /// matching the columns each binder reads; an id with no row yields null.
        /// </summary>
        public TResult Get<TResult>(int id)
        {
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "DocumentTypeEntity":
                        // The concrete entity is boxed through Object so it can be cast to
                        // TResult, with the check made at run time.
                        return (TResult)(Object)BindDocumentTypeEntity(_dataAccess.Get(id, ResultType.Simple));
                    case "DocumentTypeDetailsEntity":
                        return (TResult)(Object)BindDocumentTypeDetailsEntity(_dataAccess.Get(id, ResultType.Detail));
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException customEx)
            {
                // Only FenbetoCustomException is caught, so the unsupported-type error is rethrown
                // as "NotSpecified" with its full ToString() text, while data-layer exceptions of
                // other types escape unchanged.
                throw new FenbetoCustomException("NotSpecified", customEx.ToString());
            }
        }

        /// <summary>
        /// In this paged query, startRow and endRow are nullable and go straight to the data layer,
        /// which also sets count. There is no single-entity case, so asking for DocumentTypeEntity
        /// ends in the "NotSpecified" exception.
        /// </summary>
        public TResult Get<TResult>(TResult result, string id, string name, string companyAlias, int? documentGroupId, int? applicationId
            , int? startRow, int? endRow, out int count, int? currentUserId, ResultType resultType, int? compId, string permissionName
            , bool showGlobal, string orderBy, string sortDir)
        {
            try
            {
                var table = _dataAccess.Get(id, name, companyAlias, documentGroupId, applicationId, startRow, endRow, out count
                    , currentUserId, resultType, compId, permissionName, showGlobal, orderBy, sortDir);

                switch (typeof(TResult).Name)
                {
                    // resultType drives both the query and the binder, so Simple rows become
                    // DocumentTypeEntity and any other value gives DocumentTypeDetailsEntity.
                    case "DocumentTypeCollection":
                        result = (TResult)(Object)BindDocumentTypes(table, resultType);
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
                // Only the message of the caught exception is kept; its stack trace is not carried
                // over.
                throw new FenbetoCustomException("NotSpecified", customEx.Message);
            }
        }

        /// <summary>
        /// Lists the types of one document group. The id, name and company alias filters are sent
        /// as null, so only group, application and user narrow the query; userId may itself be
        /// null.
        /// </summary>
        public TResult Get<TResult>(TResult result, int documentGroupId, int? applicationId
            , int? userId, ResultType resultType)
        {
            try
            {
                var dataTable = _dataAccess.Get(null, null, null, documentGroupId, applicationId, userId, resultType);

                switch (typeof(TResult).Name)
                {
                    case "DocumentTypeCollection":
                        result = (TResult)(Object)BindDocumentTypes(dataTable, resultType);
                        break;
                    case "DataTable":
                        result = (TResult)(Object)dataTable;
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
        /// Filters like the group overload but also takes id, name and company alias, with the user
        /// id read from the logged-in entity. A null user throws NullReferenceException on user.Id,
        /// which the catch below does not intercept.
        /// </summary>
        public TResult Get<TResult>(TResult result, string id, string name, string companyAlias, int? documentGroupId, int? applicationId, UserLoggedEntity user, ResultType resultType)
        {
            try
            {
                var dataTable = _dataAccess.Get(id, name, companyAlias, documentGroupId, applicationId, user.Id, resultType);

                switch (typeof(TResult).Name)
                {
                    case "DocumentTypeCollection":
                        result = (TResult)(Object)BindDocumentTypes(dataTable, resultType);
                        break;
                    case "DataTable":
                        result = (TResult)(Object)dataTable;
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
        /// The collection is always bound with ResultType.Simple, so the relation query must return
        /// DOCTYPE_ID, DOCTYPE_NAME, DOCTYPE_COMMAND and GROUPDOC_ID. Each case runs the query
        /// itself, so one call is made per invocation.
        /// </summary>
        public TResult GetDocTypeApplicationRelations<TResult>(TResult result, int? companyId, int? ownerId, int? applicationId)
        {
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "DocumentTypeCollection":
                        return (TResult)(Object)BindDocumentTypes(_dataAccess.GetDocTypeApplicationRelations(companyId, ownerId, applicationId), ResultType.Simple);
                    case "DataTable":
                        return (TResult)(Object)_dataAccess.GetDocTypeApplicationRelations(companyId, ownerId, applicationId);
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.ToString());
            }
        }

        /// <summary>
        /// Catches only FenbetoCustomException; any other failure from the count query reaches the
        /// caller in its own type.
        /// </summary>
        public int GetCountRelated(int id)
        {
            try
            {
                return _dataAccess.GetCountRelated(id);
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.Message);
            }
        }

        /// <summary>
        /// Looks up a type id by group, name and company; any exception becomes a "NotSpecified"
        /// error with the original message.
        /// </summary>
        public int GetDocumentTypeId(int groupDocId, string docTypeName, int? compId)
        {
            try
            {
                return _dataAccess.GetDocumentTypeId(groupDocId, docTypeName, compId);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// userId and compId are nullable and passed to the data layer unchanged; every exception
        /// is wrapped with its message.
        /// </summary>
        public bool CheckExistsDocType(int groupDocId, string docTypeName, int? userId, int? compId)
        {
            try
            {
                return _dataAccess.CheckExistsDocType(groupDocId, docTypeName, userId, compId);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Insert overload that returns the id the data layer assigns; a failure throws, so the
        /// starting 0 never reaches the caller.
        /// </summary>
        public int Save(string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId)
        {
            int id = 0;
            try
            {
                id = _dataAccess.Save(name, command, description, documentGroupId, userLogin, temporalityDay, compId);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            return id;
        }

        /// <summary>
        /// Update overload taking the same fields plus the id; it passes no connection, so the save
        /// runs as its own data-layer call.
        /// </summary>
        public void Save(int id, string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId)
        {
            try
            {
                _dataAccess.Save(id, name, command, description, documentGroupId, userLogin, temporalityDay, compId);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Any exception from the delete is wrapped with code "NotSpecified" and its message.
        /// </summary>
        public void Delete(int id)
        {
            try
            {
                _dataAccess.Delete(id);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        /// <summary>
        /// Finds a type by its command text within one company. The entity case binds only the
        /// first matching row, or returns null if none match; the DataTable case returns every row.
        /// </summary>
        public TResult GetByCommand<TResult>(string command, int companyId)
        {
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "DocumentTypeEntity":
                        return (TResult)(Object)BindDocumentTypeEntity(_dataAccess.GetByCommand(command, companyId));
                    case "DataTable":
                        return (TResult)(Object)_dataAccess.GetByCommand(command, companyId);
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.ToString());
            }
        }

        public bool CheckDocTypeApplicationRelated(int id, int applicationId)
        {
            try
            {
                return _dataAccess.CheckDocTypeApplicationRelated(id, applicationId);
            }
            catch (Exception ex)
            {
                // The rethrown message is ex.ToString() rather than ex.Message, so it carries the
                // exception type and stack trace as well.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// docTypeIds is handed to the data layer as one string, with no parsing here. Binding
        /// always uses ResultType.Simple, so only the four simple columns are read from each row.
        /// </summary>
        public TResult GetDocTypeByIds<TResult>(TResult result, int appId, int currentUserId, string docTypeIds)
        {
            try
            {
                var table = _dataAccess.GetDocTypeByIds(appId, currentUserId, docTypeIds);

                switch (typeof(TResult).Name)
                {
                    case "DocumentTypeCollection":
                        result = (TResult)(Object)BindDocumentTypes(table, ResultType.Simple);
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
                throw new FenbetoCustomException("NotSpecified", customEx.ToString());
            }
        }

        /// <summary>
        /// Reads DOCTYPE_ID, DOCTYPE_NAME, DOCTYPE_COMMAND and GROUPDOC_ID from the first row;
        /// further rows are ignored and an empty table gives null.
        /// </summary>
        private DocumentTypeEntity BindDocumentTypeEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            return new DocumentTypeEntity(dataTable.Rows[0]["DOCTYPE_ID"].ToString().ToInt(),
                dataTable.Rows[0]["DOCTYPE_NAME"].ToString(), dataTable.Rows[0]["DOCTYPE_COMMAND"].ToString(),
                dataTable.Rows[0]["GROUPDOC_ID"].ToString().ToInt());
        }

        /// <summary>
        /// Detail binder for single-id lookups. It also reads the description, the insert and
        /// update dates, the temporality days and the company, and DOCTYPE_TEMPORALITY_DAY and
        /// COMP_ID go through the nullable-int conversion.
        /// </summary>
        private DocumentTypeDetailsEntity BindDocumentTypeDetailsEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            return new DocumentTypeDetailsEntity(dataTable.Rows[0]["DOCTYPE_ID"].ToString().ToInt(),
                dataTable.Rows[0]["DOCTYPE_NAME"].ToString(), dataTable.Rows[0]["DOCTYPE_COMMAND"].ToString(),
                dataTable.Rows[0]["DOCTYPE_DESC"].ToString(), dataTable.Rows[0]["GROUPDOC_ID"].ToString().ToInt(),
                dataTable.Rows[0]["DOCTYPE_INSERTDATE"].ToString().ToDateTime(), dataTable.Rows[0]["DOCTYPE_UPDATEDATE"].ToString().ToDateTime()
                , dataTable.Rows[0]["DOCTYPE_TEMPORALITY_DAY"].ToString().ToNullableInt(), dataTable.Rows[0]["COMP_ID"].ToString().ToNullableInt()
                , dataTable.Rows[0]["COMP_ALIAS"].ToString());
        }

        /// <summary>
        /// Builds one entity per row in table order, and an empty collection for an empty table.
        /// Simple binds four columns and every other ResultType binds all ten. A table missing a
        /// detail column makes the DataRow name lookup throw ArgumentException.
        /// </summary>
        private DocumentTypeCollection BindDocumentTypes(DataTable dataTable, ResultType type)
        {
            var documentTypes = new DocumentTypeCollection();
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
                if (type == ResultType.Simple)
                    documentTypes.Add(new DocumentTypeEntity(row["DOCTYPE_ID"].ToString().ToInt(), row["DOCTYPE_NAME"].ToString()
                        , row["DOCTYPE_COMMAND"].ToString(), row["GROUPDOC_ID"].ToString().ToInt()));
                else
                    documentTypes.Add(new DocumentTypeDetailsEntity(row["DOCTYPE_ID"].ToString().ToInt(), row["DOCTYPE_NAME"].ToString()
                        , row["DOCTYPE_COMMAND"].ToString(), row["DOCTYPE_DESC"].ToString()
                        , row["GROUPDOC_ID"].ToString().ToInt(), row["DOCTYPE_INSERTDATE"].ToString().ToDateTime(), row["DOCTYPE_UPDATEDATE"].ToString().ToDateTime()
                        , row["DOCTYPE_TEMPORALITY_DAY"].ToString().ToNullableInt(), row["COMP_ID"].ToString().ToNullableInt(), row["COMP_ALIAS"].ToString()));

            }
            return documentTypes;
        }
    }
}
