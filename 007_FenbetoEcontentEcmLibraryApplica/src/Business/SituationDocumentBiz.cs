using Fenbeto.Connection;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
	public class SituationDocumentBiz : ISituationDocumentBiz
	{
		private readonly ISituationDocumentDataAccess _dataAccess;

		/// <summary>
		/// Constructor
		/// </summary>
		public SituationDocumentBiz(ISituationDocumentDataAccess dataAccess)
		{
			_dataAccess = dataAccess;
		}

		public TResult Get<TResult>(TResult result, int id, int? applicationId, int currentUserId)
		{
			int? count = 0;
			Filter filter = new Filter(true);
			filter.Add("situationDocumentId", id.ToString());

			// The count from the lookup is discarded.
			return Get(result, filter, applicationId, currentUserId, out count, null);
		}

		public TResult Get<TResult>(TResult result, int id, int? applicationId, int currentUserId, IFenbetoConnection connection)
		{
			int? count = 0;
			Filter filter = new Filter(true);
			filter.Add("situationDocumentId", id.ToString());

			return Get(result, filter, applicationId, currentUserId, out count, connection);
		}

		public TResult Get<TResult>(TResult result, string name, int? applicationId, int currentUserId)
		{
			int? count = 0;
			Filter filter = new Filter(true);
			filter.Add("situationDocumentName", name);

			return Get(result, filter, applicationId, currentUserId, out count, null);
		}

		/// <summary>
		/// Here applicationId comes before the string, while in the name overload it follows it.
		/// The argument order alone decides whether the string is a name or an alias.
		/// </summary>
		public TResult Get<TResult>(TResult result, int? applicationId, string alias, int currentUserId)
		{
			Int32? count = 0;
			Filter filter = new Filter(true);
			filter.Add("situationAlias", alias);

			return Get(result, filter, applicationId, currentUserId, out count, null);
		}

		public TResult Get<TResult>(TResult result, Filter filter, out int? count, int? compId, bool showGlobal, int currentUserId, string orderBy, string sortDir, ResultType type)
		{
			return GetPaged(result, filter, null, currentUserId, null, compId, out count, showGlobal, orderBy, sortDir, type);
		}

		public TResult Get<TResult>(TResult result, Filter filter, int? applicationId, out int? count, int? compId, bool showGlobal, int currentUserId, string orderBy, string sortDir, ResultType type)
		{
			return GetPaged(result, filter, applicationId, currentUserId, null, compId, out count, showGlobal, orderBy, sortDir, type);
		}

		public TResult Get<TResult>(TResult result, Filter filter, int currentUserId, out int? count, ResultType type)
		{
			// No ordering is applied and global situations are always included.
			return GetPaged(result, filter, null, currentUserId, null, null, out count, true, null, null, type);
		}

		public TResult GetByApplication<TResult>(TResult result, int? applicationId, int userId, string permissionName, int? compId, Filter filter, out int? count, string orderBy, string sortDir, ResultType type)
		{	
			// Application-scoped queries always include global situations.
			return GetPaged(result, filter, applicationId, userId, permissionName, compId, out count, true, orderBy, sortDir, type);
		}

		public DataTable GetSituationDocApplication(int applicationId)
		{
			return _dataAccess.GetSituationDocApplication(applicationId);
		}

		/// <summary>
		/// Metodo para verificar si un situacion esta asociado a un sitema
		/// </summary>
		/// <param name="situationId">Identificador del situacion</param>
		public bool IsAssociated(int situationId)
		{
			// The initial true is always overwritten or the method throws.
			bool result = true;

			try
			{
				result = _dataAccess.IsAssociated(situationId);
			}
			catch (Exception ex)
			{
				// Passes only ex.Message, while ApplicationIsAssociated passes ex.ToString(),
				// which also carries the type and stack trace.
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}

			return result;
		}

		/// <summary>
		/// Metodo para verificar si un situacion esta asociada a un aplicativo
		/// </summary>
		/// <param name="situationId">Identificador del situacion</param>
		/// <param name="applicationId">Identificador del sistema</param>
		public bool ApplicationIsAssociated(int situationId, int applicationId)
		{
			bool result = true;

			try
			{
				result = _dataAccess.ApplicationIsAssociated(situationId, applicationId);
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.ToString());
			}

			return result;
		}

		/// <summary>
		/// Metodo para eliminar una situacion
		/// </summary>
		/// <param name="situationId">Identificador de situacion</param>
		public void Delete(int situationId)
		{
			try
			{
				_dataAccess.Delete(situationId);
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}
		}

		/// <summary>
		/// Metodo para verificar si un situacion existe
		/// </summary>
		/// <param name="compId">Identificador de la compa単ia</param>
		/// <param name="situationName">Nombre de la situacion</param>
		public bool CheckSituation(int? compId, string situationName)
		{
			try
			{
				// Any id greater than zero counts as existing. Note that the data access call
				// takes compId first, the reverse of GetSituationId here.
				return _dataAccess.GetSituationId(compId, situationName) > 0;
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}
		}

		/// <summary>
		/// Metodo para obtener el id lor nombre del varlor de la situacion
		/// </summary>
		/// <param name="situationName">Nombre de la situacion </param>
		/// <param name="compId">Identificador del compa単ia</param>
		public int GetSituationId(string situationName, int? compId)
		{
			try
			{
				SituationDocumentEntity situation = BindSituationDocumentEntity(_dataAccess.GetByName(situationName, compId));
				// Returns 0 when no row matches the name.
				return situation == null ? 0 : situation.Id;
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}
		}

		/// <summary>
		/// Metodo para obtener la situacion por el nombre
		/// </summary>
		/// <typeparam name="TResult">Entidad de la situacion</typeparam>
		/// <param name="name">Nombre de la situacion</param>
		/// <param name="compId">Identificador de la compa単ia</param>
		public TResult GetByName<TResult>(string name, int compId)
		{
			object obj = null;

			try
			{
				switch (typeof(TResult).Name)
				{
					case "SituationDocumentEntity":
						obj = BindSituationDocumentEntity(_dataAccess.GetByName(name, compId));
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
		/// Metodo para obtener la situacion por el id
		/// </summary>
		/// <typeparam name="TResult">Entidad de la situacion</typeparam>
		/// <param name="result">Resultado </param>
		/// <param name="filter">Filtro de la situacion</param>
		/// <param name="applicationId">Identificador del aplicativo</param>
		/// <param name="currentUserId">Identificador del usuario</param>
		/// <param name="count">Enlace de salida</param>
		/// <param name="connection">Conexion a la base de datos</param>
		private TResult Get<TResult>(TResult result, Filter filter, int? applicationId, int currentUserId, out int? count, IFenbetoConnection connection)
		{
			object obj;

			try
			{
				// Dispatch matches the short type name only, so TResult must be exactly one of the
				// listed types. A subclass or another type falls to the default branch.
				switch (typeof(TResult).Name)
				{
					case "SituationDocumentEntity":
						// Simple is enough here, since BindSituationDocumentEntity reads only id,
						// name and alias.
						obj = BindSituationDocumentEntity(_dataAccess.Get(filter, applicationId, currentUserId, null, null, out count, true, null, null, ResultType.Simple, connection));
						break;
					case "SituationDocumentDetailsEntity":
						// Complex is needed because the details binder reads description, dates,
						// user login and company columns that a Simple result does not carry.
						obj = BindSituationDocumentDetailsEntity(_dataAccess.Get(filter, applicationId, currentUserId, null, null, out count, true, null, null, ResultType.Complex, connection));
						break;
					case "SituationDocumentCollection":
						obj = BindSituationDocuments(_dataAccess.Get(filter, applicationId, currentUserId, null, null, out count, true, null, null, ResultType.Complex, connection), ResultType.Complex);
						break;
					default:
						throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
				}
			}
			catch (FenbetoCustomException ex1)
			{
				throw new FenbetoCustomException("NotSpecified", ex1.ToString());
			}
			// A null from the binder casts to a null TResult.
			result = (TResult)obj;
			return result;
		}

		/// <summary>
		///  Method for getting ALL Situations Paginated. 
		/// </summary>
		private TResult GetPaged<TResult>(TResult result, Filter filter, int? applicationId, int userId, string permissionName, int? compId, out int? count, bool showGlobal, string orderBy, string sortDir, ResultType type)
		{
			// Assigned first. The data access call replaces it through its own out parameter.
			count = 0;
			object obj;

			try
			{
				switch (typeof(TResult).Name)
				{
					case "SituationDocumentCollection":
						// One ResultType drives both the query and the binder, keeping the fetched
						// columns in step with what BindSituationDocuments reads.
						obj = BindSituationDocuments(_dataAccess.Get(filter, applicationId, userId, permissionName, compId, out count, showGlobal, orderBy, sortDir, type, null), type);
						break;
					case "DataTable":
						obj = _dataAccess.Get(filter, applicationId, userId, permissionName, compId, out count, showGlobal, orderBy, sortDir, type, null);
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
		/// Metodo para convertir un dataTable en la entidad Situation
		/// </summary>
		private SituationDocumentEntity BindSituationDocumentEntity(DataTable dataTable)
		{
			// Binds the first row only and ignores any others. An empty table yields null, which
			// GetSituationId reports as 0.
			if (dataTable.Rows.Count == 0)
				return null;

			return new SituationDocumentEntity(
				dataTable.Rows[0]["IDXSITDOC_ID"].ToString().ToInt(),
				dataTable.Rows[0]["IDXSITDOC_NAME"].ToString(),
				dataTable.Rows[0]["IDXSITDOC_ALIAS"].ToString()
			);
		}

		/// <summary>
		/// Metodo para convertir un dataTable en la entidad SituationDocumentDetailsEntity
		/// </summary>
		private SituationDocumentDetailsEntity BindSituationDocumentDetailsEntity(DataTable dataTable)
		{
			if (dataTable.Rows.Count == 0)
				return null;

			return new SituationDocumentDetailsEntity(
				 dataTable.Rows[0]["IDXSITDOC_ID"].ToString().ToInt(),
				 dataTable.Rows[0]["IDXSITDOC_NAME"].ToString(),
				 dataTable.Rows[0]["IDXSITDOC_ALIAS"].ToString(),
				 dataTable.Rows[0]["IDXSITDOC_DESC"].ToString(),
				 dataTable.Rows[0]["IDXSITDOC_INSERTDATE"].ToString().ToDateTime(),
				 dataTable.Rows[0]["IDXSITDOC_UPDATEDATE"].ToString().ToDateTime(),
				 dataTable.Rows[0]["USER_LOGIN"].ToString(),
				 dataTable.Rows[0]["COMP_ID"].ToString().ToNullableInt(),
				 dataTable.Rows[0]["COMP_ALIAS"].ToString()
				);
		}

		/// <summary>
		/// Metodo para convertir un dataTable en la entidad situationDocCollections
		/// </summary>
		private SituationDocumentCollection BindSituationDocuments(DataTable dataTable, ResultType type)
		{
			SituationDocumentCollection entities = new SituationDocumentCollection();

			foreach (DataRow dataRow in dataTable.Rows)
			{
				// Simple rows become SituationDocumentEntity and any other type becomes
				// SituationDocumentDetailsEntity. The resulting collection element type therefore
				// depends on the type argument.
				if (type == ResultType.Simple)
				{
					entities.Add(new SituationDocumentEntity(
											dataRow["IDXSITDOC_ID"].ToString().ToInt(),
											dataRow["IDXSITDOC_NAME"].ToString(),
											dataRow["IDXSITDOC_ALIAS"].ToString()));
				}
				else
				{
					entities.Add(new SituationDocumentDetailsEntity(
										dataRow["IDXSITDOC_ID"].ToString().ToInt(),
										dataRow["IDXSITDOC_NAME"].ToString(),
										dataRow["IDXSITDOC_ALIAS"].ToString(),
										dataRow["IDXSITDOC_DESC"].ToString(),
										dataRow["IDXSITDOC_INSERTDATE"].ToString().ToDateTime(),
										dataRow["IDXSITDOC_UPDATEDATE"].ToString().ToDateTime(),
										dataRow["USER_LOGIN"].ToString(),
										dataRow["COMP_ID"].ToString().ToNullableInt(),
										dataRow["COMP_ALIAS"].ToString()));
				}
			}
			return entities;
		}

		/// <summary>
		/// Metodo para guardar una situacion
		/// </summary>
		/// <param name="id">Identificador de la situacion</param>
		/// <param name="name">Nombre de la situacion</param>
		/// <param name="alias">Alias de la situacion</param>
		/// <param name="description">Descripcion de la situacion</param>
		/// <param name="companyId">Identificador de la compa単ia</param>
		/// <param name="userLogin">Usuario que la modifica o crea</param>
		public int Save(int? id, string name, string alias, string description, int? companyId, string userLogin)
		{
			try
			{
				// The data access result is returned as is. Any failure, including a
				// FenbetoCustomException, is rethrown as NotSpecified with the message only.
				return _dataAccess.Save(id, name, alias, description, companyId, userLogin);
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}
		}

		/// <summary>
		/// Metodo para asociaciar un aplicativo a un situacion
		/// </summary>
		/// <param name="situationId">Identificador del situacion</param>
		/// <param name="applicationId">Identificador del aplicativo</param>
		/// <param name="userLogin">Usuario que crea la relacion</param>
		/// <param name="associate">Estado de la relacion</param>
		public bool SaveAssociate(int situationId, int applicationId, string userLogin, bool associate)
		{
			bool result = false;
			try
			{
				result = _dataAccess.SaveAssociate(situationId, applicationId, userLogin, associate);
			}
			catch (Exception ex)
			{
				throw new FenbetoCustomException("NotSpecified", ex.Message);
			}

			return result;
		}
	}
}
