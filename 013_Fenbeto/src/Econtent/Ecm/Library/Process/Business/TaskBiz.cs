/*
 * Reads task rows through ITaskDataAccess and returns them as a TaskEntity, a TaskCollection or
 * the raw DataTable, picking the shape from the simple name of TResult. Only
 * FenbetoCustomException is caught and rewrapped with code NotSpecified. So the
 * ReturnTypeNotSupported error ends up under that code, while any other exception from the data
 * layer propagates unchanged.
 */
using Fenbeto.CustomException;
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business
{
	public class TaskBiz : ITaskBiz
	{
		private ITaskDataAccess _dataAccess;
		public TaskBiz(ITaskDataAccess dataAccess)
		{
			this._dataAccess = dataAccess;
		}
		public TResult Get<TResult>(TResult result, int id)
		{
			object returnValue;
			try
			{
                // Only TaskEntity is supported for the lookup by id; it is built from the first
                // row of the table, or is null when the table is empty.
                if (typeof(TResult).Name.Equals("TaskEntity"))
                {
					returnValue = BindTask(_dataAccess.Get(id));
				}
				else
				{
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
			object returnValue;
			try
			{
				switch (typeof(TResult).Name)
				{
					case "TaskCollection":
                        // In both branches count is set by the data layer; the collection holds
                        // one TaskEntity per row.
                        returnValue = BindTasks(this._dataAccess.GetTasks(filter, out count));
						break;
					case "DataTable":
						returnValue = this._dataAccess.GetTasks(filter, out count);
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
        /// ID_TAREFA goes through ToShort rather than the ToInt used by the other binders in this
        /// library.
        /// </summary>
        public TaskEntity BindTask(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return null;
            
            return new TaskEntity(
                                            dataTable.Rows[0]["ID_TAREFA"].ToString().ToShort(),
                                            dataTable.Rows[0]["DESCRICAO"].ToString(),
                                            dataTable.Rows[0]["COMPONENTE"].ToString());
        }

        /// <summary>
        /// An empty table gives an empty collection, whereas BindTask returns null.
        /// </summary>
        public TaskCollection BindTasks(DataTable dataTable)
        {
            var rtn = new TaskCollection();

            foreach (DataRow row in dataTable.Rows)
            {
                rtn.Add(
                    new TaskEntity(
                        row["ID_TAREFA"].ToString().ToShort(),
                        row["DESCRICAO"].ToString(),
                        row["COMPONENTE"].ToString()));
            }

            return rtn;
        }
	}
}
