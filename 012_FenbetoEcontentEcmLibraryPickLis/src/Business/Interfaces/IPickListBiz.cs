/*
 * Business-layer contract for pick lists. It covers reading and saving their settings, switching
 * them on or off, and running a pick list's select string or procedure to get a DataTable. Results
 * come back as a DataTable, a map from parameter name to int, or a TResult whose type the caller
 * picks by the value it passes in.
 */
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;
using System.Collections.Generic;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces
{
    public interface IPickListBiz
    {
        void ActiveDeactive(int id, bool active);
        /// <summary>
        /// pageCount is nullable. Filter values arrive as name-to-string pairs, and
        /// systemFieldTypes maps field names to DbType.
        /// </summary>
        DataTable Execute(PickListSettingsEntity pickList, int? pageCount, PickListQueryFieldCollection queryFields, Dictionary<string, string> filtersQuery, Dictionary<string, DbType> systemFieldTypes, int applicationId, int userId, string userLogin);
        DataTable ExecuteCommand(string connectionString, DatabaseTypes databaseType, string package, string procedureName, bool convergeConnection, IEnumerable<PickListAutoFilterEntityExec> filters);
        DataTable ExecuteQuery(string connectionString, DatabaseTypes databaseType, string selectString, bool convergeConnection, IEnumerable<PickListAutoFilterEntityExec> filters);
        /// <summary>
        /// overwriteAdvancedTypeBySimple defaults to true, so callers who leave it out get that
        /// setting.
        /// </summary>
        TResult Get<TResult>(TResult result, int id, bool overwriteAdvancedTypeBySimple = true);
        /// <summary>
        /// This overload takes ResultType, while the data-access Get takes ResultPickListTypes. The
        /// count out argument must be received even when startRow and endRow are null.
        /// </summary>
        TResult Get<TResult>(TResult result, int? id, string name, string alias, int? compId, string compAlias, int? userId, string permissionName, int? startRow, int? endRow, out int count, string orderBy, string sortDir, ResultType type, bool? isActive);
        TResult Get<TResult>(TResult result, ResultType type);
        /// <summary>
        /// Returns a Dictionary keyed by name, whereas the data-access method of the same name
        /// returns List&lt;Parameters&gt;.
        /// </summary>
        Dictionary<string, int> GetProcedureParameters(string connectionString, DatabaseTypes databaseType, string package, string procedureName, bool convergeConnection);
        /// <summary>
        /// id is a plain int here, while the data-access Save takes int?.
        /// </summary>
        int Save(int id, string name, string alias, string description, int? compId, string connectionString, DatabaseTypes databaseType, string selectString, string package, bool convergeConnection, bool multiSelection, SelectTypes selectType, ModalTypes modalType, string pickIdField, string pickDisplayField, string userName, string password, int type);
    }
}
