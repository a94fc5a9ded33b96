/*
 * Reads Windows service rows and server-specific service settings through
 * IWindowsServiceDataAccess. It binds them into entities, collections or raw DataTables, picking
 * the shape from the simple name of TResult, and stores settings for a server and service pair
 * using built-in defaults. Each Get method switches on that name, asks the data layer for Basic or
 * Details rows accordingly, and passes the table to one of the public Bind methods. The Get
 * methods catch only FenbetoCustomException and rewrap it as NotSpecified, while SaveSettings
 * wraps every exception that way.
 */
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;
using Fenbeto.CustomException;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business
{
    public class WindowsServiceBiz : IWindowsServiceBiz
    {
        /// <summary>
        /// Single source and target for every read and save in this class.
        /// </summary>
        private readonly IWindowsServiceDataAccess _dataAccess;


        public WindowsServiceBiz(IWindowsServiceDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        /// <summary>
        /// Passes the nullable id and the onlyPoolSuported flag unchanged to GetById. The
        /// single-entity cases keep the first row. WindowsServiceCollection asks for Basic rows, so
        /// its items here are WindowsServiceEntity and never the details type.
        /// </summary>
        public TResult Get<TResult>(TResult result, int? id, bool? onlyPoolSuported)
        {
            object returnValue;
            try
            {
                switch (typeof(TResult).Name)
                {
                    case "WindowsServiceEntity":
                        returnValue = BindWindowsServiceEntity(_dataAccess.GetById(id, ResultType.Basic, onlyPoolSuported));
                        break;
                    case "WindowsServiceDetailsEntity":
                        returnValue = BindWindowsServiceDetailsEntity(_dataAccess.GetById(id, ResultType.Details, onlyPoolSuported));
                        break;
                    case "WindowsServiceCollection":
                        returnValue = BindWindowsServices(_dataAccess.GetById(id, ResultType.Basic, onlyPoolSuported), ResultType.Basic); 
                        break;
                    default:
                        // Thrown inside the try and caught by the FenbetoCustomException handler
                        // below, so callers see it under code NotSpecified with this message in
                        // its text.
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)returnValue;
            return result;
        }

        public TResult Get<TResult>(TResult result, Filter filter, out int? count)
        {
            // Starts at 0; each supported branch then overwrites it through the out argument of
            // GetWindowsServices.
            count = 0;
            object returnValue;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "WindowsServiceCollection":
                        // Bound as Basic, so collections from this method hold
                        // WindowsServiceEntity items built from four columns.
                        returnValue = BindWindowsServices(_dataAccess.GetWindowsServices(filter, out count), ResultType.Basic);
                        break;

                    case "DataTable":
                        returnValue = _dataAccess.GetWindowsServices(filter, out count);
                        break;


                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)returnValue;
            return result;
        }

        /// <summary>
        /// Fetches settings rows for an optional server id and service id, always as Details.
        /// ServerBiz calls this with TResult WindowsServiceSettingsEntity, a server id, a null
        /// service id and a filter on winServiceNameSpace.
        /// </summary>
        public TResult GetWinServiceSettings<TResult>(TResult result, int? serverId, int? winServiceId, Filter filter)
        {
            // A null filter is replaced with new Filter(false), so the data layer always receives
            // a filter object.
            if(filter==null)
                filter = new Filter(false);

            object returnValue;
            try
            {
                switch (typeof (TResult).Name)
                {
                    case "WindowsServiceCollection":
                        // The collection case uses BindWindowsServiceSettings, so its items are
                        // WindowsServiceSettingsEntity and no rows gives null rather than an empty
                        // collection.
                        returnValue = BindWindowsServiceSettings(_dataAccess.Get(serverId,winServiceId, filter,ResultType.Details));
                        break;
                    case "WindowsServiceSettingsEntity":
                        returnValue = BindWindowsServiceSettingsEntity(_dataAccess.Get(serverId, winServiceId, filter, ResultType.Details));
                        break;
                    case "DataTable":
                        returnValue = _dataAccess.Get(serverId, winServiceId, filter, ResultType.Details);
                        break;

                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)returnValue;
            return result;
        }

        /// <summary>
        /// Keeps only the first row, or returns null for an empty table, reading the four Basic
        /// columns.
        /// </summary>
        public WindowsServiceEntity BindWindowsServiceEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            return new WindowsServiceEntity(dataTable.Rows[0]["WINSRV_ID"].ToString().ToInt(),
                                              dataTable.Rows[0]["WINSRV_NAME"].ToString(),
                                              dataTable.Rows[0]["WINSRV_ALIAS"].ToString(),
                                              dataTable.Rows[0]["WINSRV_NAMESPACE"].ToString());
        }

        /// <summary>
        /// Follows the same first-row rule with the Details columns added. A table lacking any of
        /// them makes the DataRow indexer throw ArgumentException, which is not a
        /// FenbetoCustomException and so leaves the Get methods unwrapped.
        /// </summary>
        public WindowsServiceDetailsEntity BindWindowsServiceDetailsEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            return new WindowsServiceDetailsEntity(dataTable.Rows[0]["WINSRV_ID"].ToString().ToInt(),
                                              dataTable.Rows[0]["WINSRV_NAME"].ToString(),
                                              dataTable.Rows[0]["WINSRV_ALIAS"].ToString(),
                                              dataTable.Rows[0]["WINSRV_NAMESPACE"].ToString(),
                                              dataTable.Rows[0]["WINSRV_DESCRIPTION"].ToString(),
                                              dataTable.Rows[0]["WINSRV_INSERTDATE"].ToString().ToDateTime(),
                                              dataTable.Rows[0]["WINSRV_UPDATEDATE"].ToString().ToDateTime(),
                                              dataTable.Rows[0]["WINSRV_APPSUPPORTED"].ToString().ToBoolean(),
                                              dataTable.Rows[0]["USER_LOGIN"].ToString());
        }

        /// <summary>
        /// Builds one entity per row in table order; an empty table gives an empty collection. A
        /// type of Basic builds WindowsServiceEntity from four columns, and any other value builds
        /// WindowsServiceDetailsEntity from nine, with WINSRV_APPSUPPORTED passing through
        /// ToBoolean.
        /// </summary>
        public WindowsServiceCollection BindWindowsServices(DataTable dataTable, ResultType type)
        {
            var rtn = new WindowsServiceCollection();

            if (type == ResultType.Basic)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    rtn.Add(new WindowsServiceEntity(row["WINSRV_ID"].ToString().ToInt(),
                                               row["WINSRV_NAME"].ToString(),
                                               row["WINSRV_ALIAS"].ToString(),
                                              row["WINSRV_NAMESPACE"].ToString()));
                }
            }
            else
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    rtn.Add(new WindowsServiceDetailsEntity(row["WINSRV_ID"].ToString().ToInt(),
                                               row["WINSRV_NAME"].ToString(),
                                               row["WINSRV_ALIAS"].ToString(),
                                               row["WINSRV_NAMESPACE"].ToString(),
                                               row["WINSRV_DESCRIPTION"].ToString(),
                                               row["WINSRV_INSERTDATE"].ToString().ToDateTime(),
                                               row["WINSRV_UPDATEDATE"].ToString().ToDateTime(),
                                               row["WINSRV_APPSUPPORTED"].ToString().ToBoolean(),
                                               row["USER_LOGIN"].ToString()));
                }
            }

            return rtn;
        }

        /// <summary>
        /// Builds one settings entity from the first row, or null for none, reading the WINSRV_
        /// service columns together with the SRVWS_ columns and SRV_ID, so the table must carry
        /// both groups.
        /// </summary>
        public WindowsServiceSettingsEntity BindWindowsServiceSettingsEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            return new WindowsServiceSettingsEntity(dataTable.Rows[0]["WINSRV_ID"].ToString().ToInt(),
                                                    dataTable.Rows[0]["WINSRV_NAME"].ToString(),
                                                    dataTable.Rows[0]["WINSRV_ALIAS"].ToString(),
                                                    dataTable.Rows[0]["WINSRV_NAMESPACE"].ToString(),
                                                    dataTable.Rows[0]["SRVWS_ID"].ToString().ToInt(),
                                                    dataTable.Rows[0]["SRVWS_THREAD"].ToString().ToInt(),
                                                    dataTable.Rows[0]["SRVWS_INTERVAL"].ToString().ToInt(),
                                                    dataTable.Rows[0]["SRVWS_SETTING"].ToString(),
                                                    dataTable.Rows[0]["SRV_ID"].ToString().ToInt());

        }
        /// <summary>
        /// Unlike BindWindowsServices, this returns null rather than an empty collection when there
        /// are no rows, so code iterating the result has to check for null first.
        /// </summary>
        public WindowsServiceCollection BindWindowsServiceSettings(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;

            var servCol = new WindowsServiceCollection();

           
            foreach (DataRow row in dataTable.Rows)
            {
                servCol.Add(new WindowsServiceSettingsEntity(row["WINSRV_ID"].ToString().ToInt(),
                                                        row["WINSRV_NAME"].ToString(),
                                                        row["WINSRV_ALIAS"].ToString(),
                                                        row["WINSRV_NAMESPACE"].ToString(),
                                                        row["SRVWS_ID"].ToString().ToInt(),
                                                        row["SRVWS_THREAD"].ToString().ToInt(),
                                                        row["SRVWS_INTERVAL"].ToString().ToInt(),
                                                        row["SRVWS_SETTING"].ToString(),
                                                        row["SRV_ID"].ToString().ToInt()));
            }
                
            return servCol;

        }

        /// <summary>
        /// Returns the fallback value for one setting by field name: "thread" gives 1, "interval"
        /// gives 30000 and "setting" gives null, and any other name throws NotImplementedException.
        /// The boxed value is cast to TResult, so the type argument must match exactly. For
        /// example, getDefaultSettings&lt;int&gt;("thread") unboxes 1, while &lt;long&gt; would
        /// throw InvalidCastException, and &lt;int&gt; with "setting" would throw
        /// NullReferenceException on the null.
        /// </summary>
        private TResult getDefaultSettings<TResult>(string field)
        {
            object returnValue = null;
            switch (field)
	        {
        		case "thread":
                    returnValue = 1;
                    break;
                case "interval":
                    returnValue = 30000;
                    break;
                case "setting":
                    returnValue = null;
                    break;     

                default: throw new NotImplementedException();
            }
            
            return (TResult)returnValue;
        }

        /// <summary>
        /// Stores settings for the server and service ids using the defaults: thread 1, interval
        /// 30000 and a null setting. It returns whatever the data layer's Save returns, typed as
        /// object, and rewraps any exception, not only FenbetoCustomException, as NotSpecified.
        /// </summary>
        public object SaveSettings(int serverId, int winServiceId, string userLogin)
        {
            object returnValue=null;

            try
            {
                // The type arguments match the boxed defaults: int for the two numbers, and string
                // for the null setting.
                returnValue = _dataAccess.Save(serverId, winServiceId, getDefaultSettings<int>("thread"),
                                                getDefaultSettings<int>("interval"), getDefaultSettings<string>("setting"), userLogin);

            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            return returnValue;
            
        }
    }
}
