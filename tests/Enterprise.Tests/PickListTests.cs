using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fenbeto.Connection.Helpers.v2;
using Fenbeto.Econtent.Ecm.Library;
using Fenbeto.Econtent.Ecm.Library.PickList.Business;
using Fenbeto.Econtent.Ecm.Library.PickList.DataAccess;
using Fenbeto.Econtent.Ecm.Library.PickList.Entities;
using Fenbeto.Econtent.Ecm.Library.PickList.Enumerators;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 012 PickList as its caller wires it: PickListBiz(PickListDataAccess, PickListAutoFilterBiz) on
    /// ConnectionHelperSingleTenant -> the Oracle stand-in -> the PostgreSQL that .ci/run starts (database/p_PickList*.sql).
    /// </summary>
    public class PickListTests
    {
        private const string Npgsql = "Host=127.0.0.1;Port=55432;Database=econtent;Username=postgres";
        private const string Odbc = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=55432;Database=econtent;Uid=postgres;";

        // The picklist's own data: a table the test makes in the database the picklist points at.
        private const string Cities = @"
create table if not exists pl_cidade (cid_id integer primary key, cid_nome varchar(50), cid_uf char(2));
insert into pl_cidade values (1, 'Curitiba', 'PR'), (2, 'Campinas', 'SP'), (3, 'Santos', 'SP'), (4, 'Londrina', 'PR')
on conflict do nothing;";

        private static readonly ConnectionHelperSingleTenant Helper = new ConnectionHelperSingleTenant();

        private static PickListBiz NewBiz()
            => new PickListBiz(new PickListDataAccess(Helper), new PickListAutoFilterBiz(new PickListAutoFilterDataAccess(Helper)));

        private static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        private static int SaveCities(PickListBiz biz, string name, DatabaseTypes databaseType, string connectionString, PicklistType type)
            => biz.Save(0, name, name.Replace(" ", "_"), "Cidades do teste", null, connectionString, databaseType,
                "select cid_id, cid_nome, cid_uf from pl_cidade order by cid_nome", null, false, true,
                SelectTypes.SelectString, ModalTypes.grid, "cid_id", "cid_nome", "postgres", null, (int)type);

        [Fact]
        public void Save_ListGet_ActivateDeactivate()
        {
            var biz = NewBiz();
            var name = Unique("Cidades");
            int id = SaveCities(biz, name, DatabaseTypes.Oracle, Npgsql, PicklistType.Advanced);

            var simple = biz.Get(new PickListEntity(), id);
            Assert.Equal(name, simple.Name);
            Assert.Equal("cid_nome", simple.FieldNameDisplay);
            Assert.Equal(ModalTypes.grid, simple.ModalType);
            Assert.True(simple.MultiSelection && simple.Active);

            var details = biz.Get(new PickListDetailsEntity(), id);
            Assert.Equal("Cidades do teste", details.Details);
            Assert.True(details.InsertDate > DateTime.Now.AddHours(-1));

            int count;
            var list = biz.Get(new PickListCollection(), null, name, null, null, null, null, null, 1, 10, out count, "PICK_NAME", "ASC", ResultType.Detailed, true);
            Assert.Equal(1, count);
            Assert.Equal(id, Assert.IsType<PickListDetailsEntity>(list.Single()).Id);
            SaveCities(biz, Unique("Outra"), DatabaseTypes.Oracle, Npgsql, PicklistType.Advanced);
            var table = biz.Get(new DataTable(), null, name, null, null, null, null, null, 1, 10, out count, "PICK_NAME", "ASC", ResultType.Basic, true);
            Assert.Equal(new[] { id }, table.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["PICK_ID"])));

            biz.ActiveDeactive(id, false);
            Assert.False(biz.Get(new PickListEntity(), id).Active);
            Assert.Empty(biz.Get(new PickListCollection(), null, name, null, null, null, null, null, null, null, out count, null, null, ResultType.Basic, true));
            Assert.Single(biz.Get(new PickListCollection(), null, name, null, null, null, null, null, null, null, out count, null, null, ResultType.Basic, false));

            biz.ActiveDeactive(id, true);
            Assert.True(biz.Get(new PickListEntity(), id).Active);
        }

        [Fact]
        public void Settings_AndAutoFilters()
        {
            var biz = NewBiz();
            var autoFilterBiz = new PickListAutoFilterBiz(new PickListAutoFilterDataAccess(Helper));
            int id = SaveCities(biz, Unique("Ajustes"), DatabaseTypes.MySql, Odbc, PicklistType.Advanced);

            var settings = biz.Get(new PickListSettingsEntity(), id);
            Assert.Equal(Odbc, settings.ConnectionString);
            Assert.Equal(DatabaseTypes.MySql, settings.DataBaseType);
            Assert.Equal(SelectTypes.SelectString, settings.SelectType);
            Assert.StartsWith("select cid_id", settings.SelectCommand);
            Assert.False(settings.ConvergeConnection);

            var filters = new PickListAutoFilterCollection { new PickListAutoFilterEntity(id, "USER_LOGIN", "cid_uf"), new PickListAutoFilterEntity(id, "APP_ID", "cid_id") };
            autoFilterBiz.Save(id, filters, "tester");
            autoFilterBiz.Save(id, new PickListAutoFilterCollection { filters[0] }, "tester");
            var saved = autoFilterBiz.Get(new PickListAutoFilterCollection(), id);
            Assert.Equal("USER_LOGIN=cid_uf", string.Join(";", saved.Select(f => f.FieldName + "=" + f.DataName)));
        }

        [Fact]
        public void SimplePickList_SettingsAreOverwrittenByItsItemList()
        {
            var biz = NewBiz();
            int id = SaveCities(biz, Unique("Simples"), DatabaseTypes.Oracle, Npgsql, PicklistType.Simple);

            var settings = biz.Get(new PickListSettingsEntity(), id);
            Assert.Equal("Nome", settings.FieldNameDisplay);
            Assert.Equal(ModalTypes.list, settings.ModalType);
            Assert.True(settings.ConvergeConnection);
            Assert.Contains("FROM PICKLISTITEMS WHERE PICK_ID = " + id, settings.SelectCommand);

            var asSaved = biz.Get(new PickListSettingsEntity(), id, false);
            Assert.Equal("cid_nome", asSaved.FieldNameDisplay);
        }

        [Theory]
        [InlineData(DatabaseTypes.Oracle, Npgsql)]
        [InlineData(DatabaseTypes.MySql, Odbc)]
        public void Execute_GeneratedSelect_WithQueryFilters(DatabaseTypes databaseType, string connectionString)
        {
            Helper.FenbetoConnection.Execute(0, Cities);
            var biz = NewBiz();
            var settings = biz.Get(new PickListSettingsEntity(), SaveCities(biz, Unique("Executa"), databaseType, connectionString, PicklistType.Advanced));
            var fields = new PickListQueryFieldCollection
            {
                new PickListQueryFieldEntity { Name = "cid_uf", OperatorType = "=", Union = UnionTypes.And, Order = 1, SortType = SortTypes.Desc },
                new PickListQueryFieldEntity { Name = "cid_nome", OperatorType = "like", Union = UnionTypes.And, Order = 2, SortType = SortTypes.Asc }
            };
            var values = new Dictionary<string, string> { { "cid_uf", "PR" }, { "cid_nome", "%a" } };

            var result = biz.Execute(settings, null, fields, values, new Dictionary<string, DbType>(), 1, 1, "tester");

            Assert.Equal(new[] { "Curitiba", "Londrina" }, result.Rows.Cast<DataRow>().Select(r => r["cid_nome"].ToString()).ToArray());
        }

        [Theory]
        [InlineData(DatabaseTypes.Oracle, Npgsql)]
        [InlineData(DatabaseTypes.MySql, Odbc)]
        public void ExecuteQuery_InjectsTheAutoFilters(DatabaseTypes databaseType, string connectionString)
        {
            Helper.FenbetoConnection.Execute(0, Cities);
            var filters = new[] { new PickListAutoFilterEntityExec { DataName = "cid_uf", Type = DbType.String, Value = "SP" } };

            var withWhere = NewBiz().ExecuteQuery(connectionString, databaseType, "select cid_nome from pl_cidade where cid_id > 2 order by cid_nome", false, filters);
            var withoutWhere = NewBiz().ExecuteQuery(connectionString, databaseType, "select cid_nome from pl_cidade order by cid_nome", false, filters);

            Assert.Equal(new[] { "Santos" }, withWhere.Rows.Cast<DataRow>().Select(r => r["cid_nome"].ToString()).ToArray());
            Assert.Equal(new[] { "Campinas", "Santos" }, withoutWhere.Rows.Cast<DataRow>().Select(r => r["cid_nome"].ToString()).ToArray());
        }

        [Fact]
        public void Execute_PackageProcedure_WithItsAutoFilters()
        {
            Helper.FenbetoConnection.Execute(0, Cities + @"
create or replace function public.spgetcidades(appid integer, uf varchar default null)
returns table (cid_id integer, cid_nome varchar) language sql as $$
    select c.cid_id, c.cid_nome from pl_cidade c where c.cid_id >= appid and (uf is null or c.cid_uf = uf) order by c.cid_nome $$;");
            var biz = NewBiz();
            int id = biz.Save(0, Unique("Procedure"), "proc", null, null, Npgsql, DatabaseTypes.Oracle, "spGetCidades", "public", false, false,
                SelectTypes.Command, ModalTypes.grid, "cid_id", "cid_nome", null, null, (int)PicklistType.Advanced);
            new PickListAutoFilterBiz(new PickListAutoFilterDataAccess(Helper)).Save(id, new PickListAutoFilterCollection
                { new PickListAutoFilterEntity(id, "APP_ID", "appid"), new PickListAutoFilterEntity(id, "((UF))", "uf") }, "tester");

            var result = biz.Execute(biz.Get(new PickListSettingsEntity(), id), null, null, null,
                new Dictionary<string, DbType> { { "APP_ID", DbType.Int32 } }, 2, 1, "tester");

            Assert.Equal(new[] { "Campinas", "Londrina", "Santos" }, result.Rows.Cast<DataRow>().Select(r => r["cid_nome"].ToString()).ToArray());
            Assert.Equal((int)DbType.String, biz.GetProcedureParameters(Npgsql, DatabaseTypes.Oracle, "public", "spGetCidades", false)["uf"]);
        }

        [Fact]
        public void ExecuteQuery_RefusesAQueryWithAnInvalidTerm()
        {
            var error = Assert.ThrowsAny<Exception>(() => NewBiz().ExecuteQuery(Npgsql, DatabaseTypes.Oracle, "select 1; drop table pl_cidade", false, null));
            Assert.Contains("drop", error.Message);
        }

        [Fact]
        public void AdvancedQueries_AndTheirFields_SavedAndReadBack()
        {
            var biz = NewBiz();
            int pickId = SaveCities(biz, Unique("Consultas"), DatabaseTypes.Oracle, Npgsql, PicklistType.Advanced);
            var queryBiz = new PickListQueryBiz(new PickListQueryDataAccess(Helper));
            var fieldBiz = new PickListQueryFieldBiz(new PickListQueryFieldDataAccess(Helper));

            int queryId = queryBiz.Save(0, pickId, "Por UF", "por_uf", "Cidades por UF");
            Assert.Equal(queryId, queryBiz.Save(queryId, pickId, "Por UF", "por_uf", "Cidades por estado"));
            fieldBiz.Save(new PickListQueryFieldCollection
            {
                new PickListQueryFieldEntity { PickListQueryId = queryId, Name = "cid_uf", OperatorType = "=", CriteriaType = CriteriaTypes.Variável,
                    SortType = SortTypes.Desc, Union = UnionTypes.And, Mask = "AA", Required = true, Visible = true, Order = 1 },
                new PickListQueryFieldEntity { PickListQueryId = queryId, Name = "cid_nome", OperatorType = "like", CriteriaType = CriteriaTypes.Constante,
                    Criteria = "C%", SortType = SortTypes.None, Union = UnionTypes.None, Order = 2 }
            });

            var queries = queryBiz.GetByPickList(new PickListQueryCollection(), pickId, ResultType.Detailed);
            var query = Assert.IsType<PickListQueryDetailsEntity>(queries.Single());
            Assert.Equal("Cidades por estado", query.Details);
            Assert.Equal("por_uf", queryBiz.Get(new PickListQueryEntity(), queryId).Alias);

            var fields = fieldBiz.GetByPickListQuery(new PickListQueryFieldCollection(), queryId);
            Assert.Equal("cid_uf =;cid_nome like", string.Join(";", fields.Select(f => f.Name + " " + f.OperatorType)));
            Assert.Equal(CriteriaTypes.Variável, fields[0].CriteriaType);
            Assert.True(fields[0].Required && fields[0].Visible && !fields[1].Required);
            Assert.Equal("C%", fields[1].Criteria);
            Assert.Contains(fieldBiz.Get(new PickListQueryFieldCollection(), "cid_nome"), f => f.PickListQueryId == queryId);

            queryBiz.Delete(queryId);
            Assert.Empty(queryBiz.GetByPickList(new PickListQueryCollection(), pickId, ResultType.Simple));
            Assert.Empty(fieldBiz.GetByPickListQuery(new PickListQueryFieldCollection(), queryId));
        }
    }
}
