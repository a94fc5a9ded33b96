/*
 * Declares Windows-service operations that turn DataTable results into service, detail and
 * settings entities or collections. It also declares generic lookups and a settings save.
 */
using System.Data;

using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces
{
    public interface IWindowsServiceBiz
    {
        WindowsServiceDetailsEntity BindWindowsServiceDetailsEntity(DataTable dataTable);
        WindowsServiceEntity BindWindowsServiceEntity(DataTable dataTable);
        /// <summary>
        /// Unlike the other binders, this one takes a ResultType as well as the table.
        /// </summary>
        WindowsServiceCollection BindWindowsServices(DataTable dataTable, ResultType type);
        WindowsServiceCollection BindWindowsServiceSettings(DataTable dataTable);
        WindowsServiceSettingsEntity BindWindowsServiceSettingsEntity(DataTable dataTable);
        TResult Get<TResult>(TResult result, Filter filter, out int? count);
        TResult Get<TResult>(TResult result, int? id, bool? onlyPoolSuported);
        TResult GetWinServiceSettings<TResult>(TResult result, int? serverId, int? winServiceId, Filter filter);
        /// <summary>
        /// Returns object rather than a typed id, unlike the Save members of the server and
        /// XML-setting interfaces.
        /// </summary>
        object SaveSettings(int serverId, int winServiceId, string userLogin);
    }
}
