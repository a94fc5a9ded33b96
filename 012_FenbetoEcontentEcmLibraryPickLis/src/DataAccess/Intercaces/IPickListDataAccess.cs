/*
 * Data-access contract for pick list settings and for running a pick list's source against an
 * external connection. Reads come back as DataTables shaped by ResultPickListTypes, and
 * GetProcedureParameters returns a List<Parameters>.
 */
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;
using System.Collections.Generic;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.DataAccess.Intercaces
{

    public interface IPickListDataAccess
    {
        void ActiveDeactive(int id, bool active);

        /// <summary>
        /// This overload takes only a select string, with no procedure, SelectTypes or filters.
        /// </summary>
        DataTable Execute(string connectionString, DatabaseTypes databaseType, string selectString, bool convergeConnection);

        /// <summary>
        /// Takes a select string, a package and a procedure name together with a SelectTypes value.
        /// The business layer instead splits these inputs between ExecuteQuery and ExecuteCommand.
        /// </summary>
        DataTable Execute(string connectionString, DatabaseTypes databaseType, string selectString, string package, string procedureName, SelectTypes selectType, bool convergeConnection, IEnumerable<PickListAutoFilterEntityExec> filters);

        DataTable Get(int id, ResultPickListTypes resultType);

        /// <summary>
        /// count is an out parameter, so every implementation must assign it before returning.
        /// </summary>
        DataTable Get(
          int? id,
          string name,
          string alias,
          int? compId,
          string compAlias,
          int? userId,
          string permissionName,
          int? startRow,
          int? endRow,
          out int count,
          string orderBy,
          string sortDir,
          ResultPickListTypes resultType,
          bool? isActive);

        List<Parameters> GetProcedureParameters(string connectionString, DatabaseTypes databaseType, string package, string procedureName, bool convergeConnection);

        /// <summary>
        /// id is nullable here, unlike the business-layer Save, which takes a plain int.
        /// </summary>
        int Save(
          int? id,
          string name,
          string alias,
          string description,
          int? compId,
          string connectionString,
          DatabaseTypes databaseType,
          string selectString,
          string package,
          bool convergeConnection,
          bool multiSelection,
          SelectTypes selectType,
          ModalTypes modalType,
          string pickIdField,
          string pickDisplayField,
          string userName,
          string password,
          int type);
    }
}
