/*
 * Declares task reads: binding a DataTable into a TaskEntity or a TaskCollection, and generic
 * lookups either by filter with a count or by id.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces
{
    public interface ITaskBiz
    {
        TaskEntity BindTask(DataTable dataTable);
        TaskCollection BindTasks(DataTable dataTable);
        TResult Get<TResult>(TResult result, Filter filter, out int? count);
        TResult Get<TResult>(TResult result, int id);
    }
}
