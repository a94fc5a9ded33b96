using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenbeto.CustomException;
using Xunit;

namespace Enterprise.Tests
{
    public class CustomExceptionTests
    {
        private static Exception Thrown()
        {
            try { throw new InvalidOperationException("falha"); }
            catch (Exception ex) { return ex; }
        }

        [Fact]
        public void DailyLog_CountsTheSameStackTraceInOneEntry()
        {
            var folder = ProgramRunner.NewFolder();
            var inner = Thrown();

            new FenbetoCustomException("erro", inner, "Log", folder, "Daily", "0", "0");
            var again = new FenbetoCustomException("erro", inner, "Log", folder, "Daily", "0", "0");

            Assert.True(again.RegisteredLog);
            var log = XElement.Load(Directory.GetFiles(folder).Single()).Elements("log").Single();
            Assert.Equal("falha", log.Element("message").Value);
            Assert.Equal("2", log.Element("stackTrace").Attribute("Count").Value);
        }

        [Fact]
        public void DailyLog_WithinTheCycle_DoesNotLogTheSameStackTraceAgain()
        {
            var folder = ProgramRunner.NewFolder();
            var inner = Thrown();

            new FenbetoCustomException("erro", inner, "Log", folder, "Daily", "0", "3600");
            var again = new FenbetoCustomException("erro", inner, "Log", folder, "Daily", "0", "3600");

            Assert.False(again.RegisteredLog);
            var log = XElement.Load(Directory.GetFiles(folder).Single()).Elements("log").Single();
            Assert.Equal("1", log.Element("stackTrace").Attribute("Count").Value);
        }

        [Fact]
        public void DailyLog_OfAnExceptionNeverThrown_AndOfNone()
        {
            var folder = ProgramRunner.NewFolder();

            var logged = new FenbetoCustomException("erro", new InvalidOperationException("nunca lançada"), "Log", folder, "Daily", "0", "0");
            var none = new FenbetoCustomException("erro", null, "Log", folder, "Daily", "0", "0");

            Assert.True(logged.RegisteredLog);
            Assert.False(none.RegisteredLog);
            var log = XElement.Load(Directory.GetFiles(folder).Single()).Elements("log").Single();
            Assert.Equal("nunca lançada", log.Element("message").Value);
        }

        [Fact]
        public void SettingsReadingConstructor_LogsWhereItsConfigurationSays()
        {
            var logged = new FenbetoCustomException("erro", "mensagem", "informação", Thrown());

            var log = XElement.Load(Path.Combine(logged.PathLog, logged.FileLogName)).Elements("log").Last();
            Assert.Equal("falha", log.Element("message").Value);
        }

        [Fact]
        public void PerCodeLog_WritesOneFilePerLogCode_InTheYearMonthDayStructure()
        {
            var folder = ProgramRunner.NewFolder();

            var logged = new FenbetoCustomException("erro", Thrown(), "Log", folder, "PerCode", "1", "0");

            Assert.True(logged.RegisteredLog);
            var today = DateTime.Now;
            var file = Directory.GetFiles(Path.Combine(folder, today.Year.ToString(), today.Month.ToString(), today.Day.ToString())).Single();
            Assert.EndsWith("_" + logged.LogCode + ".xml", file);
        }
    }
}
