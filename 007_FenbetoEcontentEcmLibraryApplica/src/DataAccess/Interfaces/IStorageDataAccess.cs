/*
 * Contract for saving storage details, optionally tied to an application, and for reading storages
 * as DataTables by filter, by id and parent path, or by application. The updates, the path lookup
 * and the last-storage lookup run on a caller-supplied connection.
 */
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
    public interface IStorageDataAccess
    {
        int Save(StorageDetailsEntity storage, int? applicationId);

        DataTable Get(Filter filter, out int? count);

        DataTable Get(int? id, string parentPath, StorageType type, IFenbetoConnection connection);

        DataTable GetByApplication(int? id, int? applicationId, StorageType type, Filter filter, out int? count);
        /// <summary>
        /// The two overloads differ only in payload: the file count and size here, a child path in
        /// the next one.
        /// </summary>
        void Update(long id, long fileCount, double size, IFenbetoConnection connection);
        void Update(long id, string childPath, IFenbetoConnection connection);
        /// <summary>
        /// Método responsável por retornar o ultimo storage com status liberado para inclusão de uma aplicação
        /// </summary>
        DataTable GetLastStorageByApplication(int applicationId, IFenbetoConnection connection);

    }
}
