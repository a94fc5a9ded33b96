/*
 * Business layer for transmission logs that passes every call to the single injected data access
 * and adds only result shaping, enum-to-int conversion and exception wrapping. Get chooses its
 * return shape from the generic type argument: either the raw DataTable or one mapped into a
 * TransmissionLogCollection by BindTransmission. Get, Save and Delete rethrow failures as
 * "NotSpecified" FenbetoCustomExceptions carrying only the original message. ChangeStatus and
 * GetPendingActions have no handler, so their exceptions reach the caller unchanged. The class
 * holds no state beyond the injected dependency.
 */
using System;
using System.Data;

using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    public class TransmissionLogBiz : ITransmissionLogBiz
    {
        /// <summary>
        /// Set once in the constructor and used by every method; the constructor does no null
        /// check, so a null here fails on the first call.
        /// </summary>
        private readonly ITransmissionLogDataAccess _transmissionLogDataAccess;

        public TransmissionLogBiz(ITransmissionLogDataAccess transmissionLogDataAccess)
        {
            _transmissionLogDataAccess = transmissionLogDataAccess;
        }

        /// <summary>
        /// Get Transmission Log
        /// </summary>
        /// <param name="result">Object return</param>
        /// <param name="protocol">Transmission protocol</param>
        /// <param name="indexId">Index Id</param>
        /// <param name="identifier">Identifier</param>
        /// <param name="applicationId">Application Id</param>
        /// <param name="workstation">Workstation</param>
        /// <param name="startClosingDate">Start Closing Date</param>
        /// <param name="endClosingDate">End Closing Date</param>
        /// <param name="transStatusId">Transaction Status</param>
        /// <param name="initDate">Init Date</param>
        /// <param name="endDate">End Date</param>
        /// <param name="currentUserId">Current User Id</param>
        /// <param name="filter">Filter</param>
        /// <param name="count">Count</param>
        /// <returns>Object</returns>
        public TResult Get<TResult>(TResult result, Guid? protocol, long? indexId, string identifier, int? applicationId, string workstation, DateTime? startClosingDate, DateTime? endClosingDate, int? transStatusId, DateTime? initDate, DateTime? endDate, int currentUserId, Filter filter, out int count) 
            
        {
            // The incoming result argument is never read; it only lets the compiler infer TResult
            // and is overwritten with obj before returning.
            object obj = null;

            try
            {
                // Matching uses the simple type name with no namespace, so the cast at the end
                // depends on TResult being exactly the type the chosen branch builds.
                switch (typeof(TResult).Name)
                {
                    //TransmissionLogCollection
                    case "TransmissionLogCollection":
                        // The data access fills count here and in the DataTable branch; the
                        // default branch throws, so count never leaves the method unassigned.
                        obj = BindTransmission(_transmissionLogDataAccess.Get(protocol, indexId, identifier, applicationId, workstation, startClosingDate, endClosingDate, transStatusId, initDate, endDate, currentUserId, filter, out count));
                        break;

                    //DataTable
                    case "DataTable":
                        obj = _transmissionLogDataAccess.Get(protocol, indexId, identifier, applicationId, workstation, startClosingDate, endClosingDate, transStatusId, initDate, endDate, currentUserId, filter, out count);
                        break;

                    default:
                        // This exception is caught by the handler below, so callers receive
                        // "NotSpecified" with this message, not "ReturnTypeNotSupported".
                        throw new FenbetoCustomException("ReturnTypeNotSupported", $"Return type '{typeof(TResult).ToString()}' is not supported.");
                }
            }
            catch (FenbetoCustomException e)
            {
                // Only FenbetoCustomException is wrapped here; any other exception type from the
                // data access passes through unchanged.
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }

            result = (TResult) obj;

            return result;
        }

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="protocol">protocol</param>
        /// <param name="indexId">indexId</param>
        /// <param name="identifier">identifier</param>
        /// <param name="applicationId">applicationId</param>
        /// <param name="workstation">workstation</param>
        /// <param name="closingDate">closingDate</param>
        /// <param name="fileSize">fileSize</param>
        /// <param name="attempts">attempts</param>
        /// <param name="server">server</param>
        /// <param name="userLogin">userLogin</param>
        /// <param name="transmissionStatus">transmissionStatus</param>
        /// <param name="error">error</param>
        /// <param name="endPath">endPath</param>
        public void Save(Guid protocol, long? indexId, string identifier, int applicationId, string workstation, DateTime closingDate, long fileSize, int attempts, string server, string userLogin, TransmissionStatus transmissionStatus, string error, string endPath)
        {
            try
            {
                // The TransmissionStatus enum is passed as its underlying int value.
                _transmissionLogDataAccess.Save(protocol, indexId, identifier, applicationId, workstation, closingDate, fileSize, attempts, server, userLogin, (int)transmissionStatus, error, endPath);
            }
            catch (Exception e)
            {
                // Any exception is caught, and only its message is carried into the new exception,
                // with no inner exception attached.
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }
        }

        /// <summary>
        /// Delete Transmission Log
        /// </summary>
        /// <param name="protocol">Protocol</param>
        public void Delete(Guid protocol)
        {
            try
            {
                _transmissionLogDataAccess.Delete(protocol);
            }
            catch (Exception e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }
        }

        /// <summary>
        /// Maps each row of the log query into one collection entry, keeping row order. An empty
        /// table yields an empty collection, and a null table throws NullReferenceException when
        /// Rows is read.
        /// </summary>
        private TransmissionLogCollection BindTransmission(DataTable data)
        {
            TransmissionLogCollection result = new TransmissionLogCollection();

            if (data.Rows.Count > 0)
            {
                foreach (DataRow dr in data.Rows)
                {
                    // new Guid throws FormatException if TRNLOG_PROTOCOL is not a valid GUID
                    // string. SUCCESS becomes a bool by testing > 0, so "2" gives true and "0"
                    // gives false.
                    result.Add(new Guid(dr["TRNLOG_PROTOCOL"].ToString()),
                        dr["IND_ID"].ToString().ToLong(), dr["TRNLOG_IDENTIFIER"].ToString(),
                        dr["APP_ALIAS"].ToString(), dr["TRNLOG_WORKSTATION"].ToString(),
                        dr["TRNLOG_CLOSINGDATE"].ToString().ToDateTime(),
                        dr["TRNLOG_FILESIZE"].ToString().ToLong(), dr["TRNLOG_ATTEMPTS"].ToString().ToInt(),
                        dr["TRNLOG_INITDATE"].ToString().ToNullableDateTime(),
                        dr["TRNLOG_ENDDATE"].ToString().ToNullableDateTime(), dr["TRNLOG_SERVER"].ToString(),
                        dr["USER_LOGIN"].ToString(), dr["TRNSTT_ALIAS"].ToString(), dr["TRNLOG_ERROR"].ToString(),
                        dr["TRNLOGHST_INSERTDATE"].ToString().ToDateTime(), dr["TRNLOG_ENDPATH"].ToString(),
                        dr["SUCCESS"].ToString().ToInt() > 0);
                }
            }
            return result;
        }

        /// <summary>
        ///  Change Status Transmission Log
        /// </summary>
        /// <param name="protocol">Protocol </param>
        /// <param name="transStatusId">Transmission Status Id</param>
        public void ChangeStatus(Guid protocol, TransmissionStatus transStatusId)
        {
            // Unlike Get, Save and Delete, this call has no handler, so data-access exceptions
            // reach the caller unwrapped.
            _transmissionLogDataAccess.ChangeStatus(protocol, (int) transStatusId);
        }

        /// <summary>
        /// Get Pending Actions
        /// </summary>
        /// <param name="workstation">Workstation</param>
        /// <param name="userId">User Id</param>
        /// <returns>Data Table</returns>
        public DataTable GetPendingActions(string workstation, int userId)
        {
            // Returns the data-access table as is, with no mapping and no exception wrapping.
            return _transmissionLogDataAccess.GetPendingActions(workstation, userId);
        }
    }
}
