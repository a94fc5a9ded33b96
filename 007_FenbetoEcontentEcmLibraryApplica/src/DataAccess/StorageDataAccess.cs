/*
 * Wraps stored procedures in the p_Storage package to read, page, update and save storage records,
 * building a ParameterCollection for each call and running it through an IFenbetoConnection.
 * Methods that take a connection argument open and close one from ConnectionHelper only when null
 * is passed, so a caller can run several calls on one connection it already holds. Methods without
 * that argument open and close their own. Reads declare an output cursor named cCursor and return
 * the DataTable that Execute yields; totals come back either as an output parameter or as a column
 * of the rows.
 */
using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Provides access to the storages available.
    /// </summary>
    public class StorageDataAccess : BaseDataAccess, IStorageDataAccess
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageDataAccess"/> class.
        /// </summary>
        /// <param name="connectionHelper">The connection helper.</param>
        public StorageDataAccess(Fenbeto.Connection.Helpers.IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        /// <summary>
        /// Gets the storages.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="parentPath"> the parent path .</param>
        /// <param name="type">the type of storage needed.</param>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        public DataTable Get(int? id, string parentPath, StorageType type, IFenbetoConnection connection)
        {
            DataTable resultTable = null;
            // A null connection means this method owns one: it is opened at the start and closed
            // after Execute. A connection passed in is used as it stands and is neither opened nor
            // closed here.
            bool isLocalConnection = connection == null;
            var parameters = new ParameterCollection();
            parameters.Add("storageId", ParameterDirection.Input, id, DbType.Int32, isNullable: true);
            // This overload always sends applicationId as null. Application-specific lookups go
            // through GetByApplication instead.
            parameters.Add("applicationId", ParameterDirection.Input, null, DbType.Int32, isNullable: true);
            parameters.Add("parentPath", ParameterDirection.Input, parentPath, DbType.String, isNullable: true);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, isNullable: false);

            if (isLocalConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            // Only StorageType.Basic selects spGetStorage. Every other value, including Details
            // and Application, selects spGetStorageDetails, which differs from the routing in
            // GetByApplication.
            resultTable = type == StorageType.Basic
                    ? connection.Execute<DataTable>(resultTable, "p_Storage", "spGetStorage", parameters)
                    : connection.Execute<DataTable>(resultTable, "p_Storage", "spGetStorageDetails", parameters);

            if (isLocalConnection)
            {
                connection.Close();
            }

            return resultTable;
        }

        /// <summary>
        /// Gets the storages.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public DataTable Get(Filter filter, out int? count)
        {
            // Starts at 0 so the caller sees 0 whenever the procedure returns no usable
            // totalRecords value.
            count = 0;
            DataTable resultTable = null;
            // The remaining parameters are appended to those FiltersHelper builds from the filter
            // and StorageEntity. The ?. accesses below send null paging bounds when filter is
            // null.
            var parameters = FiltersHelper.Translate(typeof(StorageEntity), filter);
            parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, isNullable: true);
            parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, isNullable: true);
            // totalRecords is seeded with the current count, 0, and read back from the connection
            // after Execute.
            parameters.Add("totalRecords", ParameterDirection.Output, count, DbType.Int32, isNullable: true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, isNullable: false);

            // This overload always opens and closes its own connection, so it cannot join a
            // caller's connection.
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            resultTable = connection.Execute<DataTable>(resultTable, "p_Storage", "spGetStoragesPaged", parameters);

            // DBNull.Value.ToString() is an empty string, so a null total leaves count at 0
            // instead of being passed to ToInt.
            if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["totalRecords"].Value.ToString()))
            {
                count = connection.OutputParameters["totalRecords"].Value.ToString().ToInt();
            }

            connection.Close();
            return resultTable;
        }

        /// <summary>
        /// Gets the tables by application.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="type">The type.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public DataTable GetByApplication(int? id, int? applicationId, StorageType type, Filter filter, out int? count)
        {
            DataTable resultTable = null;
            // Stays 0 for Details and Basic, because only the Application branch below fills it.
            count = 0;

            var parameters = new ParameterCollection();
            parameters.Add("storageId", ParameterDirection.Input, id, DbType.Int32, isNullable: false);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, isNullable: false);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, isNullable: false);
            
            // Paging bounds are sent only for Application, the type that the switch's default
            // branch sends to spGetStorageApplication.
            if (type == StorageType.Application)
            {
                parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, isNullable: true);
                parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, isNullable: true);
            }

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // Details maps to spGetStorageDetails and Basic maps to spGetStorage. Any other value,
            // Application included, maps to spGetStorageApplication.
            switch (type)
            {
                case StorageType.Details:
                    resultTable = connection.Execute<DataTable>(resultTable, "p_Storage", "spGetStorageDetails", parameters);
                    break;
                case StorageType.Basic:
                    resultTable = connection.Execute<DataTable>(resultTable, "p_Storage", "spGetStorage", parameters);
                    break;
                default:
                    resultTable = connection.Execute<DataTable>(resultTable, "p_Storage", "spGetStorageApplication", parameters);
                    break;
            }

            // Closing before the count is read is fine here, because the total is taken from the
            // returned rows, not from output parameters.
            connection.Close();

            if (type == StorageType.Application)
            {
                // The total is read from the TOTALRECORDS column of the first row. For example, a
                // page of 10 rows whose first row carries 250 yields count 250. A null or empty
                // table yields 0.
                count = resultTable != null && resultTable.Rows.Count > 0 ? resultTable.Rows[0]["TOTALRECORDS"].ToString().ToInt() : 0;
            }

            return resultTable;
        }

        /// <summary>
        /// Gets the last storage by application.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        public DataTable GetLastStorageByApplication(int applicationId, IFenbetoConnection connection)
        {
            DataTable resultTable = null;
            // Same ownership rule as Get: only a null connection is opened and closed here.
            bool isLocalConnection = connection == null;

            var parameters = new ParameterCollection();
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, isNullable: false);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, isNullable: false);

            if (isLocalConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            // The applicationId is passed as a non-nullable Int32 and the rows come back through
            // cCursor.
            resultTable = connection.Execute<DataTable>(resultTable, "p_Storage", "spGetLastStorageApplication", parameters);

            if (isLocalConnection)
            {
                connection.Close();
            }

            return resultTable;
        }

        /// <summary>
        /// Updates the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="childPath">The child path.</param>
        /// <param name="connection">The connection.</param>
        public void Update(long id, string childPath, IFenbetoConnection connection)
        {
            // Serves only as the typed seed argument for Execute<int>. The method returns nothing,
            // so no result reaches the caller.
            int result = 0;
            bool isLocalConnection = connection == null;

            // Both parameters are marked non-nullable, and id travels as Int64 to match the long
            // argument.
            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int64, isNullable: false);
            parameters.Add("childPath", ParameterDirection.Input, childPath, DbType.String, isNullable: false);

            if (isLocalConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            // spUpdStorageChildPath runs on either the caller's connection or the one opened
            // above.
            connection.Execute<int>(result, "p_Storage", "spUpdStorageChildPath", parameters);

            if (isLocalConnection)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Updates the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="fileCount">The file count.</param>
        /// <param name="size">The size.</param>
        /// <param name="connection">The connection.</param>
        public void Update(long id, long fileCount, double size, IFenbetoConnection connection)
        {
            // Seed value for Execute<int>. As in the other Update, the outcome is not returned.
            int result = 0;
            bool isLocalConnection = connection == null;

            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int64, isNullable: false);
            parameters.Add("fileCount", ParameterDirection.Input, fileCount, DbType.Int64, isNullable: false);
            // size is sent as DbType.Double here, whereas Save sends storage size as
            // DbType.Decimal.
            parameters.Add("size", ParameterDirection.Input, size, DbType.Double, isNullable: false);

            if (isLocalConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            // spUpdStorageFiles receives the id, file count and size. The connection is closed
            // afterwards only if this method opened it.
            connection.Execute<int>(result, "p_Storage", "spUpdStorageFiles", parameters);

            if (isLocalConnection)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Saves the specified ECM storage.
        /// </summary>
        /// <param name="storage">The ECM storage.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <returns>The identifier</returns>
        public int Save(StorageDetailsEntity storage, int? applicationId)
        {
            // Seeds Execute<int> and is then overwritten by int.TryParse with the id the procedure
            // returns.
            int resultIntable = 0;
            var parameters = new ParameterCollection();
            // id is InputOutput: storage.Id goes in, and the procedure's value for it comes back.
            // Because it is the only non-input parameter, it is the one read through
            // OutputParameters[0].
            parameters.Add("id", ParameterDirection.InputOutput, storage.Id, DbType.Int32, isNullable: false);
            parameters.Add("name", ParameterDirection.Input, storage.Name, DbType.String, isNullable: false);
            parameters.Add("alias", ParameterDirection.Input, storage.Alias, DbType.String, isNullable: false);
            parameters.Add("description", ParameterDirection.Input, storage.Description, DbType.String, isNullable: true);
            parameters.Add("parentPath", ParameterDirection.Input, storage.ParentPath, DbType.String, isNullable: false);
            parameters.Add("childPath", ParameterDirection.Input, storage.ChildPath, DbType.String, isNullable: false);
            parameters.Add("childLevel", ParameterDirection.Input, storage.ChildLevel, DbType.Int32, isNullable: false);
            parameters.Add("folderLimit", ParameterDirection.Input, storage.FolderLimit, DbType.Int32, isNullable: false);
            parameters.Add("fileCount", ParameterDirection.Input, storage.FileCount, DbType.Int32, isNullable: false);
            parameters.Add("size", ParameterDirection.Input, storage.Size, DbType.Decimal, isNullable: false);
            parameters.Add("allowInsert", ParameterDirection.Input, storage.AllowInsert, DbType.Boolean, isNullable: false);
            parameters.Add("groupDate", ParameterDirection.Input, storage.GroupDate, DbType.Boolean, isNullable: false);
            parameters.Add("mirrorPath", ParameterDirection.Input, storage.MirrorPath, DbType.String, isNullable: true);
            // applicationId may be null, unlike most storage fields, which are declared
            // non-nullable.
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, isNullable: true);

            // Save always opens and closes its own connection, so it cannot take part in a
            // caller's connection.
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(resultIntable, "p_Storage", "spSaveStorage", parameters);
            connection.Close();
            // Output values are read from the connection object after Close. TryParse sets
            // resultIntable to 0 when the text does not parse. For example, "57" yields 57, while
            // a DBNull value becomes "" and yields 0.
            int.TryParse(connection.OutputParameters[0].Value.ToString(), out resultIntable);

            return resultIntable;
        }
    }
}
