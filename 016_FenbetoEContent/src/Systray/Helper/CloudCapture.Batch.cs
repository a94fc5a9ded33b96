using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Fenbeto.Econtent.Ecm.Library.Capture.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.EContent.CloudCapture.Helper;
using Fenbeto.EContent.Systray.Entities;
using Newtonsoft.Json;
using SolraFen;

namespace Fenbeto.EContent.Systray.Helper
{
    public partial class CloudCapture
    {
        // Grava o XML de restauração de cada lote aberto por capa (limites de documentos e arquivos lidos da capa)
        public Task<string> ReallocateBatchCoverFiles(string server, int appId, string appCode, string appAlias, int userId, string userName) => Task.Run(() =>
        {
            Capture.ReallocateCoverFiles(NotEndedInfoHelper.GetXmlRestore(string.Empty, "batch", server, appId, appCode, appAlias, userId, userName, 0, string.Empty, 0));
            return Success();
        });

        /// <summary>
        /// Encerra os documentos dos lotes (um a cada quebra, no máximo limitDocByLoop por chamada), como o RestructureHelper.EndBatch:
        /// o log em Log/EndDocument lista sempre o que falta encerrar, para o RestructureHelper refazer um encerramento interrompido
        /// </summary>
        public string EndDocumentBach(string identifiers, string documentList, string userLogon, int userId, int appId, string appCode, string appAlias, string source, bool exist, string mode, int docPerFile, string fields, string serverUpload, int bytesPerPacket, int uploadThreads, int errorAttempt, string serverUploadBackup, string batchesPriority, string serverAddress, string batchToRemove, int actionCover, int limitDocByLoop, string fileLog)
        {
            var documents = JsonConvert.DeserializeObject<List<EndDocumentEntity>>(Query(nameof(documentList))) ?? new List<EndDocumentEntity>();
            var userFields = DocumentHelper.GetFieldData(Query(nameof(fields)));
            var protocols = new List<string>();
            int limit = limitDocByLoop > 0 ? limitDocByLoop : int.MaxValue;
            foreach (var identifier in Split(identifiers))
            {
                string log = Path.Combine(Capture.PathToSaveTemporarily.Replace("TempCapture", Path.Combine("Log", "EndDocument")), identifier + "_" + fileLog + ".txt");
                Directory.CreateDirectory(Path.GetDirectoryName(log));
                var batchCover = new IndexFieldDataCollection();
                var batchProtocols = new List<string>();
                var indIds = new List<long>();
                var coverIds = new List<long>();
                var sizes = new List<long>();
                Action writeLog = () => File.WriteAllText(log, JsonConvert.SerializeObject(new EndProcessLogEntity
                {
                    Document = documents,
                    Content = Capture.GetFileByIdentifier(identifier).Select(f => new EndFileEntity { DocumentId = f.DocumentId, MainBarcode = f.MainBarcode, BreakByBarcode = f.BreakByBarcode, CoverBatchId = f.CoverBatchId,
                        CoverDocucmentId = f.CoverDocucmentId, NotTreatedImage = f.NotTreatedImage, FullPath = f.FullPath, XmlBarcode = f.XmlBarcode }).ToList()
                }));
                writeLog();
                foreach (var files in Breaks(Capture.GetFileByIdentifier(identifier)))
                {
                    if (limit-- <= 0) break;

                    // Campos: regra do código de barras, capa do documento, capa do lote e os do usuário
                    string barcode = files.Select(f => f.BreakByBarcode).FirstOrDefault(b => !string.IsNullOrEmpty(b));
                    var document = documents.FirstOrDefault(d => !d.IsUsed && string.Equals(d.Barcode, barcode, StringComparison.CurrentCultureIgnoreCase));
                    if (document != null) document.IsUsed = true;
                    var fieldData = string.IsNullOrEmpty(barcode) ? new IndexFieldDataCollection() : Capture.GetFieldsByRule(barcode);
                    if (!string.IsNullOrEmpty(barcode)) Merge(fieldData, new[] { new IndexFieldDataEntity("IND_BARCODE", barcode) });
                    var covers = files.Where(f => f.CoverBatchId != null || f.CoverDocucmentId != null).ToList();
                    foreach (var cover in covers)
                    {
                        long coverId = (cover.CoverDocucmentId ?? cover.CoverBatchId).Value;
                        var coverFields = JsonConvert.DeserializeObject<IndexFieldDataCollection>(Fenbeto.EContent.Integration.Helper.DesktopIntegrationServiceHelper.GetSerializeCoverField(serverAddress, coverId, appId, appCode, userId));
                        if (cover.CoverDocucmentId != null) Merge(fieldData, coverFields); else batchCover = coverFields;
                        coverIds.Add(coverId);
                    }
                    Merge(fieldData, batchCover.Where(f => !string.IsNullOrEmpty(f.Value)));
                    Merge(fieldData, userFields);

                    // actionCover 2: a capa vai ao fim do documento; 3: a capa não é enviada
                    var ids = files.Except(actionCover == 2 || actionCover == 3 ? covers : new List<AcquiredFileEntity>()).Concat(actionCover == 2 ? covers : new List<AcquiredFileEntity>()).Select(f => f.ID.ToString()).ToList();
                    long? indexId = document == null ? (long?)null : Convert.ToInt64(document.IndexId);
                    batchProtocols.AddRange(DocumentHelper.EndDocument(identifier, fieldData, Capture.GetFileByFileIdList(ids), serverUpload, userLogon, userId, exist, appId, appCode, appAlias, indexId, source, mode, docPerFile,
                        false, serverUploadBackup, bytesPerPacket, uploadThreads, errorAttempt, Capture.GetXmlBarcodeByFileIdList(ids), Split(batchesPriority).Contains(identifier)));
                    if (indexId.HasValue) indIds.Add(indexId.Value);
                    sizes.Add(files.Sum(f => f.Size));
                    Capture.DeleteFiles(files.Select(f => f.ID.ToString()).ToList());
                    writeLog();
                }

                protocols.AddRange(batchProtocols);
                SaveLogEndBatch(serverAddress, batchProtocols, indIds, coverIds, identifier, appId, sizes, serverUpload, userLogon, appCode);
                if (Capture.GetFileByIdentifier(identifier).Count == 0)
                {
                    // Lote encerrado: sai o log e o lock, e a pasta (só com o XML de restauração)
                    File.Delete(log);
                    File.Delete(Path.Combine(Capture.PathToSaveTemporarily, identifier, "lock.oqtecm"));
                    Capture.VerifyToCleanAfterEndBatch(identifier);
                }
            }

            foreach (var batch in Split(batchToRemove)) Capture.DeleteFilesFromDocument(batch);
            return JsonConvert.SerializeObject(new { status = "success", protocols, remaining = Split(identifiers).Sum(i => Capture.GetFileByIdentifier(i).Count) });
        }

