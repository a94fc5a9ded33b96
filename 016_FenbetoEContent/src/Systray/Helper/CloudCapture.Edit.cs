using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Fenbeto.EContent.CloudCapture.Helper;
using Newtonsoft.Json;

namespace Fenbeto.EContent.Systray.Helper
{
    public partial class CloudCapture
    {
        // Digitaliza e sobe as páginas novas (no fim do lote, já tratadas) até ficarem antes de beforeFileId; o MoveUpFile passa a quebra
        // da página de cima à que sobe, então cada página volta à sua quebra (código de barras e capas) e os documentos ficam como estavam
        public Task<string> AddPage(string identifier, string beforeFileId, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity, bool coverEnable) => Task.Run(() =>
        {
            Capture.AcquireOne(identifier, 1, factor, direction, firstStop, jumpStart, jumpEnd, breakByFileQuantity, coverEnable);
            var split = Capture.GetFileByIdentifier(identifier).ToDictionary(f => f, f => Tuple.Create(f.BreakByBarcode, f.CoverBatchId, f.CoverDocucmentId));
            foreach (var id in Capture.ProcessedFile.ToList())
            {
                var files = Capture.GetFileByIdentifier(identifier);
                for (int from = files.FindIndex(f => f.ID == id), to = files.FindIndex(f => f.ID == Guid.Parse(beforeFileId)); to >= 0 && from > to; from--)
                    Capture.MoveUpFile(identifier, id);
            }
            foreach (var page in split)
            {
                page.Key.BreakByBarcode = page.Value.Item1;
                page.Key.CoverBatchId = page.Value.Item2;
                page.Key.CoverDocucmentId = page.Value.Item3;
            }
            return Files(identifier);
        });

        // A página volta à fila dos filtros com o seu arquivo como imagem de origem (a digitalizada já foi descartada) e recebe os filtros atuais (LoadSettings/ReloadFilters).
        // Uma página digitalizada volta também à memória, como o scanner a deu: sem filtro ativo o CaptureActions a regrava dela (RawImage), e a solta depois
        public Stream ApplyFilters(string fileId, string random)
        {
            var file = Capture.GetFile(Guid.Parse(fileId));
            file.NotTreatedImage = file.FullPath;
            file.FilterApplied = false;
            if (!file.IsImported)
                using (var image = Image.FromFile(file.FullPath)) file.RawImage = new Bitmap(image);
            Capture.JustApplyFilters(file.DocumentId);
            file.RawImage?.Dispose();
            file.RawImage = null;
            return ImageHandler.GetResponseWithImage(file.FullPath, "1", "0");
        }

        // O recorte vai para um arquivo "C-" ao lado da página (CroppedFullPath); AddNewCroppedImage/ReplaceCroppedImage o levam ao lote
        public Stream ViewCroppedImage(string fileId, string x, string y, string h, string w, string cw, string fp, string random)
        {
            var file = Capture.GetFile(Guid.Parse(fileId));
            file.CroppedFullPath = Capture.CheckFilename(Path.Combine(Path.GetDirectoryName(file.FullPath), "C-" + Path.GetFileName(file.FullPath)));
            ImageHandler.Crop(file.CroppedFullPath, file.FullPath, int.Parse(w), int.Parse(h), int.Parse(x), int.Parse(y), int.Parse(cw), fp);
            return ImageHandler.GetResponseWithImage(file.CroppedFullPath, "1", "0");
        }

        public string ReloadFilters(string filtersJSON, string filtersSettingsJSON)
        {
            Capture.filters = Capture.GetFilterCollectionFromJson(JsonConvert.DeserializeObject<DataTable>(Query(nameof(filtersJSON))),
                filtersSettingsJSON == null ? null : JsonConvert.DeserializeObject<DataTable>(Query(nameof(filtersSettingsJSON))));
            return Success();
        }

        public string AddNewCroppedImage(string identifier, string fileId) => Capture.AddFile(identifier, Capture.GetFile(Guid.Parse(fileId)).CroppedFullPath, true, fileId);

        public string ReplaceCroppedImage(string fileId) => Capture.ReplaceFile(fileId, Capture.GetFile(Guid.Parse(fileId)).CroppedFullPath, true);

        // Interrompe a importação em curso (JustImportFile confere StopProcessCapture a cada arquivo)
        public Task<string> StopCapture()
        {
            Capture.StopProcessCapture = true;
            return Task.FromResult(Success());
        }
    }
}
