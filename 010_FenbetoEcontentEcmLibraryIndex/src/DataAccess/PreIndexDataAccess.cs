/*
 * Reads and writes file cover records through stored procedures whose names embed the application
 * code; for example, "ABC" turns spIns_{0}_FilesCover into spIns_ABC_FilesCover. All procedures
 * run under the "p_PreIndex" name on a connection from ConnectionHelper. Get, FileCoverUpdate,
 * FileCoverUpdateUse and PhysicalDelete open and close their own connection. AddFileCover and
 * Delete take an optional connection: when it is null they create and manage one themselves,
 * otherwise they run on the caller's connection and leave opening, transactions and closing to the
 * caller. Both return the first cell of the procedure's result as a long, or 0 when no rows come
 * back.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Fenbeto.Connection;
using Fenbeto.CustomException;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using System.Globalization;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    /// <summary>
    /// Class responsible for the access to data.
    /// </summary>
    public class PreIndexDataAccess : BaseDataAccess, IPreIndexDataAccess
    {
        public PreIndexDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper){
        }

        #region Get

        /// <summary>
        /// Gets the File Cover.
        /// </summary>
        /// <param name="coverId">The cover identifier.</param>
        /// <param name="idxImgId">The index image.</param>
        /// <param name="indId">The index identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <returns></returns>
        public new DataTable Get (long? coverId, long? idxImgId, long? indId, string applicationCode)
        {
            // The application code fills {0}; the extra CultureInfo argument passed to
            // string.Format has no placeholder and does not change the name.
            const string procedureName = "spGet_{0}_FilesCover";

            DataTable result = null;

            var parameters = new ParameterCollection();
            parameters.Add ("coverId", ParameterDirection.Input, coverId, DbType.Int64);
            parameters.Add ("idxImgId", ParameterDirection.Input, idxImgId, DbType.Int64);
            parameters.Add ("indId", ParameterDirection.Input, indId, DbType.Int64);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // The procedure's result table is returned to the caller without further processing.
            result = connection.Execute<DataTable> (null, "p_PreIndex", string.Format(CultureInfo.CurrentCulture, procedureName, applicationCode, CultureInfo.CurrentCulture), parameters);
            connection.Close();

            return result;
        }

        #endregion

        #region Add
        /// <summary>
        /// Adds the file cover.
        /// </summary>
        /// <param name="indexId">The index identifier.</param>
        /// <param name="idxImgId">The index image identifier.</param>
        /// <param name="applicationId">The Application identifier.</param>
        /// <param name="user">The User object logged.</param>
        /// <param name="logType">Type of the log.</param>
        /// <param name="coverXml">The cover xml.</param>
        /// <param name="connection">The database connection.</param>
        /// <returns></returns>
        public long AddFileCover(long indexId, long idxImgId, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes? logType, XElement coverXml, IFenbetoConnection connection)
        {
            // A null connection means this call owns the connection: it opens it, wraps the insert
            // in a ReadCommitted transaction, commits or rolls back, and closes it. A supplied
            // connection is used as it is, so the caller must already have opened it and decides
            // whether to commit.
            bool localConnection = (connection == null);

            const string procedureName = "spIns_{0}_FilesCover";
            long result = 0;
            var parameters = new ParameterCollection();

            if (localConnection)
                connection = ConnectionHelper.FenbetoConnection;

            try
            {
                if (localConnection)
                    connection.Open();

                if (localConnection)
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);

                // A new cover starts not deleted, not used and reusable; in this class,
                // FileCoverUpdate is the method that later sets the used and reusable flags.
                parameters.Add("IdximgId", ParameterDirection.Input, idxImgId, DbType.Int64);
                parameters.Add("indId", ParameterDirection.Input, indexId, DbType.Int64);
                parameters.Add("cvrDeleted", ParameterDirection.Input, false, DbType.Boolean);
                parameters.Add("cvrIsused", ParameterDirection.Input, false, DbType.Boolean);
                parameters.Add("cvrReusable", ParameterDirection.Input, true, DbType.Boolean);
                // The XML is sent as a single-line string. A null coverXml throws here, inside the
                // try, and is reported through the catch below.
                parameters.Add("cvrXml", ParameterDirection.Input, coverXml.ToString(SaveOptions.DisableFormatting), DbType.Xml);

                DataTable resultFileCover = null;
                resultFileCover = connection.Execute<DataTable>(resultFileCover, "p_PreIndex", string.Format(CultureInfo.CurrentCulture, procedureName, applicationCode, CultureInfo.CurrentCulture), parameters);

                // The first column of the first row becomes the return value; with no rows the
                // result stays 0.
                if (resultFileCover.Rows.Count > 0)
                    result = Convert.ToInt64(resultFileCover.Rows[0][0]);

                if (localConnection)
                    connection.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rolls back only a transaction this call started; with a caller's connection, the
                // transaction state is left to the caller. Any exception is rewrapped with its
                // full ToString text as the message.
                if (localConnection)
                    connection.RollbackTransaction();

                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                // Runs on success and on failure, so a connection this call opened is always
                // closed here.
                if (localConnection)
                    connection.Close();
            }

            return result;
        }
        #endregion

        #region Update
        /// <summary>
        /// Update a file cover data.
        /// </summary>
        /// <param name="cvrId">The cover identifier.</param>
        /// <param name="imgIdxId">The image index identifier.</param>
        /// <param name="isUsed">if set to <c>true</c> [is used].</param>
        /// <param name="reusable">if set to <c>true</c> [reusable].</param>
        /// <param name="xml">The XML</param>
        /// <param name="applicationCode">The Applicatio code.</param>
        public void FileCoverUpdate (long cvrId, long imgIdxId, bool isUsed, bool reusable, XElement xml, string applicationCode)
        {
            // Unlike Get and AddFileCover, here the name is formatted with the application code as
            // the only argument.
            const string procedureName = "spUpd_{0}_FilesCover";

            DataTable result = null;

            var parameters = new ParameterCollection();
            parameters.Add ("cvrId", ParameterDirection.Input, cvrId, DbType.Int64);
            parameters.Add ("idxImgId", ParameterDirection.Input, imgIdxId, DbType.Int64);
            parameters.Add ("cvrIsUsed", ParameterDirection.Input, isUsed, DbType.Boolean);
            parameters.Add ("cvrReusable", ParameterDirection.Input, reusable, DbType.Boolean);
            // The XElement is handed to the parameter collection as an object, whereas
            // AddFileCover sends a serialized string.
            parameters.Add ("cvrXml", ParameterDirection.Input, xml, DbType.Xml);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // The result table is assigned but not returned; this method reports nothing back to
            // the caller.
            result = connection.Execute<DataTable> (null, "p_PreIndex", string.Format(CultureInfo.CurrentCulture, procedureName, applicationCode), parameters);
            connection.Close();
        }

        /// <summary>
        /// Updates the use of file cover.
        /// </summary>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="indexId">The index identifier.</param>
        public void FileCoverUpdateUse (string applicationCode, long indexId)
        {
            // The constant 0 sits in the argument slot that other calls use for their result seed;
            // the value Execute returns is ignored.
            const int result = 0;

            var parameters = new ParameterCollection();
            parameters.Add ("appCode", ParameterDirection.Input, applicationCode, DbType.String);
            parameters.Add ("indexId", ParameterDirection.Input, indexId, DbType.Int64);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // This procedure name is fixed; the application code is passed as the appCode
            // parameter instead of being part of the name.
            connection.Execute (result, "p_PreIndex", "spUpdUseFilesCover", parameters);
            connection.Close();
        }

        #endregion

        #region Delete
        /// <summary>
        /// Physical delete the cover file.
        /// </summary>
        /// <param name="coverId">The cover identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        public void PhysicalDelete (long coverId, string applicationCode)
        {
            var parameters = new ParameterCollection();
            parameters.Add ("cvrId", ParameterDirection.Input, coverId, DbType.Int64);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            const int result = 0;
            // Interpolation builds the name from the code; for example, "ABC" gives
            // spDel_ABC_PhysicalFileCover.
            connection.Execute (result, "p_PreIndex", $"spDel_{applicationCode}_PhysicalFileCover", parameters);
            connection.Close();
        }

        /// <summary>
        /// Deletes a pre index.
        /// </summary>
        /// <param name="coverId">The cover identifier.</param>
        /// <param name="applicationCode">The application code.</param>
        /// <param name="connection">The database connection.</param>
        /// <returns></returns>
        public long Delete (long coverId, string applicationCode, IFenbetoConnection connection)
        {
            // Follows the same ownership rule as AddFileCover, but no transaction is started, so a
            // local call runs the delete on its own.
            bool localConnection = (connection == null);
            string procedureName = $"spDel_{applicationCode}_FilesCover";
            long result = 0;

            var parameters = new ParameterCollection();
            parameters.Add ("cvrId", ParameterDirection.Input, coverId, DbType.Int64);

            if (localConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            DataTable resultFileCover = null;
            resultFileCover = connection.Execute<DataTable> (resultFileCover, "p_PreIndex", procedureName, parameters);

            // The first cell is converted through its string form with ExtendsHelper.ToLong; with
            // no rows the result stays 0.
            if (resultFileCover.Rows.Count > 0)
                result = ExtendsHelper.ToLong (resultFileCover.Rows[0][0].ToString());

            // Only a connection this call opened is closed; a caller's connection stays open.
            if(localConnection)
                connection.Close();

            return result;
        }
        #endregion
    }
}
