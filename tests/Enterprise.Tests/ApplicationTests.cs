using System;
using System.IO;
using Fenbeto.Connection.Helpers.v2;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 007 as its caller joins it: ApplicationBiz on ApplicationDataAccess (ConnectionHelperSingleTenant, the PostgreSQL
    /// that .ci/run starts) and 011's FileStorageBiz.
    /// </summary>
    public class ApplicationTests
    {
        private static readonly ConnectionHelperSingleTenant Connection = new ConnectionHelperSingleTenant();
        private static readonly ApplicationBiz ApplicationBiz = new ApplicationBiz(new ApplicationDataAccess(Connection), null, null, null, new FileStorageBiz(), null);

        [Fact]
        public void ExecuteScript_RunsEachPartBetweenGoMarks_AndRefusesAMissingFile()
        {
            var table = "app_script_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var script = Path.Combine(ProgramRunner.NewFolder(), "script.sql");
            File.WriteAllText(script, $"create table {table} (n int);\r\nGO --\r\ninsert into {table} values (3);\r\ninsert into {table} values (4);\r\nGO --\r\nupdate {table} set n = n * 10;\r\nGO --\r\n");

            ApplicationBiz.ExecuteScript(script);

            Assert.Equal(70L, Convert.ToInt64(Connection.FenbetoConnection.Execute<object>(null, $"select sum(n) from {table}")));
            Connection.FenbetoConnection.Execute<int>(0, $"drop table {table}");
            var missing = Assert.Throws<FenbetoCustomException>(() => ApplicationBiz.ExecuteScript(script + ".none"));
            Assert.Equal("Arquivo de script script.sql.none não encontrado!", missing.Message);
        }

        [Fact]
        public void ApplyConfiguration_UnzipsThePackage_CopiesPicklistXmlsAndTheChosenApplications()
        {
            var folder = ProgramRunner.NewFolder();
            var source = Directory.CreateDirectory(Path.Combine(folder, "source")).FullName;
            Directory.CreateDirectory(Path.Combine(source, "Picklist", "XML"));
            File.WriteAllText(Path.Combine(source, "Picklist", "XML", "clientes.xml"), "<picklist/>");
            foreach (var app in new[] { "APP1", "APP2" })
            {
                Directory.CreateDirectory(Path.Combine(source, "Application", app, "Forms"));
                File.WriteAllText(Path.Combine(source, "Application", app, "Forms", "index.xml"), "<form>" + app + "</form>");
            }
            var package = Path.Combine(folder, "pacote.zip");
            new FastZip().CreateZip(package, source, true, null);
            var content = Path.Combine(folder, "content");
            Directory.CreateDirectory(Path.Combine(content, "Picklist", "XML"));

            ApplicationBiz.ApplyConfiguration("APP1", package, content);

            Assert.Equal("<picklist/>", File.ReadAllText(Path.Combine(content, "Picklist", "XML", "clientes.xml")));
            Assert.Equal("<form>APP1</form>", File.ReadAllText(Path.Combine(content, "Application", "APP1", "Forms", "index.xml")));
            Assert.False(Directory.Exists(Path.Combine(content, "Application", "APP2")));
        }

        [Fact]
        public void ApplyConfiguration_PackageOfPicklistsOnly_CopiesThem()
        {
            var folder = ProgramRunner.NewFolder();
            var source = Directory.CreateDirectory(Path.Combine(folder, "source", "Picklist", "XML")).FullName;
            File.WriteAllText(Path.Combine(source, "uf.xml"), "<picklist/>");
            var package = Path.Combine(folder, "picklists.zip");
            new FastZip().CreateZip(package, Path.Combine(folder, "source"), true, null);
            var content = Directory.CreateDirectory(Path.Combine(folder, "content", "Picklist", "XML")).FullName;

            ApplicationBiz.ApplyConfiguration(null, package, Path.Combine(folder, "content"));

            Assert.True(File.Exists(Path.Combine(content, "uf.xml")));
        }
    }
}
