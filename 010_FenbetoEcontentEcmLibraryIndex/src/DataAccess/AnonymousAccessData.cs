/*
 * Wraps three stored procedures for anonymous access records. One inserts a record built from an
 * AnonymousAccessEntity, one reads records by token, and one reads the latest records for an
 * application and a set of index ids. Each method fills a ParameterCollection, opens the
 * FenbetoConnection taken from the inherited ConnectionHelper, runs the procedure with the
 * "p_Index" argument, and closes the connection. Nothing is kept between calls except the helper
 * passed to the constructor.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    public class AnonymousAccessData : BaseDataAccess, IAnonymousAccessData
    {
        public AnonymousAccessData(IConnectionHelper connectionHelper)
                : base(connectionHelper)
        {
        }

        /// <summary>
        /// Maps each entity property to a same-named input parameter; expiresDate is the only one
        /// added with true as the last argument.
        /// </summary>
        public void Insert(AnonymousAccessEntity anonyEntity)
        {
            int result = 0;

            ParameterCollection ParameterCollection = new ParameterCollection();
            ParameterCollection.Add("token", ParameterDirection.Input, anonyEntity.Token, DbType.String, false);
            ParameterCollection.Add("key", ParameterDirection.Input, anonyEntity.Key, DbType.Guid, false);
            ParameterCollection.Add("appId", ParameterDirection.Input, anonyEntity.AppId, DbType.Int32, false);
            ParameterCollection.Add("appCode", ParameterDirection.Input, anonyEntity.AppCode, DbType.String, false);
            ParameterCollection.Add("indexId", ParameterDirection.Input, anonyEntity.IndexId, DbType.Int64, false);
            ParameterCollection.Add("fileId", ParameterDirection.Input, anonyEntity.FileId, DbType.Int64, false);
            ParameterCollection.Add("fileOrder", ParameterDirection.Input, anonyEntity.FileOrder, DbType.Int32, false);
            ParameterCollection.Add("expiresDate", ParameterDirection.Input, anonyEntity.ExpiresDate, DbType.DateTime, true);
            ParameterCollection.Add("insertDate", ParameterDirection.Input, anonyEntity.InsertDate, DbType.DateTime, false);
            ParameterCollection.Add("userId", ParameterDirection.Input, anonyEntity.UserId, DbType.Int32, false);

            // Open comes before Execute and Close comes after it; all three methods use the
            // helper's connection in this same sequence.
            var fenbetoCnn = this.ConnectionHelper.FenbetoConnection;
            fenbetoCnn.Open();
            fenbetoCnn.Execute<int>(result, "p_Index", "spInsertAnonymousAccess", ParameterCollection);
            fenbetoCnn.Close();
            
        }

        public DataTable Get(string token)
        {
            DataTable dtTable = null;
            ParameterCollection ParameterCollection = new ParameterCollection();
            ParameterCollection.Add("token", ParameterDirection.Input, token, DbType.String, false);

            var fenbetoCnn = this.ConnectionHelper.FenbetoConnection;
            fenbetoCnn.Open();
            // The null dtTable goes in as Execute's first argument and is replaced by the table
            // the call returns.
            dtTable = fenbetoCnn.Execute<DataTable>(dtTable, "p_Index", "spGetAnonymousAccess", ParameterCollection);
            fenbetoCnn.Close();

            return dtTable;
        }

        /// <summary>
        /// indexIds is sent as a single String parameter, so several ids travel in one value rather
        /// than as a list.
        /// </summary>
        public DataTable GetLastByIndexid(int appId, string indexIds)
        {
            DataTable dtTable = null;
            ParameterCollection ParameterCollection = new ParameterCollection();
            ParameterCollection.Add("appId", ParameterDirection.Input, appId, DbType.Int32, false);
            ParameterCollection.Add("indexIds", ParameterDirection.Input, indexIds, DbType.String, false);

            var fenbetoCnn = this.ConnectionHelper.FenbetoConnection;
            fenbetoCnn.Open();
            dtTable = fenbetoCnn.Execute<DataTable>(dtTable, "p_Index", "spGetLastAnonymousAccessByIndexId", ParameterCollection);
            fenbetoCnn.Close();

            return dtTable;
        }
    }

}
