/*
 * Stores, deletes and fetches XML settings by key and optional application code through the
 * p_Process procedures. Save is the only method run inside a transaction and the only one that
 * reads an output parameter. Get reduces its result to the first row.
 */
using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;

using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.CustomException;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess
{
    public class XmlSettingDataAccess : BaseDataAccess, IXmlSettingDataAccess
    {
        #region Constructor

        public XmlSettingDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// The value is sent as DbType.Xml, and the key comes back in the xmlSettingId InputOutput
        /// parameter, so a null id receives the key assigned by the procedure. That key is read
        /// after the commit but before the finally block closes the connection.
        /// </summary>
        public long Save(long? id, string key, string applicationCode, string value)
        {
            int result = 0;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("xmlSettingId", ParameterDirection.InputOutput, id, DbType.Int64, false);
            parameters.Add("XmlSettingKey", ParameterDirection.Input, key, DbType.String, false);
            parameters.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, true);
            parameters.Add("xmlSettingValue", ParameterDirection.Input, value, DbType.Xml, false);

            var cnn = ConnectionHelper.FenbetoConnection;

            try
            {
                cnn.Open();
                cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                // result only fills the first argument of Execute; its value is not used
                // afterwards.
                cnn.Execute(result, "p_Process", "spSaveXmlSetting", parameters);
                cnn.CommitTransaction();

                id = ExtendsHelper.ToLong(cnn.OutputParameters["xmlSettingId"].Value.ToString());
            }
            catch (FenbetoCustomException ex)
            {
                // On a FenbetoCustomException the transaction is rolled back and the error is
                // rethrown under NotSpecified; the finally block still closes the connection.
                cnn.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                cnn.Close();
            }

            return id.Value;
        }

        public void Delete(long id)
        {

            DataTable table = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("xmlSettingId", ParameterDirection.Input, id, DbType.Int32, false);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            table = cnn.Execute(table, "p_Process", "spDelXmlSetting", parameters);
            cnn.Close();

        }

        /// <summary>
        /// applicationCode defaults to null and is sent that way. The method returns the first row
        /// when several match and null when none do.
        /// </summary>
        public DataRow Get(string key, string applicationCode = null)
        {
            DataTable table = null;
            DataRow row = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("XmlSettingKey", ParameterDirection.Input, key, DbType.String, false);
            parameters.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, true);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            table = cnn.Execute(table, "p_Process", "spGetXmlSetting", parameters);
            cnn.Close();

            if (table.Rows.Count > 0) row = table.Rows[0];

            return row;
        }


        #endregion

        #endregion
    }
}
