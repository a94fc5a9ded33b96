using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using System;
using System.Data;
using Fenbeto.Connection.Helpers;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    /// <summary>
    /// Class responsible for manipulate of data at the database level to the table ECM_FILE.
    /// </summary>
    public class IndexContentData : BaseDataAccess, IIndexContentData
    {
        #region Constructors

        public IndexContentData(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Get frist number of files to index.
        /// </summary>
        /// <param name="appCode">Application code.</param>
        /// <param name="topRow">Number of files to get.</param>
        /// <returns>Return first number of files to index.</returns>
        public DataTable GetFile(string appCode, int topRow)
        {
            DataTable dtRetFile = null;
            ParameterCollection paramColl = new ParameterCollection();
            paramColl.Add("appCode", ParameterDirection.Input, appCode, DbType.String, true);
            // topRow is sent unchanged; no bound is applied here. appCode may be null.
            paramColl.Add("topRow", ParameterDirection.Input, topRow, DbType.Int32, false);

            IFenbetoConnection fenbetoCon = ConnectionHelper.FenbetoConnection;

            fenbetoCon.Open();
            dtRetFile = fenbetoCon.Execute(dtRetFile, "p_FileContent", "spGetFileToIndex", paramColl);
            fenbetoCon.Close();

            return dtRetFile;
        }

        /// <summary>
        /// Gets a file content to do the index.
        /// </summary>
        /// <param name="applicationCode"> Application code.</param>
        /// <param name="indexId"> File identification.</param>
        /// <param name="startRow">Start row that will be returned.</param>
        /// <param name="endRow">End row that will be returned.</param>
        /// <returns> Returns the contents of a file to do the index.</returns>
        public DataTable GetFileIndexContent(string applicationCode, long indexId, int? startRow, int? endRow)
        {
            DataTable dtRetFile = null;
            ParameterCollection paramColl = new ParameterCollection();
            paramColl.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, false);
            paramColl.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, false);
            // startRow and endRow may each be null. They are passed through unchanged, with no
            // default range applied here.
            paramColl.Add("startRow", ParameterDirection.Input, startRow, DbType.Int32, true);
            paramColl.Add("endRow", ParameterDirection.Input, endRow, DbType.Int32, true);

            IFenbetoConnection fenbetoCon = ConnectionHelper.FenbetoConnection;

            fenbetoCon.Open();
            dtRetFile = fenbetoCon.Execute(dtRetFile, "p_FileContent", "spGetFileIndexContent", paramColl);
            fenbetoCon.Close();

            return dtRetFile;
        }

        /// <summary>
        /// Updates the status of the file to Indexed.
        /// </summary>
        /// <param name="appCode">Application code.</param>
        /// <param name="fileId">File id.</param>
        public void UpdateFileToIndexed(string appCode, long fileId)
        {
            // With no connection, the overload below opens its own connection and transaction.
            UpdateFileToIndexed(appCode, fileId, null);
        }

        /// <summary>
        /// Updates the status of the file to Indexed.
        /// </summary>
        /// <param name="appCode">Application code</param>
        /// <param name="fileId">File id</param>
        /// <param name="connection">Connection instance</param>
        public void UpdateFileToIndexed(string appCode, long fileId, IFenbetoConnection connection)
        {
            DataTable dtRetFile = null;

            bool localTransaction = false;
            try
            {
                ParameterCollection paramColl = new ParameterCollection();
                paramColl.Add("appCode", ParameterDirection.Input, appCode, DbType.String, true);
                paramColl.Add("fileId", ParameterDirection.Input, fileId, DbType.Int64, false);

                // A null connection means this method owns the work: it opens a connection, runs
                // the update in its own ReadCommitted transaction, then commits and closes. A
                // supplied connection is used as-is, so the caller must have opened it and owns
                // any transaction, commit and close.
                localTransaction = (connection == null);
                if (localTransaction)
                {
                    connection = ConnectionHelper.FenbetoConnection;
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                // The returned table is discarded. Only success or an exception matters to the
                // caller.
                connection.Execute(dtRetFile, "p_IndexFile", "spUpdateFileToIndexed", paramColl);

                if (localTransaction)
                {
                    connection.CommitTransaction();
                }
            }
            catch (FenbetoCustomException exception)
            {
                // Rollback covers only a transaction opened here. A caller's transaction is left
                // for the caller to roll back.
                if (localTransaction)
                {
                    connection.RollbackTransaction();
                }

                // The original exception travels only as text, through ToString (type, message and
                // stack), under key NotSpecified. Only FenbetoCustomException is caught; other
                // exceptions pass through unwrapped, and the finally still closes a local
                // connection.
                throw new FenbetoCustomException("NotSpecified", exception.ToString());
            }
            finally
            {
                if (localTransaction)
                {
                    // Only a locally opened connection is closed, so a caller's connection stays
                    // usable for later steps in its transaction.
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Insert a file content.
        /// </summary>
        /// <param name="appCode">Application code.</param>
        /// <param name="indexId">File identification.</param>
        /// <param name="fileId">File id.</param>
        /// <param name="content">Content of the file.</param>
        public void InsertFileContent(string appCode, long indexId, long fileId, string content)
        {
            InsertFileContent(appCode, indexId, fileId, content, null);
        }

        /// <summary>
        /// Insert a file content.
        /// </summary>
        /// <param name="appCode">Application code.</param>
        /// <param name="indexId">File identification.</param>
        /// <param name="fileId">File id.</param>
        /// <param name="content">Content of the file.</param>
        /// <param name="connection">Connection instance</param>
        public void InsertFileContent(string appCode, long indexId, long fileId, string content, IFenbetoConnection connection)
        {
            DataTable dtRetFile = null;
            bool localTransaction = false;
            try
            {
                ParameterCollection paramColl = new ParameterCollection();
                paramColl.Add("appCode", ParameterDirection.Input, appCode, DbType.String, true);
                paramColl.Add("indId", ParameterDirection.Input, indexId, DbType.Int64, false);
                paramColl.Add("fileId", ParameterDirection.Input, fileId, DbType.Int64, false);
                // content may be null.
                paramColl.Add("content", ParameterDirection.Input, content, DbType.String, true);

                // This uses the same ownership rule as UpdateFileToIndexed. A null connection gets
                // a local connection and ReadCommitted transaction; otherwise the caller's
                // connection is used without opening, committing or closing it.
                localTransaction = (connection == null);
                if (localTransaction)
                {
                    connection = ConnectionHelper.FenbetoConnection;
                    connection.Open();
                    connection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                connection.Execute(dtRetFile, "p_IndexFile", "spInsertContentFile", paramColl);

                if (localTransaction)
                {
                    connection.CommitTransaction();
                }
            }
            catch (FenbetoCustomException exception)
            {
                if (localTransaction)
                {
                    connection.RollbackTransaction();
                }

                throw new FenbetoCustomException("NotSpecified", exception.ToString());
            }
            finally
            {
                if (localTransaction)
                {
                    connection.Close();
                }
            }
        }

        #endregion Methods
    }
}
