/*
 * Declares storage of links between an index and flow executions, plus mapping integer data types
 * to DbType.
 */
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    public interface IFlowDataAccess
    {
        /// <summary>
        /// Only the index id, log type and log information are required; flow identifiers default
        /// to null.
        /// </summary>
        bool Delete(long indId, LogTypes logType, CommonLogInformation commonLogInformation, Guid? codFlowExecuteUid = null, int? codFlowExecute = null, Guid? codFlowExecuteTaskUid = null, int? codFlowExecuteTask = null);

        bool Insert(string applicationCode, long indId, Guid? codFlowExecuteUid, int? codFlowExecute, Guid? codFlowExecuteTaskUid, int? codFlowExecuteTask);

        bool UpdateCodFlowExecute(Guid codFlowExecuteUid, string codFlowExecute, string applicationCode);

        DbType GetDbType(int dataType);
    }
}