        // Renomeia o lote (pasta e arquivos) e grava o novo identificador e os limites no seu XML de restauração
        public string EditBatch(string sourceIdentifier, string newIdentifier, string documentLimit, string fileKindLimit, string fileLimit)
        {
            string rename = string.IsNullOrEmpty(newIdentifier) || string.Equals(newIdentifier, sourceIdentifier) ? null : newIdentifier;
            if (rename != null && Capture.ReplaceIdentifierDocument(sourceIdentifier, rename) == "directoryexist") return "directoryexist";
            NotEndedInfoHelper.ReplaceIdentifier(Capture.PathToSaveTemporarily, sourceIdentifier, rename, Number(documentLimit), fileKindLimit, Number(fileLimit));
            return Success();
        }

        // Recarrega do disco os lotes não finalizados (sem o XML de restauração e o lock) no lugar dos arquivos em memória
        public string RestoreByIdentifiers(string identifiers, int breakByFileQuantity)
        {
            Capture.CleanFilesList();
            var restored = new List<object>();
            foreach (var identifier in Split(identifiers))
            {
                var info = NotEndedInfoHelper.RestoreIdentifiers(identifier, Capture.PathToSaveTemporarily);
                if (info == null) continue;
                string folder = Path.Combine(Capture.PathToSaveTemporarily, identifier);
                foreach (var file in Directory.GetFiles(folder).Where(f => f != Path.Combine(folder, identifier + ".xml") && Path.GetFileName(f) != "lock.oqtecm").OrderBy(f => f, StringComparer.Ordinal))
                    Capture.AddFileRestored(identifier, file);
                restored.Add(new { Info = info, CountBreakFile = Capture.GetInitialCountBreakFile(identifier, breakByFileQuantity) });
            }
            return JsonConvert.SerializeObject(restored);
        }

