/*
 * Turns field rows from the data access layer into typed field objects, or hands back the raw
 * DataTable, depending on the generic type the caller asks for. The public Get and
 * GetByApplication overloads fill in missing arguments and funnel into switch-based readers. Those
 * readers call IFieldDataAccess and map columns through BindEntity, BindRecognizeEntity or
 * BindCollection. Saves and removals go straight to the data access layer. The injected data
 * access object is the only state, so calls need no particular order, and custom exceptions raised
 * inside a reader or save are re-thrown with the code NotSpecified and their original message.
 */
namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    using Fenbeto.Connection;
    using Fenbeto.CustomException;
    using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
    using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
    using Fenbeto.Econtent.Ecm.Library.Application.Entities;
    using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
    using Fenbeto.Econtent.Ecm.Library.Helper;
    using System.Data;

    public class FieldBiz : IFieldBiz
    {
        /// <summary>
        /// Injected through the constructor and the only state of the class; every method hands its
        /// storage work to it.
        /// </summary>
        private readonly IFieldDataAccess _dataAccess;
        #region Constructors

        public FieldBiz(IFieldDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Plain pass-through with no exception wrapping, so whatever the data access layer throws
        /// reaches the caller unchanged.
        /// </summary>
        public DataTable GetTableStructure(string applicationCode, string tableSuffix)
        {
            return _dataAccess.GetTableStructure(applicationCode, tableSuffix);
        }

        /// <summary>
        /// The result argument only fixes TResult; its value is never read and a newly built object
        /// is returned. The id is widened to int? and the name left null for the shared private
        /// Get.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id)
        {
            return Get(result, id, null);
        }

        /// <summary>
        /// Name lookup: the id goes in as null, so the private Get searches by name alone.
        /// </summary>
        public TResult Get<TResult>(TResult result, string name)
        {
            return Get(result, null, name);
        }

        /// <summary>
        /// Passes a null connection down to the data access layer.
        /// </summary>
        public TResult GetByApplication<TResult>(TResult result, int applicationId)
        {
            return GetByApplication(result, applicationId, null);
        }

        public TResult GetByApplication<TResult>(TResult result, int applicationId, IFenbetoConnection connection)
        {
            object data;
            try
            {
                // Dispatch is on the type's short name. FieldCollection binds the rows with
                // withHasValue false, DataTable returns the table as is, and anything else throws.
                switch (typeof(TResult).Name)
                {
                    case "FieldCollection":
                        data = BindCollection(_dataAccess.GetByApplication(applicationId, connection), false);
                        break;
                    case "DataTable":
                        data = _dataAccess.GetByApplication(applicationId, connection);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                // Every custom exception raised above, including the unsupported-type one, is
                // replaced by one coded NotSpecified that keeps only the message. For example,
                // GetByApplication<string> reaches the caller as NotSpecified with "Return type
                // 'System.String' is not supported.", while other exception types are not caught
                // here.
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            // Holding the value as object lets either branch be cast to TResult; the incoming
            // result parameter is simply overwritten.
            result = (TResult)data;

            return result;
        }

        public TResult GetFieldAndHasValue<TResult>(TResult result, int applicationId)
        {
            object data;
            try
            {
                // Same dispatch as GetByApplication, but the collection is bound with withHasValue
                // true, so the table from GetFieldAndHasValue must carry a hasValue column.
                switch (typeof(TResult).Name)
                {
                    case "FieldCollection":
                        data = BindCollection(_dataAccess.GetFieldAndHasValue(applicationId), true);
                        break;
                    case "DataTable":
                        data = _dataAccess.GetFieldAndHasValue(applicationId);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            result = (TResult)data;

            return result;
        }

        public void Save(int? pickListId, int applicationId, string description, string name, string alias, short dataType, int order, int? length, bool? zoomActived, int? positionLeft, int? positionRight, int? positionTop, int? positionBottom, string serializeFile, int? fieldPrecision, int? scale, string mask, bool saveMask, int? width, int? comparisonOperator, bool ignoreSymbols)
        {
            try
            {
                // The data access call takes name, alias, description in that order, unlike this
                // method's description, name, alias, so keep the mapping by name when editing
                // either argument list.
                _dataAccess.Save(null, pickListId, applicationId, name, alias, description, dataType, order, length, zoomActived, positionLeft, positionRight, positionTop, positionBottom, serializeFile, fieldPrecision, scale, mask, saveMask, width, comparisonOperator, ignoreSymbols);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        public void SaveCollection(FieldCollection fields, int applicationId)
        {
            try
            {
                // The whole collection is handed over in one call; only custom exceptions are
                // rewrapped.
                _dataAccess.Save(fields, applicationId);
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
        }

        public void Remove(int id)
        {
            // No exception wrapping here, unlike the save methods.
            _dataAccess.Remove(id);
        }
        #endregion
        #region PrivateMethods
        /// <summary>
        /// Shared by both public Get overloads. FieldEntity asks the data access layer for
        /// FieldType.Basic and FieldRecognizeEntity for FieldType.Recognize, and the matching
        /// binder then maps the first row.
        /// </summary>
        private TResult Get<TResult>(TResult result, int? id, string name)
        {
            object data;
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "FieldEntity":
                        data = BindEntity(_dataAccess.Get(id, name, null, FieldType.Basic));
                        break;

                    case "FieldRecognizeEntity":
                        data = BindRecognizeEntity(_dataAccess.Get(id, name, null, FieldType.Recognize));
                        break;

                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// Maps only the first row. An empty table gives a default FieldEntity rather than null, so
        /// callers cannot use a null check to detect a missing field. Each column is read as text
        /// and converted by the helper extensions, and the trailing false sits where BindCollection
        /// puts the hasValue flag.
        /// </summary>
        private FieldEntity BindEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
            {
                return new FieldEntity();
            }

            return new FieldEntity(
                data.Rows[0]["FLD_ID"].ToString().ToInt(),
                data.Rows[0]["FLD_NAME"].ToString(),
                data.Rows[0]["FLD_ALIAS"].ToString(),
                data.Rows[0]["FLD_DATATYPE"].ToString().ToShort(),
                data.Rows[0]["FLD_LENGTH"].ToString().ToInt(),
                data.Rows[0]["FLD_PRECISION"].ToString().ToInt(),
                data.Rows[0]["FLD_SCALE"].ToString().ToInt(),
                data.Rows[0]["FLD_ZOOMACTIVATED"].ToString().ToBoolean(false),
                data.Rows[0]["FLD_POSITION_BOTTOM"].ToString().ToInt(),
                data.Rows[0]["FLD_POSITION_TOP"].ToString().ToInt(),
                data.Rows[0]["FLD_POSITION_LEFT"].ToString().ToInt(),
                data.Rows[0]["FLD_POSITION_RIGHT"].ToString().ToInt(),
                data.Rows[0]["FLD_ORDER"].ToString().ToInt(),
                data.Rows[0]["PICKLIST_ID"].ToString().ToInt(),
                data.Rows[0]["FLD_DESCRIPTION"].ToString(),
                data.Rows[0]["FLD_MASK"].ToString(),
                data.Rows[0]["FLD_SAVEMASK"].ToString().ToBoolean(false),
                data.Rows[0]["FLD_WIDTH"].ToString().ToInt(),
                data.Rows[0]["FLD_OPERATOR"].ToString().ToInt(),
                data.Rows[0]["FLD_IGNORESYMBOLS"].ToString().ToBoolean(false),
                false);
        }

        /// <summary>
        /// Same mapping as BindEntity plus the FLD_SERIALIZEFILE column, which the basic entity
        /// does not read; an empty table again gives a default object, not null.
        /// </summary>
        private FieldRecognizeEntity BindRecognizeEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
            {
                return new FieldRecognizeEntity();
            }

            return new FieldRecognizeEntity(
                data.Rows[0]["FLD_ID"].ToString().ToInt(),
                data.Rows[0]["FLD_NAME"].ToString(),
                data.Rows[0]["FLD_ALIAS"].ToString(),
                data.Rows[0]["FLD_DATATYPE"].ToString().ToShort(),
                data.Rows[0]["FLD_LENGTH"].ToString().ToInt(),
                data.Rows[0]["FLD_PRECISION"].ToString().ToInt(),
                data.Rows[0]["FLD_SCALE"].ToString().ToInt(),
                data.Rows[0]["FLD_ZOOMACTIVATED"].ToString().ToBoolean(false),
                data.Rows[0]["FLD_POSITION_BOTTOM"].ToString().ToInt(),
                data.Rows[0]["FLD_POSITION_TOP"].ToString().ToInt(),
                data.Rows[0]["FLD_POSITION_LEFT"].ToString().ToInt(),
                data.Rows[0]["FLD_POSITION_RIGHT"].ToString().ToInt(),
                data.Rows[0]["FLD_ORDER"].ToString().ToInt(),
                data.Rows[0]["PICKLIST_ID"].ToString().ToInt(),
                data.Rows[0]["FLD_DESCRIPTION"].ToString(),
                data.Rows[0]["FLD_SERIALIZEFILE"].ToString(),
                data.Rows[0]["FLD_MASK"].ToString(),
                data.Rows[0]["FLD_SAVEMASK"].ToString().ToBoolean(false),
                data.Rows[0]["FLD_WIDTH"].ToString().ToInt(),
                data.Rows[0]["FLD_OPERATOR"].ToString().ToInt(),
                data.Rows[0]["FLD_IGNORESYMBOLS"].ToString().ToBoolean(false),
                false);
        }

        /// <summary>
        /// Adds one collection entry per row, in table order, and an empty table returns an empty
        /// collection, never null. With withHasValue false the hasValue column is never touched, so
        /// tables without it work; with true, a missing column makes the DataRow indexer throw
        /// ArgumentException.
        /// </summary>
        private FieldCollection BindCollection(DataTable data, bool withHasValue)
        {
            FieldCollection fields = new FieldCollection();
            if (data.Rows.Count > 0)
            {
                foreach (DataRow field in data.Rows)
                {
                    fields.Add(
                        field["FLD_ID"].ToString().ToInt(),
                        field["FLD_NAME"].ToString(),
                        field["FLD_ALIAS"].ToString(),
                        field["FLD_DATATYPE"].ToString().ToShort(),
                        field["FLD_LENGTH"].ToString().ToInt(),
                        field["FLD_PRECISION"].ToString().ToInt(),
                        field["FLD_SCALE"].ToString().ToInt(),
                        field["FLD_ZOOMACTIVATED"].ToString().ToBoolean(false),
                        field["FLD_POSITION_BOTTOM"].ToString().ToInt(),
                        field["FLD_POSITION_TOP"].ToString().ToInt(),
                        field["FLD_POSITION_LEFT"].ToString().ToInt(),
                        field["FLD_POSITION_RIGHT"].ToString().ToInt(),
                        field["FLD_ORDER"].ToString().ToInt(),
                        field["PICKLIST_ID"].ToString().ToInt(),
                        field["FLD_DESCRIPTION"].ToString(),
                        field["FLD_MASK"].ToString(),
                        field["FLD_SAVEMASK"].ToString().ToBoolean(false),
                        field["FLD_WIDTH"].ToString().ToInt(),
                        field["FLD_OPERATOR"].ToString().ToInt(),
                        field["FLD_IGNORESYMBOLS"].ToString().ToBoolean(false),
                        withHasValue ? field["hasValue"].ToString().ToBoolean(false) : false);
                }
            }

            return fields;
        }

        public bool HasValue(string name, int applicationId)
        {
            return false;
        }
        #endregion

    }
}
