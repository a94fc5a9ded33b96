using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using System;
using System.Data;
using System.Globalization;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    /// <summary>
    /// CLass responsible for manipulating  data at the database level  for ECM_IND_Flow table
    /// </summary>
    public class FlowDataAccess : BaseDataAccess, IFlowDataAccess
    {
        #region Constructor

        public FlowDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Inserts record that defines which workflow was executed in the insertion of an index content
        /// </summary>
        /// <param name="applicationCode">Application code</param>
        /// <param name="indId">Index Identification</param>
        /// <param name="codFlowExecuteUid">GUID referring to the COD_FlowExecute field</param>
        /// <param name="codFlowExecute">Workflow identification that was executed in the insertion of the content</param>
        /// <param name="codFlowExecuteTaskUid">GUID referring to COD_FlowExecuteTask</param>
        /// <param name="codFlowExecuteTask">Identification of workflow activity that was executed in the insertion of the content</param>
        /// <returns>Returns true or false identifying success or failure respectively</returns>
        public bool Insert(string applicationCode, long indId, Guid? codFlowExecuteUid, int? codFlowExecute, Guid? codFlowExecuteTaskUid, int? codFlowExecuteTask)
        {
            bool spretInsert = false;
            IFenbetoConnection fenbetoCon = ConnectionHelper.FenbetoConnection;
            // Open is called before the try. A failure to open therefore throws to the caller
            // instead of returning false. Once the connection is open, the finally closes it on
            // every path.
            fenbetoCon.Open();

            try
            {
                ParameterCollection paramColl = new ParameterCollection();
                paramColl.Add("IndId", ParameterDirection.Input, indId, DbType.Int64, false);
                paramColl.Add("CodFlowExecuteUid", ParameterDirection.Input, codFlowExecuteUid, DbType.Guid, false);
                paramColl.Add("CodFlowExecute", ParameterDirection.Input, codFlowExecute, DbType.Int32, true);
                paramColl.Add("CodFlowExecuteTaskUid", ParameterDirection.Input, codFlowExecuteTaskUid, DbType.Guid, true);
                paramColl.Add("CodFlowExecuteTask", ParameterDirection.Input, codFlowExecuteTask, DbType.Int32, true);

                string packageName = "p_Flow";
                // The procedure name is built per application code. With "ABC", "spIns_{0}_Flow"
                // becomes "spIns_ABC_Flow", so each application code needs its own insert
                // procedure in the p_Flow package.
                string procNameFormatCreate = "spIns_{0}_Flow";

                spretInsert = fenbetoCon.Execute(spretInsert, packageName, string.Format(CultureInfo.CurrentCulture, procNameFormatCreate, applicationCode), paramColl);

                return spretInsert;
            }
            catch (Exception)
            {
                // Any exception while building the parameters or running the procedure is reported
                // only as false. The cause is neither logged nor rethrown.
                return false;
            }
            finally
            {
                fenbetoCon.Close();
            }
        }

        /// <summary>
        /// Deletes the record that defines which workflow was executed in the insertion of an index content
        /// </summary>
        /// <returns>Returns true or false identifying success or failure respectively</returns>
        public bool Delete(long indId, LogTypes logType, CommonLogInformation commonLogInformation, Guid? codFlowExecuteUid = null, int? codFlowExecute = null, Guid? codFlowExecuteTaskUid = null, int? codFlowExecuteTask = null)
        {
            bool spretDelete = false;
            IFenbetoConnection fenbetoCon = ConnectionHelper.FenbetoConnection;
            fenbetoCon.Open();

            try
            {
                ParameterCollection paramColl = new ParameterCollection();
                // Only IndexId is required. Every other filter defaults to null and is sent as
                // given.
                paramColl.Add("IndId", ParameterDirection.Input, indId, DbType.Int64, false);
                paramColl.Add("CodFlowExecuteUid", ParameterDirection.Input, codFlowExecuteUid, DbType.Guid, true);
                paramColl.Add("CodFlowExecute", ParameterDirection.Input, codFlowExecute, DbType.Int32, true);
                paramColl.Add("CodFlowExecuteTaskUid", ParameterDirection.Input, codFlowExecuteTaskUid, DbType.Guid, true);
                paramColl.Add("CodFlowExecuteTask", ParameterDirection.Input, codFlowExecuteTask, DbType.Int32, true);

                // Delete calls the single procedure spDel_Flow whatever the application. Only the
                // insert and update names carry the application code.
                spretDelete = fenbetoCon.Execute(spretDelete, "p_Flow", "spDel_Flow", paramColl);

                return spretDelete;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                fenbetoCon.Close();
            }
        }

        /// <summary>
        /// Update the workflow correlation uid with the latest workflow identified
        /// </summary>
        /// <param name="codFlowExecuteUid">GUID referring to the COD_FlowExecute field</param>
        /// <param name="codFlowExecute">Workflow identification that was executed in the insertion of the content</param>
        /// <param name="applicationCode">Application code</param>
        /// <returns>Returns true or false identifying success or failure respectively</returns>
        public bool UpdateCodFlowExecute(Guid codFlowExecuteUid, string codFlowExecute, string applicationCode)
        {
            bool spretUpdate = false;
            IFenbetoConnection fenbetoCon = ConnectionHelper.FenbetoConnection;
            // This follows the same open/close rule as Insert: an open failure throws, and any
            // later exception returns false.
            fenbetoCon.Open();

            try
            {
                ParameterCollection paramColl = new ParameterCollection();
                paramColl.Add("CodFlowExecuteUid", ParameterDirection.Input, codFlowExecuteUid, DbType.Guid, false);
                paramColl.Add("CodFlowExecute", ParameterDirection.Input, codFlowExecute, DbType.Int32, false);

                string packageName = "p_Flow";
                // With applicationCode "ABC" the procedure called is
                // "spUpd_ABC_FlowCodFlowExecute".
                string procNameFormatCreate = "spUpd_{0}_FlowCodFlowExecute";

                spretUpdate = fenbetoCon.Execute(spretUpdate, packageName, string.Format(CultureInfo.CurrentCulture, procNameFormatCreate, applicationCode), paramColl);

                return spretUpdate;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                fenbetoCon.Close();
            }
        }

        /// <summary>
        /// Returns the database type matching a data type code
        /// </summary>
        /// <param name="dataType">Data type</param>
        /// <returns>Returns the database type matching a data type code</returns>
        public DbType GetDbType(int dataType)
        {
            // Codes 7 and 135 both map to DateTime. Any code not listed, including 0 or a negative
            // value, throws FenbetoCustomException with key DataTypeNotSupported rather than
            // falling back to a default type.
            switch (dataType)
            {
                case 2: //Int16
                    return DbType.Int16;
                case 3: //Int32
                    return DbType.Int32;
                case 4: //Numeric
                    return DbType.Decimal;
                case 5: //Double
                    return DbType.Double;
                case 6: //Boolean
                    return DbType.Boolean;
                case 7: //Date
                    return DbType.DateTime;
                case 15: //Float
                    return DbType.Single;
                case 20: //Number
                    return DbType.Int64;
                case 135: //Date
                    return DbType.DateTime;
                case 200: //String
                    return DbType.String;
                default:
                    throw new FenbetoCustomException("DataTypeNotSupported", "DataType is not supported.");
            }
        }

        #endregion Methods
    }
}
