/*
 * Provider-neutral contract for a database connection. It opens and closes the connection, runs
 * one transaction at a time, executes procedures or SQL, and builds the script text for a
 * Procedure or Query. In each Execute overload, the type of the result argument decides the shape
 * of the returned value.
 */
#region

using System.Collections.Generic;
using System.Data;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Enums;

#endregion

namespace Fenbeto.Connection
{
    public interface IFenbetoConnection
    {
        /// <summary>
        /// Values written back by the most recent execution for non-input parameters.
        /// </summary>
        ParameterCollection OutputParameters { get; }
        DataProvider ProviderType { get; }

        void SetTimeOut(int commandTimeout);
        void Open();

        void Close();

        void BeginTransaction(IsolationLevel isolationLevel);

        void CommitTransaction();
        void RollbackTransaction();
        TResult Execute<TResult>(TResult result, string package, string procedureName, ParameterCollection parameterCollection);
        TResult Execute<TResult>(TResult result, string package, string procedureName);

        TResult Execute<TResult>(TResult result, Procedure procedure);

        TResult Execute<TResult>(TResult result, Procedure procedure, int? startRow, int? endRow);

        TResult Execute<TResult>(TResult result, Query query);

        TResult Execute<TResult>(TResult result, string query);

        string MakeScript(Procedure procedure);

        string MakeScript(Query query);

        IEnumerable<Collections.Parameters> GetProcedureParameters(string packageName, string procedureName);
    }
}
