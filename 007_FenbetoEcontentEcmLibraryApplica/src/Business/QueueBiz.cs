/*
 * Business layer for queues that sits over IQueueDataAccess. The public lookup overloads build a
 * Filter or pass their arguments through to two private dispatchers: Get handles single-record
 * lookups and GetPaged handles list queries. Each dispatcher chooses its query and output shape
 * from the runtime name of TResult, then binds the returned DataTable rows into QueueEntity,
 * QueueDetailsEntity or QueueCollection through the Bind helpers. Save, delete, association and
 * existence calls go straight to the data access, and their failures are rethrown as
 * FenbetoCustomException with the code "NotSpecified".
 */
using Fenbeto.Connection;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Collections.Generic;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
	public class QueueBiz : IQueueBiz
	{
		/// <summary>
		/// Injected data access that every method in this class delegates to; the class keeps no
		/// other state.
		/// </summary>
		private readonly IQueueDataAccess _dataAccess;

		/// <summary>
		/// Constructor
		/// </summary>
		public QueueBiz(IQueueDataAccess dataAccess)
		{
			_dataAccess = dataAccess;
		}

		/// <summary>
		/// The incoming result value is never read, because each dispatcher overwrites it; it only
		/// lets the compiler infer TResult. The count produced by the query is discarded here.
		/// </summary>
		public TResult Get<TResult>(TResult result, int id, int currentUserId)
		{
			int? count = 0;
			Filter filter = new Filter(true);
			filter.Add("queueId", id.ToString());

			// No application scope and no connection are passed, so the data access decides which
			// connection to use.
			return Get(result, currentUserId, filter, null, out count, null);
		}

		/// <summary>
		/// Same id lookup as the overload above, but the caller's connection is forwarded to the
		/// data access so the read can run on that connection.
		/// </summary>
		public TResult Get<TResult>(TResult result, int id, int currentUserId, IFenbetoConnection connection)
		{
			int? count = 0;
			Filter filter = new Filter(true);
			filter.Add("queueId", id.ToString());

			return Get(result, currentUserId, filter, null, out count, connection);
		}

		/// <summary>
		/// The (string, int) parameter order tells this name lookup apart from the alias overload
		/// below. For example, Get(r, "X", 5) filters on queueName, while Get(r, 5, "X") filters on
		/// queueAlias.
		/// </summary>
		public TResult Get<TResult>(TResult result, string name, int currentUserId)
		{
			int? count = 0;
			Filter filter = new Filter(true);
			filter.Add("queueName", name);

			return Get(result, currentUserId, filter, null, out count, null);
		}

		public TResult Get<TResult>(TResult result, int currentUserId, string alias)
		{
			Int32? count = 0;
			Filter filter = new Filter(true);
			filter.Add("queueAlias", alias);

			return Get(result, currentUserId, filter, null, out count, null);
		}

		/// <summary>
		/// List overload with no application or permission scope; orderBy, sortDir and type are
		/// passed to GetPaged unchanged.
		/// </summary>
		public TResult Get<TResult>(TResult result, Filter filter, out int? count, int? compId, bool showGlobal, int userId, string orderBy, string sortDir, ResultType type)
		{
			return GetPaged(result, filter, null, compId, null, out count, userId, showGlobal, orderBy, sortDir, type);
		}

		public TResult Get<TResult>(TResult result, Filter filter, int? applicationId, out int? count, int? compId, bool showGlobal, int userId, string orderBy, string sortDir, ResultType type)
		{
			return GetPaged(result, filter, applicationId, compId, null, out count, userId, showGlobal, orderBy, sortDir, type);
		}

		/// <summary>
		/// Simplest list form: showGlobal is forced to true and no ordering is given.
		/// </summary>
		public TResult Get<TResult>(TResult result, Filter filter, out int? count, int currentUserId, ResultType type)
		{
			return GetPaged(result, filter, null, null, null, out count, currentUserId, true, null, null, type);
		}

		/// <summary>
		/// The only list path that forwards a permissionName; showGlobal is always true here.
		/// </summary>
		public TResult GetByApplication<TResult>(TResult result, int? applicationId, int? compId, string permissionName, Filter filter, out int? count, int currentUserId, string orderBy, string sortDir, ResultType type)
		{
			return GetPaged(result, filter, applicationId, compId, permissionName, out count, currentUserId, true, orderBy, sortDir, type);
		}

		public DataTable GetQueueApplication(int applicationId)
		{
			return _dataAccess.GetQueueApplication(applicationId);
		}

		/// <summary>
		/// With QueueCollection the rows are bound as Simple, so each item is a plain QueueEntity.
		/// With DataTable the raw table is returned as is.
		/// </summary>
		public TResult GetQueueApplicationRelations<TResult>(TResult result, int? companyId, int? ownerId, int? applicationId)
		{
			object obj;

			try
			{
				switch (typeof(TResult).Name)
				{
					case "QueueCollection":
						obj = BindQueues(_dataAccess.GetQueueApplicationRelations(companyId, ownerId, applicationId), ResultType.Simple);
						break;
					case "DataTable":
						obj = _dataAccess.GetQueueApplicationRelations(companyId, ownerId, applicationId);
						break;
					default:
						throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
				}
			}
			catch (FenbetoCustomException ex1)
			{
				// Only FenbetoCustomException is caught and rewrapped, with the full ToString of
				// the inner exception used as the message. Any other exception from the data
				// access propagates unchanged.
				throw new FenbetoCustomException("NotSpecified", ex1.ToString());
			}
			// The cast works because the switch on the type name guarantees that obj was built for
			// that same TResult.
			result = (TResult)obj;
			return result;
		}


		/// <summary>
		/// The initial true is never returned on failure, because any exception is rethrown as
		/// FenbetoCustomException with its full ToString text.
		/// </summary>
		public bool IsAssociated(int queueId)
		{
			bool result = true;

			try
			{
				result = _dataAccess.IsAssociated(queueId);
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.ToString());
			}

			return result;
		}

		public bool ApplicationIsAssociated(int queueId, int applicationId)
		{
			bool result = true;

			try
			{
				result = _dataAccess.ApplicationIsAssociated(queueId, applicationId);
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.ToString());
			}

			return result;
		}

		/// <summary>
		/// Unlike IsAssociated, only ex.Message is kept here, so the inner stack trace does not
		/// reach the caller.
		/// </summary>
		public void Delete(int queueId)
		{
			try
			{
				_dataAccess.Delete(queueId);
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}
		}

		public bool CheckExists(int? compId, string queueName)
		{
			try
			{
				// An id greater than zero counts as existing, so a returned id of 0 or a negative
				// id reads as not found.
				return _dataAccess.GetQueueId(compId, queueName) > 0;
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}
		}

		/// <summary>
		/// Metodo para obtener el id lor nombre del Fila
		/// </summary>
		/// <param name="queueName">Nombre de la Fila</param>
		/// <param name="compId">Identificador del compa単ia</param>
		public int GetQueueId(string queueName, int? compId)
		{
			// Binds only the first row of the by-name result. An empty table makes BindQueueEntity
			// return null, which this method reports as id 0.
			try
			{
				QueueEntity queue = BindQueueEntity(_dataAccess.GetByName(queueName, compId));
				return queue == null ? 0 : queue.Id;
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}
		}

		/// <summary>
		/// Metodo para obtener la cola por el nombre
		/// </summary>
		/// <typeparam name="TResult">Entidad de la cola</typeparam>
		/// <param name="name">Nombre de la cola</param>
		/// <param name="compId">Identificador de la compa単ia</param>
		public TResult GetByName<TResult>(string name, int compId)
		{
			object obj = null;

			try
			{
				// Supports the entity or the raw table. Any other TResult throws
				// "ReturnTypeNotSupported", which the catch below rewraps as "NotSpecified".
				switch (typeof(TResult).Name)
				{
					case "QueueEntity":
						obj = BindQueueEntity(_dataAccess.GetByName(name, compId));
						break;
					case "DataTable":
						obj = _dataAccess.GetByName(name, compId);
						break;
					default:
						throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
				}
			}
			catch (FenbetoCustomException ex1)
			{
				throw new FenbetoCustomException("NotSpecified", ex1.ToString());
			}

			return (TResult)obj;
		}


		/// <summary>
		/// Single lookups always pass showGlobal true and no ordering. QueueEntity queries with
		/// Simple, while QueueDetailsEntity and QueueCollection query with Complex. For the two
		/// entity cases only the first matching row is bound, so a filter that matches several rows
		/// silently keeps the first.
		/// </summary>
		private TResult Get<TResult>(TResult result, int currentUserId, Filter filter, int? applicationId, out int? count, IFenbetoConnection connection)
		{
			object obj;

			try
			{
				switch (typeof(TResult).Name)
				{
					case "QueueEntity":
						obj = BindQueueEntity(_dataAccess.Get(filter, applicationId, null, null, out count, currentUserId, true, null, null, ResultType.Simple, connection));
						break;
					case "QueueDetailsEntity":
						obj = BindQueueDetailsEntity(_dataAccess.Get(filter, applicationId, null, null, out count, currentUserId, true, null, null, ResultType.Complex, connection));
						break;
					case "QueueCollection":
						// The collection is bound as Complex, so each item is a
						// QueueDetailsEntity.
						obj = BindQueues(_dataAccess.Get(filter, applicationId, null, null, out count, currentUserId, true, null, null, ResultType.Complex, connection), ResultType.Complex);
						break;
					default:
						throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
				}
			}
			catch (FenbetoCustomException ex1)
			{
				throw new FenbetoCustomException("NotSpecified", ex1.ToString());
			}
			result = (TResult)obj;
			return result;
		}

		/// <summary>
		///  Method for getting ALL Queues Paginated. 
		/// </summary>
		private TResult GetPaged<TResult>(TResult result, Filter filter, int? applicationId, int? compId, string permissionName, out int? count, int currentUserId, bool showGlobal, string orderBy, string sortDir, ResultType type)
		{
			count = 0;
			object obj;

			try
			{
				switch (typeof(TResult).Name)
				{
					case "QueueCollection":
						// The same type value drives both the query and the binding, so Simple
						// yields QueueEntity items and any other value yields QueueDetailsEntity
						// items.
						obj = BindQueues(_dataAccess.Get(filter, applicationId, compId, permissionName, out count, currentUserId, showGlobal, orderBy, sortDir, type, null), type);
						break;
					case "DataTable":
						obj = _dataAccess.Get(filter, applicationId, compId, permissionName, out count, currentUserId, showGlobal, orderBy, sortDir, type, null);
						break;
					default:
						throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
				}
			}
			catch (FenbetoCustomException ex1)
			{
				throw new FenbetoCustomException("NotSpecified", ex1.ToString());
			}
			result = (TResult)obj;

			return result;
		}

		/// <summary>
		/// Metodo para convertir un dataTable en la entidad Queue
		/// </summary>
		private QueueEntity BindQueueEntity(DataTable dataTable)
		{
			// An empty table gives null rather than an exception. Callers such as GetQueueId turn
			// that null into 0, and the private Get returns it cast to TResult.
			if (dataTable.Rows.Count == 0)
				return null;

			return new QueueEntity(
				dataTable.Rows[0]["IDXQUEUE_ID"].ToString().ToInt(),
				dataTable.Rows[0]["IDXQUEUE_NAME"].ToString(),
				dataTable.Rows[0]["IDXQUEUE_ALIAS"].ToString()
			);
		}

		/// <summary>
		/// Metodo para convertir un dataTable en la entidad Queue Details
		/// </summary>
		private QueueDetailsEntity BindQueueDetailsEntity(DataTable dataTable)
		{
			if (dataTable.Rows.Count == 0)
				return null;

			// Besides the base columns, this reads the description, both dates, USER_LOGIN,
			// COMP_ID and COMP_ALIAS. It is therefore only called with tables fetched using
			// ResultType.Complex. COMP_ID becomes a nullable int.
			return new QueueDetailsEntity(
				dataTable.Rows[0]["IDXQUEUE_ID"].ToString().ToInt(),
				dataTable.Rows[0]["IDXQUEUE_NAME"].ToString(),
				dataTable.Rows[0]["IDXQUEUE_ALIAS"].ToString(),
				dataTable.Rows[0]["IDXQUEUE_DESC"].ToString(),
				dataTable.Rows[0]["IDXQUEUE_INSERTDATE"].ToString().ToDateTime(),
				dataTable.Rows[0]["IDXQUEUE_UPDATEDATE"].ToString().ToDateTime(),
				dataTable.Rows[0]["USER_LOGIN"].ToString(),
				dataTable.Rows[0]["COMP_ID"].ToString().ToNullableInt(),
				dataTable.Rows[0]["COMP_ALIAS"].ToString()
			);
		}

		/// <summary>
		/// Metodo para convertir un dataTable en la entidad Queues 
		/// </summary>
		private QueueCollection BindQueues(DataTable dataTable, ResultType type)
		{
			// An empty table yields an empty collection, never null.
			QueueCollection entities = new QueueCollection();

			foreach (DataRow dataRow in dataTable.Rows)
			{
				// Only Simple selects the short entity; every other ResultType value falls through
				// to the details entity.
				if (type == ResultType.Simple)
				{
					entities.Add(new QueueEntity(
						dataRow["IDXQUEUE_ID"].ToString().ToInt(),
						dataRow["IDXQUEUE_NAME"].ToString(),
						dataRow["IDXQUEUE_ALIAS"].ToString()));
				}
				else
				{
					entities.Add(new QueueDetailsEntity(
						dataRow["IDXQUEUE_ID"].ToString().ToInt(),
						dataRow["IDXQUEUE_NAME"].ToString(),
						dataRow["IDXQUEUE_ALIAS"].ToString(),
						dataRow["IDXQUEUE_DESC"].ToString(),
						dataRow["IDXQUEUE_INSERTDATE"].ToString().ToDateTime(),
						dataRow["IDXQUEUE_UPDATEDATE"].ToString().ToDateTime(),
						dataRow["USER_LOGIN"].ToString(),
						dataRow["COMP_ID"].ToString().ToNullableInt(),
						dataRow["COMP_ALIAS"].ToString()));
				}
			}
			return entities;
		}

		/// <summary>
		/// Metodo para guardar una cola
		/// </summary>
		/// <param name="id">Identificador de la cola</param>
		/// <param name="name">Nombre de la cola</param>
		/// <param name="alias">Alias de la cola</param>
		/// <param name="description">Descripcion de la cola</param>
		/// <param name="companyId">Identificador de la compa単ia</param>
		/// <param name="userLogin">Usuario que la modifica o crea</param>
		public int Save(int? id, string name, string alias, string description, int? companyId, string userLogin)
		{
			int result = 0;
			try
			{
				// The nullable id and the returned int come straight from the data access; this
				// layer adds only the exception wrapping.
				result = _dataAccess.Save(id, name, alias, description, companyId, userLogin);
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}

			return result;
		}

		/// <summary>
		/// Metodo para asociaciar un aplicativo a una fila
		/// </summary>
		/// <param name="queueId">Identificador de la fila</param>
		/// <param name="applicationId">Identificador del aplicativo</param>
		/// <param name="userLogin">Usuario que crea la relacion</param>
		/// <param name="associate">Estado de la relacion</param>
		public bool SaveAssociate(int queueId, int applicationId, string userLogin, bool associate)
		{
			bool result = false;
			try
			{
				// The associate flag and the boolean result are passed through unchanged; failures
				// keep only the inner message.
				result = _dataAccess.SaveAssociate(queueId, applicationId, userLogin, associate);
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}

			return result;
		}
	}
}