        // Grava o lock (LockEntity) de cada identificador com os dados do encerramento: o RestructureHelper refaz com ele um encerramento interrompido
        public string LockIdentifier(string identifierList, int appId, string appCode, string appAlias, string userLogon, long userId, long userAssumeId, int documentTypeId, int pendencyId, int queueId, int situationId, string fields, string xmlRules, long docPerFile, string actionCover, string source, bool exist, string mode, string serverAddress, string serverUpload, int bytesPerPacket, int uploadThreads, string serverUploadBackup, bool isBatch)
        {
            foreach (var identifier in Split(identifierList))
            {
                string folder = Directory.CreateDirectory(Path.Combine(Capture.PathToSaveTemporarily, identifier)).FullName;
                File.WriteAllText(Path.Combine(folder, "lock.oqtecm"), JsonConvert.SerializeObject(new LockEntity
                {
                    Identifier = identifier, Rules = Query(nameof(xmlRules)), ServerAddress = serverAddress, ServerUpload = serverUpload, UserLogon = userLogon, AppCode = appCode, AppAlias = appAlias,
                    Source = source, Mode = mode, ServerUploadBackup = serverUploadBackup, Exist = exist, IsBatch = isBatch, DocumentTypeId = documentTypeId, PendencyId = pendencyId, QueueId = queueId,
                    SituationId = situationId, DocPerFile = (int)docPerFile, AppId = appId, UserId = (int)userId, UserAssumeId = (int)userAssumeId, BytesPerPacket = bytesPerPacket,
                    UploadThreads = uploadThreads, ActionCover = Number(actionCover) ?? 0, Field = Query(nameof(fields)), Date = DateTime.Now
                }));
            }
            return Success();
        }

        private static int? Number(string value) => int.TryParse(value, out int number) ? number : (int?)null;

        // Um documento a cada quebra (código de barras); as páginas antes da primeira quebra vão com ela
        private static List<List<AcquiredFileEntity>> Breaks(IEnumerable<AcquiredFileEntity> files)
        {
            var documents = new List<List<AcquiredFileEntity>>();
            foreach (var file in files)
            {
                if (documents.Count == 0 || (!string.IsNullOrEmpty(file.BreakByBarcode) && documents.Last().Any(f => !string.IsNullOrEmpty(f.BreakByBarcode))))
                    documents.Add(new List<AcquiredFileEntity>());
                documents.Last().Add(file);
            }
            return documents;
        }

        // Acrescenta os campos ainda ausentes
        private static void Merge(IndexFieldDataCollection fieldData, IEnumerable<IndexFieldDataEntity> fields)
        {
            foreach (var field in fields.Where(f => !fieldData.Any(x => x.Name == f.Name)).ToList())
                fieldData.Add(new IndexFieldDataEntity(field.Name, field.Value, field.Display));
        }

        // Log do lote encerrado no servidor (DesktopIntegration), como o RestructureHelper.SaveLogEndBatch: uma falha não desfaz o encerramento
        private static void SaveLogEndBatch(string serverAddress, List<string> protocol, List<long> indIds, List<long> coverIds, string identifier, int appId, List<long> sizes, string serverUpload, string userLogon, string appCode)
        {
            try
            {
                Fenbeto.EContent.Integration.Helper.DesktopIntegrationServiceHelper.SaveTransmissionLogBatch(serverAddress, protocol.ToArray(), indIds.ToArray(), coverIds.ToArray(),
                    protocol.Select(p => identifier).ToArray(), appId, Environment.MachineName, sizes.ToArray(), serverUpload, userLogon, new ConnectUsers().GetDirectoryUser(true), appCode);
            }
            catch (Exception ex)
            {
                LogHelper.WriteExceptionLog("EndDocumentBach() - SaveTransmissionLogBatch error. Error = " + ex.ToString());
            }
        }
    }
}
