/*
 * Reads and writes the log of index entries through one log data-access object. Get picks the
 * output shape from the requested result type, returning either the raw DataTable or a collection
 * of log entities built row by row, and it reports a count through an out parameter. The Insert
 * overloads differ in where the assumed-user id comes from: it is taken from the logged user,
 * passed explicitly, or left null. The user-based overloads return 0 and write nothing when no
 * user is given.
 */
using System;
using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Filter = Fenbeto.Econtent.Ecm.Library.Helper.Filter;
using UserLoggedEntity = Fenbeto.Econtent.Ecm.Library.User.Entities.UserLoggedEntity;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Connection;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    public class IndexLogBiz : IIndexLogBiz
    {
        #region [ Fields, Properties and Indexers ]

        private readonly IIndexLogDataAccess _dataAccess;

        #endregion

        #region [ Constructors ]
        
        public IndexLogBiz(IIndexLogDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion

        #region [ Methods ]

        /// <summary>
        /// All filters are forwarded to the data layer as given. applicationCode selects the data,
        /// and applicationId appears only in error text. The data-access call sets count on both
        /// supported result types.
        /// </summary>
        public TResult Get<TResult>(TResult result, long? id, DateTime? startDate, DateTime? endDate, string userName, LogTypes? logType, Filter filter, int applicationId, string applicationCode, out int? count)
        {
            count = 0;

            object indexLogResult;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "IndexLogCollection":
                        indexLogResult = BindIndexLogCollection(_dataAccess.Get(id, startDate, endDate, userName, logType, filter, applicationCode, out count));
                        break;
                    
                    case "DataTable":
                        indexLogResult = _dataAccess.Get(id, startDate, endDate, userName, logType, filter, applicationCode, out count);
                        break;

                    default: throw new FenbetoCustomException("ReturnTypeNotSupported", $"Return type '{typeof(TResult)}' is not supported.");
                }
            }
            catch (FenbetoCustomException customEx)
            {
                // The application id is appended straight onto the message, so the message
                // "Timeout" with id 7 becomes "Timeout7".
                throw new FenbetoCustomException("NotSpecified", customEx.Message + applicationId);
            }

            result = (TResult) indexLogResult;

            return result;
        }

        public long Insert(long id, LogTypes logType, int userId, string url, string xml, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation)
        {
            // The trailing null resolves to the overload that takes an IFenbetoConnection. This
            // call therefore inherits that overload's null-user check and passes it no connection.
            return Insert(id, logType, userId, url, xml, applicationCode, currentUser, commonLogInformation, null);
        }

        /// <summary>
        /// This overload has no user check: the id may be null, and the assumed-user id is stored
        /// exactly as passed.
        /// </summary>
        public long Insert(long? id, LogTypes logType, int userId, string url, string xml, string applicationCode, int? assumedUserId, CommonLogInformation commonLogInformation)
        {
            return _dataAccess.Insert(id, logType, userId, url, xml, applicationCode, assumedUserId, commonLogInformation);
        }

        /// <summary>
        /// Logs with a null id, which the other user-based overloads do not. The assumed user is
        /// read from currentUser.
        /// </summary>
        public long Insert(LogTypes logType, int userId, string url, string xml, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation)
        {
            if (currentUser == null) return 0;
            return _dataAccess.Insert(null, logType, userId, url, xml, applicationCode, currentUser.AssumedUserId, commonLogInformation);
        }

        public long Insert(long id, LogTypes logType, int userId, string url, string xml, string applicationCode, UserLoggedEntity currentUser, CommonLogInformation commonLogInformation, IFenbetoConnection connection)
        {
            if (currentUser == null) return 0;
            // The connection is handed to the data layer together with the other values.
            return _dataAccess.Insert(id, logType, userId, url, xml, applicationCode, currentUser.AssumedUserId, commonLogInformation, connection);
        }

        /// <summary>
        /// Always stores a null assumed-user id and needs no logged user.
        /// </summary>
        public long InsertByUploadService(long id, LogTypes logType, int userId, string url, string xml, string applicationCode, CommonLogInformation commonLogInformation)
        {
            return _dataAccess.Insert(id, logType, userId, url, xml, applicationCode, null, commonLogInformation);
        }

        #endregion

        #region [ Private Methods ]

        /// <summary>
        /// Builds one IndexLogEntity per row, in table order, from ten fixed columns. Ids and the
        /// log date are converted through their string form, and an empty table gives an empty
        /// collection.
        /// </summary>
        private IndexLogCollection BindIndexLogCollection(DataTable dataTable)
        {
            var result = new IndexLogCollection();
            if (dataTable.Rows.Count == 0) return result;

            foreach (DataRow row in dataTable.Rows)
                result.Add(new IndexLogEntity(row["IDXLOG_ID"].ToString().ToInt(),
                                              row["IND_ID"].ToString().ToInt(),
                                              row["USER_NAME"].ToString(),
                                              row["USER_ID"].ToString().ToInt(),
                                              row["IDXLOG_DATE"].ToString().ToDateTime(),
                                              row["LOGTYPE_ID"].ToString().ToInt(),
                                              row["IDXLOG_URL"].ToString(),
                                              row["IDXLOG_XML"].ToString(),
                                              row["ASSUME_USER_NAME"].ToString(),
                                              row["LOGTYPE_DESC"].ToString()
                                             )
                          );

            return result;
        }
        #endregion
    }
}
