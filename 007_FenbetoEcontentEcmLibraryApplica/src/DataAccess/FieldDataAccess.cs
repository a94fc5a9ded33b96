/*
 * Reads and writes field definitions for an application through stored procedures in the p_Field
 * package. Each call builds a ParameterCollection, opens the connection from the inherited
 * ConnectionHelper, runs one procedure and closes the connection again. The three read methods
 * that return field lists sort the returned rows by FLD_ORDER before handing them back. Both Save
 * overloads build their parameters with CreateParemeters, so a single field and a batch send the
 * same parameter set to spSaveField, and the batch version wraps every row in one ReadCommitted
 * transaction.
 */
using System;
using System.Data;
using System.Linq;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using FieldCollection = Fenbeto.Econtent.Ecm.Library.Application.Entities.FieldCollection;
namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    public class FieldDataAccess : BaseDataAccess, IFieldDataAccess
    {
        public FieldDataAccess(Fenbeto.Connection.Helpers.IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }
        /// <summary>
        /// Returns the table produced by spGetTableStructure for the given application code and
        /// table suffix. Any exception inside the try block is caught and discarded, so a failure
        /// yields null rather than a thrown error, and callers must treat null as having no
        /// structure.
        /// </summary>
        public DataTable GetTableStructure(string applicationCode, string tableSuffix)
        {
            DataTable result = null;
            try
            {
                var parameters = new ParameterCollection();
                // These two parameter names carry an @ prefix, unlike every other parameter name
                // in this class.
                parameters.Add("@App_Code", ParameterDirection.Input, applicationCode, DbType.String, false);
                parameters.Add("@Table_Suffix", ParameterDirection.Input, tableSuffix, DbType.String, false);
                var connection = this.ConnectionHelper.FenbetoConnection;
                connection.Open();
                result = connection.Execute(result, "p_Field", "spGetTableStructure", parameters);
                connection.Close();
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Looks up fields by optional id, name and application. resultType picks the procedure:
        /// FieldType.Common runs spGetField, and any other value runs spGetFieldRecognize, both
        /// with the same four parameters.
        /// </summary>
        public DataTable Get(int? id, string name, int? applicationId, FieldType resultType)
        {
            DataTable result = null;
            var parameters = new ParameterCollection();
            parameters.Add("fieldId", ParameterDirection.Input, id, DbType.Int32, false);
            parameters.Add("fieldName", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            // The null result passed in only gives Execute its result type, and the table Execute
            // returns replaces it.
            result = resultType == FieldType.Common ? connection.Execute(result, "p_Field", "spGetField", parameters) : connection.Execute(result, "p_Field", "spGetFieldRecognize", parameters);
            connection.Close();
            // The row count check is needed because CopyToDataTable throws on an empty row
            // sequence, so an empty or null table is returned unchanged instead.
            if (result != null && result.Rows.Count > 0)
            {
                // Select with an empty filter keeps every row and sorts it by FLD_ORDER, and
                // CopyToDataTable then builds a new table. For example, rows with FLD_ORDER 3, 1,
                // 2 come back as 1, 2, 3.
                return result.Select(string.Empty, "FLD_ORDER ASC").CopyToDataTable();
            }

            return result;
        }
        /// <summary>
        /// Lists the fields of one application via spGetField, sending DBNull for id and name so
        /// that only applicationId filters. When connection is null, the method opens and closes
        /// its own connection. When a connection is given, it must already be open; it is used as
        /// is and left open for the caller to close.
        /// </summary>
        public DataTable GetByApplication(int applicationId, IFenbetoConnection connection)
        {
            DataTable result = null;
            // This value is captured before connection is reassigned, so the close further down
            // only happens for a connection this method opened itself.
            var connIsNull = connection == null;
            var parameters = new ParameterCollection();
            parameters.Add("fieldId", ParameterDirection.Input, DBNull.Value, DbType.Int32, false);
            parameters.Add("fieldName", ParameterDirection.Input, DBNull.Value, DbType.String, false);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            if (connIsNull)
            {
                connection = this.ConnectionHelper.FenbetoConnection;
                connection.Open();
            }
            result = connection.Execute(result, "p_Field", "spGetField", parameters);

            if (connIsNull)
                connection.Close();

            if (result != null && result.Rows.Count > 0)
            {
                return result.Select(string.Empty, "FLD_ORDER ASC").CopyToDataTable();
            }

            return result;
        }

        /// <summary>
        /// Uses the same parameters and FLD_ORDER sorting as GetByApplication, but runs
        /// spGetFieldAndHasValue, always on its own connection.
        /// </summary>
        public DataTable GetFieldAndHasValue(int applicationId)
        {
            DataTable result = null;
            var parameters = new ParameterCollection();
            parameters.Add("fieldId", ParameterDirection.Input, DBNull.Value, DbType.Int32, false);
            parameters.Add("fieldName", ParameterDirection.Input, DBNull.Value, DbType.String, false);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute(result, "p_Field", "spGetFieldAndHasValue", parameters);
            connection.Close();

            if (result != null && result.Rows.Count > 0)
            {
                return result.Select(string.Empty, "FLD_ORDER ASC").CopyToDataTable();
            }

            return result;
        }

        /// <summary>
        /// Saves one field with spSaveField on a fresh connection. Nothing is returned: the int
        /// passed to Execute is a throwaway, and fieldId, although sent as InputOutput, is not read
        /// back.
        /// </summary>
        public void Save(int? id, int? pickListId, int applicationId, string name, string alias, string description,
                        short dataType, int order, int? length, bool? zoomActived, int? positionLeft, int? positionRight,
                        int? positionTop, int? positionBottom, string serializeFile, int? fieldPrecision, int? scale, string mask, bool saveMask, int? width, int? comparisonOperator,
                        bool ignoreSymbols)
        {
            var parameters = CreateParemeters(id, pickListId, applicationId, name, alias, description, dataType, order, length,
                        zoomActived, positionLeft, positionRight, positionTop, positionBottom, serializeFile, fieldPrecision, scale, mask, saveMask, width, comparisonOperator, ignoreSymbols);
            int result = 0;
            var connection = this.ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute(result, "p_Field", "spSaveField", parameters);
            connection.Close();
        }
        /// <summary>
        /// Saves every FieldEntity in fields under one ReadCommitted transaction, so the rows are
        /// committed together or, on a FenbetoCustomException, rolled back together. serializeFile
        /// is always sent as an empty string here, and applicationId comes from the argument rather
        /// than from each entity.
        /// </summary>
        public void Save(FieldCollection fields, int applicationId)
        {
            var connection = this.ConnectionHelper.FenbetoConnection;
            int result = 0;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                foreach (FieldEntity f in fields)
                {
                    var parameters = CreateParemeters(f.Id, f.PickListId, applicationId, f.Name, f.Alias, f.Description,
                                            f.DataType, f.Order, f.Length, f.ZoomActived, f.PositionLeft, f.PositionRight, f.PositionTop, f.PositionBottom, string.Empty, f.Precision, f.Scale, f.Mask, f.SaveMask, f.Width, f.Operator, f.IgnoreSymbols);

                    connection.Execute(result, "p_Field", "spSaveField", parameters);
                }
                connection.CommitTransaction();

            }
            catch (CustomException.FenbetoCustomException ex)
            {
                // Rolls back the whole batch, then throws a new FenbetoCustomException with code
                // "NotSpecified" and the original message. Exceptions of other types are not
                // caught here and go straight through the finally block.
                connection.RollbackTransaction();
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Deletes one field through spRemoveField, without a transaction. A FenbetoCustomException
        /// is rethrown as a new one with code "NotSpecified" and the same message, and the finally
        /// block closes the connection either way.
        /// </summary>
        public void Remove(int id)
        {
            var connection = this.ConnectionHelper.FenbetoConnection;
            int result = 0;
            try
            {
                connection.Open();
                var paramters = new ParameterCollection();
                paramters.Add("fieldId", ParameterDirection.Input, id, DbType.Int32, false);
                connection.Execute(result, "p_Field", "spRemoveField", paramters);
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Builds the spSaveField parameter list shared by both Save overloads, in a fixed order
        /// that ends with the cCursor output parameter. fieldId is InputOutput and takes a nullable
        /// id. Some outgoing names differ from the C# argument names: order goes out as fieldOrder,
        /// and comparisonOperator goes out as operator.
        /// </summary>
        private ParameterCollection CreateParemeters(int? id, int? pickListId, int applicationId, string name, string alias,
                                        string description, short dataType, int order, int? length, bool? zoomActived,
                                        int? positionLeft, int? positionRight, int? positionTop, int? positionBottom, 
                                        string serializeFile, int? fieldPrecision, int? scale, string mask, bool saveMask, 
                                        int? width, int? comparisonOperator, bool ignoreSymbols)
        {
            var parameters = new ParameterCollection{
                                {"fieldId",ParameterDirection.InputOutput,id,DbType.Int32,true},
                                {"pickListId",ParameterDirection.Input,pickListId,DbType.Int32,true},
                                {"applicationId",ParameterDirection.Input,applicationId,DbType.Int32,false},
                                { "name", ParameterDirection.Input, name, DbType.String, false },
 			                    {"alias", ParameterDirection.Input, alias, DbType.String, false},
			                    {"description", ParameterDirection.Input, description, DbType.String, false},
			                    {"dataType",ParameterDirection.Input, dataType, DbType.Int16, false},
			                    {"fieldOrder", ParameterDirection.Input, order, DbType.Int32, false},
			                    {"length",ParameterDirection.Input, length, DbType.Int32, true},
                                {"zoomActived",ParameterDirection.Input, zoomActived, DbType.Boolean, true},                                
                                {"positionLeft",ParameterDirection.Input, positionLeft, DbType.Int32, true},
                                {"positionRight",ParameterDirection.Input, positionRight, DbType.Int32, true},
                                {"positionTop",ParameterDirection.Input, positionTop, DbType.Int32, true},
                                {"positionBottom",ParameterDirection.Input, positionBottom, DbType.Int32, true},
                                {"serializeFile",ParameterDirection.Input, serializeFile, DbType.String, true},
                                { "fieldPrecision", ParameterDirection.Input, fieldPrecision, DbType.Int32, true },
                                { "scale", ParameterDirection.Input, scale, DbType.Int32, true },
                                { "mask", ParameterDirection.Input, mask, DbType.String, true },
                                { "saveMask", ParameterDirection.Input, saveMask, DbType.Boolean, false},
                                 { "width", ParameterDirection.Input, width, DbType.Int32, true },
                                 { "operator", ParameterDirection.Input, comparisonOperator, DbType.Int32, true },
                                 { "ignoreSymbols", ParameterDirection.Input, ignoreSymbols, DbType.Boolean, true},
                                {"cCursor",ParameterDirection.Output,null,DbType.Object,false}
                                };
            return parameters;
        }

    }
}
