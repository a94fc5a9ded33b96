/*
 * Turns event rows returned by IEventDataAccess into typed results, choosing what to build from
 * the requested result type. Each public method switches on the short name of TResult and asks the
 * data access for a NORMAL or DETAIL table. It then hands that table to one of the private Bind
 * methods, which map the EVENT_* and USER_LOGIN columns onto entity constructors. The result
 * argument only fixes TResult, and its value is replaced. Every FenbetoCustomException raised
 * during a lookup, including the unsupported-type one, leaves the class re-wrapped under the
 * NotSpecified code.
 */
using Fenbeto.CustomException;

using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business
{
    public class EventBiz : IEventBiz
    {
        #region Class Fields

        /// <summary>
        /// Set once by the constructor and used by all three lookups; the class holds no other
        /// state.
        /// </summary>
        private readonly IEventDataAccess _dataAccess;

        #endregion

        #region Constructor

        public EventBiz(IEventDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Looks up an event by id, with name passed as null. The TResult name picks both the
        /// detail level and the binder. EventEntity gets a NORMAL table and keeps only its first
        /// row. EventDetailsEntity and EventCollection both request DETAIL, and the collection
        /// keeps every row.
        /// </summary>
        public TResult Get<TResult>(TResult result, int? id, bool? onlyPoolSuported)
        {
            object r;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "EventEntity":
                        r = BindEventEntity(_dataAccess.Get(id, null, ResultType.NORMAL, onlyPoolSuported));
                        break;
                    case "EventDetailsEntity":
                        r = BindEventDetailsEntity(_dataAccess.Get(id, null, ResultType.DETAIL, onlyPoolSuported));
                        break;
                    case "EventCollection":
                        r = BindEventCollection(_dataAccess.Get(id, null, ResultType.DETAIL, onlyPoolSuported), ResultType.DETAIL);
                        break;
                    default:
                        // This throw sits inside the try, so the catch below re-wraps it; callers
                        // receive NotSpecified with this message embedded in the text.
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            // When the table was empty the entity binders return null, so a null TResult comes
            // back for the two entity cases, while the collection case yields an empty collection.
            result = (TResult)r;
            return result;
        }

        /// <summary>
        /// Same dispatch as the id-based Get, but sends a null id and the given name to the data
        /// access.
        /// </summary>
        public TResult GetByName<TResult>(TResult result, string name, bool? onlyPoolSuported)
        {
            object r;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "EventEntity":
                        r = BindEventEntity(_dataAccess.Get(null, name, ResultType.NORMAL, onlyPoolSuported));
                        break;
                    case "EventDetailsEntity":
                        r = BindEventDetailsEntity(_dataAccess.Get(null, name, ResultType.DETAIL, onlyPoolSuported));
                        break;
                    case "EventCollection":
                        r = BindEventCollection(_dataAccess.Get(null, name, ResultType.DETAIL, onlyPoolSuported), ResultType.DETAIL);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)r;
            return result;
        }

        /// <summary>
        /// Paged listing driven by filter. count starts at 0 and is then overwritten through the
        /// out argument of GetEvents. EventCollection binds rows at NORMAL level, so each item is
        /// an EventEntity with only id, name and alias. DataTable returns the raw table unchanged.
        /// </summary>
        public TResult Get<TResult>(TResult result, Filter filter, out int? count)
        {
            count = 0;
            object r;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "EventCollection":
                        r = BindEventCollection(_dataAccess.GetEvents(filter, out count), ResultType.NORMAL);
                        break;
                    case "DataTable":
                        r = _dataAccess.GetEvents(filter, out count);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)r;
            return result;
        }

        #endregion

        #region Private Methods

        private EventEntity BindEventEntity(System.Data.DataTable dataTable)
        {
            // An empty table means no match, and returning null here avoids indexing Rows[0] on an
            // empty collection.
            if (dataTable.Rows.Count == 0) return null;

            return new EventEntity(
                ExtendsHelper.ToInt(dataTable.Rows[0]["EVENT_ID"].ToString()),
                dataTable.Rows[0]["EVENT_NAME"].ToString(),
                dataTable.Rows[0]["EVENT_ALIAS"].ToString()
            );
        }

        private EventDetailsEntity BindEventDetailsEntity(System.Data.DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0) return null;

            return new EventDetailsEntity(
                ExtendsHelper.ToInt(dataTable.Rows[0]["EVENT_ID"].ToString()),
                dataTable.Rows[0]["EVENT_NAME"].ToString(),
                dataTable.Rows[0]["EVENT_ALIAS"].ToString(),
                dataTable.Rows[0]["EVENT_DESCRIPTION"].ToString(),
                ExtendsHelper.ToDateTime(dataTable.Rows[0]["EVENT_INSERTDATE"].ToString()),
                ExtendsHelper.ToDateTime(dataTable.Rows[0]["EVENT_UPDATEDATE"].ToString()),
                dataTable.Rows[0]["USER_LOGIN"].ToString()
            );
        }

        /// <summary>
        /// type picks the entity built per row. NORMAL builds an EventEntity from three columns.
        /// Any other value builds an EventDetailsEntity and so reads the description, both dates
        /// and USER_LOGIN too. For example, a two-row DETAIL table yields two EventDetailsEntity
        /// items in row order.
        /// </summary>
        private EventCollection BindEventCollection(System.Data.DataTable dataTable, ResultType type)
        {
            var eventCollection = new EventCollection();

            if (type == ResultType.NORMAL)
            {
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    eventCollection
                        .Add(new EventEntity(
                        ExtendsHelper.ToInt(row["EVENT_ID"].ToString()),
                        row["EVENT_NAME"].ToString(),
                        row["EVENT_ALIAS"].ToString()
                    ));
                }
            }
            else
            {
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    eventCollection
                        .Add(new EventDetailsEntity(
                        ExtendsHelper.ToInt(row["EVENT_ID"].ToString()),
                        row["EVENT_NAME"].ToString(),
                        row["EVENT_ALIAS"].ToString(),
                        row["EVENT_DESCRIPTION"].ToString(),
                        ExtendsHelper.ToDateTime(row["EVENT_INSERTDATE"].ToString()),
                        ExtendsHelper.ToDateTime(row["EVENT_UPDATEDATE"].ToString()),
                        row["USER_LOGIN"].ToString()
                    ));
                }
            }

            return eventCollection;
        }

        #endregion

        #endregion
    }
}
