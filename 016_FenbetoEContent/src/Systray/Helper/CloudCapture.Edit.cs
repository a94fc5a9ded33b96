using System;
using System.IO;
using System.Threading.Tasks;

namespace Fenbeto.EContent.Systray.Helper
{
    public partial class CloudCapture
    {
        public Task<string> AddPage(string identifier, string beforeFileId, int factor, string direction, bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity, bool coverEnable) => Task.FromResult(NotSupported(nameof(AddPage)));

        public Stream ApplyFilters(string fileId, string random) { NotSupported(nameof(ApplyFilters)); return null; }

        public Stream ViewCroppedImage(string fileId, string x, string y, string h, string w, string cw, string fp, string random) { NotSupported(nameof(ViewCroppedImage)); return null; }

        public string ReloadFilters(string filtersJSON, string filtersSettingsJSON) => NotSupported(nameof(ReloadFilters));

        public string AddNewCroppedImage(string identifier, string fileId) => NotSupported(nameof(AddNewCroppedImage));

        public string ReplaceCroppedImage(string fileId) => NotSupported(nameof(ReplaceCroppedImage));

        public Task<string> StopCapture() => Task.FromResult(NotSupported(nameof(StopCapture)));
    }
}
