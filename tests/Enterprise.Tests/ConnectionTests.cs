using System;
using System.Data;
using System.IO;
using System.Linq;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Enums;
using Fenbeto.Connection.Helpers.v2;
using Fenbeto.Security.Criptography;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 003 as the library's caller joins it: ConnectionHelperSingleTenant (Fenbeto.Connection.dll.config)
    /// -> FenbetoConnection -> OracleBuilder -> the Oracle stand-in -> the PostgreSQL that .ci/run starts.
    /// </summary>
    public class ConnectionTests
    {
        // Test-only procedure, in the shape of the save procedures: inserts a row and gives its key in "id".
        private const string TestProcedure = @"
create table if not exists connection_test (ct_id serial primary key, ct_name varchar(50) not null);
create or replace function spsaveconnectiontest(ctname varchar) returns table (id integer)
language sql as $$ insert into connection_test (ct_name) values (ctname) returning ct_id; $$;";

        private static IFenbetoConnection Connect()
        {
            var connection = new ConnectionHelperSingleTenant().FenbetoConnection;
            connection.Execute(0, TestProcedure);
            return connection;
        }

        private static ParameterCollection SaveParameters(string name)
        {
            var parameters = new ParameterCollection();
            parameters.Add("@ctName", ParameterDirection.Input, name, DbType.String);
            parameters.Add("id", ParameterDirection.Output, DBNull.Value, DbType.Int32, false);
            return parameters;
        }

        private static long Count(IFenbetoConnection connection, string name)
            => (long)connection.Execute<object>(null, "select count(*) from connection_test where ct_name = '" + name + "'");

        [Fact]
        public void Procedure_WithCursor_FillsADataTable()
        {
            var parameters = new ParameterCollection();
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);
            var connection = new ConnectionHelperSingleTenant().FenbetoConnection;

            connection.Open();
            var result = connection.Execute<DataTable>(null, "p_Application", "spGetCountries", parameters);
            connection.Close();

            var brasil = result.Rows.Cast<DataRow>().Single(row => row["CNT_NAME"].ToString() == "Brasil");
            Assert.Equal("1", brasil["CNT_ID"].ToString());
            Assert.True(result.Rows.Count >= 8);
            Assert.Equal(result.Rows.Count, new FenbetoConnection().Execute<DataTable>(null, "p_Application", "spGetCountries").Rows.Count);
        }

        [Fact]
        public void Procedure_Paged_FillsTheDataSetWithThatPage()
        {
            var all = new ConnectionHelperSingleTenant().FenbetoConnection.Execute<DataTable>(null, "p_Application", "spGetCountries");

            var page = new ConnectionHelperSingleTenant().FenbetoConnection.Execute<DataSet>(null, new Procedure("p_Application", "spGetCountries"), 2, 3);

            var rows = page.Tables["DataSetPaged"].Rows.Cast<DataRow>().Select(row => row["CNT_NAME"]).ToArray();
            Assert.Equal(all.Rows.Cast<DataRow>().Skip(2).Take(2).Select(row => row["CNT_NAME"]).ToArray(), rows);
        }

        [Fact]
        public void Procedure_OutputParameter_ComesBack()
        {
            var connection = Connect();
            var name = "saida " + Guid.NewGuid().ToString("N").Substring(0, 8);

            connection.Execute(0, new Procedure("p_ConnectionTest", "spSaveConnectionTest", SaveParameters(name)));

            var id = (int)connection.OutputParameters["id"].Value;
            Assert.Equal(name, connection.Execute<object>(null, "select ct_name from connection_test where ct_id = " + id));
        }

        [Fact]
        public void Transaction_RolledBack_LeavesNothingBehind()
        {
            var connection = Connect();
            var name = "desfeito " + Guid.NewGuid().ToString("N").Substring(0, 8);

            connection.Open();
            connection.BeginTransaction(IsolationLevel.ReadCommitted);
            connection.Execute(0, "p_ConnectionTest", "spSaveConnectionTest", SaveParameters(name));
            Assert.Equal(1, Count(connection, name));
            connection.RollbackTransaction();
            connection.Close();

            Assert.Equal(0, Count(connection, name));
        }

        [Fact]
        public void GetProcedureParameters_ReadsTheFunctionsInputs()
        {
            var connection = Connect();

            connection.Open();
            var parameters = connection.GetProcedureParameters("p_ConnectionTest", "spSaveConnectionTest").ToList();
            connection.Close();

            Assert.Equal("ctname", parameters.Single().Name);
            Assert.Equal(DbType.String, parameters.Single().DataType);
        }

        [Fact]
        public void Odbc_RunsRawSql()
        {
            var connection = new FenbetoConnection("Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=55432;Database=econtent;Uid=postgres;", DataProvider.Odbc);

            var result = connection.Execute<DataTable>(null, "select cnt_name from country where cnt_id = 1");

            Assert.Equal("Brasil", result.Rows[0][0]);
        }

        [Fact]
        public void Query_WithTwoJoinsAndAnApostropheInAValue_Runs()
        {
            var query = new Query(QueryType.Select);
            var documentType = query.Tables.Add("DOCUMENTTYPE");
            documentType.Fields.Add("DOCTYPE_NAME", "Nome");
            documentType.Joins.Add(JoinType.LeftJoin, "DOCUMENTGROUP", "GROUPDOC_ID", "GROUPDOC_ID");
            documentType.Joins.Add(JoinType.LeftJoin, "COMPANY", "COMP_ID", "COMP_ID");
            query.WhereClauses.Add(OperatorType.None, "DOCUMENTTYPE", "DOCTYPE_NAME", DbType.String, ConditionType.In, new[] { "Contrato", "Termo d'Adesão" }, 0);

            var result = new ConnectionHelperSingleTenant().FenbetoConnection.Execute<DataTable>(null, query);

            Assert.Contains("Contrato", result.Rows.Cast<DataRow>().Select(row => row["Nome"].ToString()));
        }

        [Fact]
        public void Odbc_Reader_OnAClosedConnection_CanBeRead()
        {
            var connection = new FenbetoConnection("Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=55432;Database=econtent;Uid=postgres;", DataProvider.Odbc);

            using (var reader = connection.Execute<IDataReader>(null, "select cnt_name from country where cnt_id = 1"))
            {
                Assert.True(reader.Read());
                Assert.Equal("Brasil", reader.GetString(0));
            }
        }

        [Fact]
        public void SqlServer_MakeScript_OfAQuery()
        {
            var query = new Query(QueryType.Select) { Top = 5 };
            var country = query.Tables.Add("COUNTRY");
            country.Fields.Add("CNT_NAME", "Nome", SortingType.Ascending);
            query.WhereClauses.Add("COUNTRY", "CNT_NAME", DbType.String, ConditionType.Like, "B%", 0);
            query.WhereClauses.Add(OperatorType.Or, "COUNTRY", "CNT_ID", DbType.Int32, ConditionType.In, new[] { "1", "2" }, 0);

            var script = new FenbetoConnection("Server=127.0.0.1;Database=econtent", DataProvider.SqlServer).MakeScript(query);

            Assert.Equal("Select  Top 5 COUNTRY.CNT_NAME As [Nome] From COUNTRY Where ((COUNTRY.CNT_NAME like 'B%') Or (COUNTRY.CNT_ID in (1,2))) Order By COUNTRY.CNT_NAME  ASC ", script);
        }

        [Fact]
        public void ConnectionHelper_DecryptsAnEncryptedConnectionString()
        {
            var folder = ProgramRunner.NewFolder();
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            var plain = "Host=127.0.0.1;Port=55432;Database=econtent;Username=postgres";
            File.WriteAllText(Path.Combine(folder, "Fenbeto.Connection.dll.config"), "<configuration><connectionStrings>" +
                "<add name=\"econtent\" default=\"true\" providerName=\"oracle\" connectionString=\"" + new TripleDESText("chave").Encrypt(plain) + "\" />" +
                "</connectionStrings></configuration>");
            File.WriteAllText(Path.Combine(folder, "host.config"),
                "<configuration><appSettings><add key=\"CriptografyKey\" value=\"chave\" /></appSettings></configuration>");
            var domain = AppDomain.CreateDomain("encrypted", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = Path.Combine(folder, "host.config") });

            try
            {
                domain.DoCallBack(ReadConfiguredConnection);

                Assert.Equal(plain, domain.GetData("connectionString"));
                Assert.Equal("econtent", domain.GetData("database"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void ReadConfiguredConnection()
        {
            var helper = new ConnectionHelperSingleTenant();
            AppDomain.CurrentDomain.SetData("connectionString", helper.ConnectionString);
            AppDomain.CurrentDomain.SetData("database", helper.FenbetoConnection.Execute<object>(null, "select current_database()"));
        }
    }
}
