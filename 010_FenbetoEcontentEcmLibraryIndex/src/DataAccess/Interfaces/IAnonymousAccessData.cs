using System.Data;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces
{
    /// <summary>
    /// Access records for anonymous use, looked up by token or by index.
    /// </summary>
    public interface IAnonymousAccessData
    {
        /// <summary>
        /// Retorna com base no id recebido o último acesso da indexação.
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="indexIds"></param>
        /// <returns></returns>
        DataTable GetLastByIndexid(int appId, string indexIds);

        /// <summary>
        /// Retorna registro de acesso anônimo com base no token.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        DataTable Get(string token);

        /// <summary>
        /// Insere acesso anônimo.
        /// </summary>
        /// <param name="anonyEntity"></param>
        void Insert(AnonymousAccessEntity anonyEntity);
    }
}
