// Example: the ECM library wired as its caller wires it (ConnectionHelperSingleTenant -> 013 DataAccess -> Biz),
// running one job against the database that Fenbeto.Connection.dll.config names.
// Usage: Fenbeto.Econtent.Example.exe [applicationId]
using System;
using Fenbeto.Connection.Helpers.v2;
using Fenbeto.Econtent.Ecm.Library;
using Fenbeto.Econtent.Ecm.Library.Process.Business;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;

namespace Fenbeto.Econtent.Example
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int applicationId = args.Length > 0 ? int.Parse(args[0]) : 1;

            var connection = new ConnectionHelperSingleTenant();
            var logBiz = new ProcessConfigurationLogBiz(new ProcessConfigurationLogDataAccess(connection));
            var processBiz = new ProcessBiz(new ProcessDataAccess(connection, logBiz));
            var eventBiz = new EventBiz(new EventDataAccess(connection));

            // Um processo de importação novo, com a fila de entrada e o roteamento de sucesso.
            var importEvent = eventBiz.GetByName(new EventEntity(), "Import", null);
            int id = processBiz.Save(null, "Importação " + DateTime.Now.ToString("HHmmss"), "Importar", "Exemplo", 1, true, 1,
                applicationId, importEvent.Id, "admin", null, null, 1);
            processBiz.Save(id, "process", null, null, 10, 20, 30);
            processBiz.Save(id, "sucess", null, null, 11, 21, 31);

            Console.WriteLine("Processos da aplicação " + applicationId + ":");
            foreach (ProcessDetailsEntity process in processBiz.GetByApplication(new ProcessCollection(), applicationId, null, null, ResultType.Detailed))
                Console.WriteLine("  {0} {1} (evento {2}, ativo {3}, fila {4} -> {5})", process.Id, process.Name, process.EventName,
                    process.Active, process.QueueId, process.NextQueueId);

            var log = logBiz.Get(id);
            Console.WriteLine("Log de configuração do processo {0}: {1:yyyy-MM-dd HH:mm:ss}, ativo {2}", log.ProcessId, log.InsertDate, log.Active);
        }
    }
}
