using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class WebScanXmlEntity : ModuleStructureXmlEntity
    {
        public WebScanNewDocumentEntity NewDocument { get; set; }
        public XElement BatchDocument { get; set; }
        public XElement LimitInputFile { get; set; }
        public XElement BarcodeSettings { get; set; }
        public WebScanEndDocumentEntity EndDocument { get; set; } = new WebScanEndDocumentEntity();
        public WebScanExistDocumentEntity ExistDocument { get; set; } = new WebScanExistDocumentEntity();
        public WebScanDeleteEntity Delete { get; set; } = new WebScanDeleteEntity();
        public WebScanScannerCollection Scanners { get; set; } = new WebScanScannerCollection();
        public WebScanImportEntity Import { get; set; } = new WebScanImportEntity();
        public WebScanSaveFileEntity SaveFile { get; set; } = new WebScanSaveFileEntity();
        public WebScanFiltersCollection Filters { get; set; } = new WebScanFiltersCollection();
        public WebScanUploadEntity Upload { get; set; } = new WebScanUploadEntity();
        public WebScanTreeViewEntity TreeView { get; set; } = new WebScanTreeViewEntity();

        public WebScanXmlEntity(string moduleName, string userLogin, FieldXmlCollection fieldXmlCollection)
            : base(moduleName, userLogin, fieldXmlCollection)
        {
        }
    }

    public class WebScanNewDocumentEntity
    {
        public int AutoAcquire { get; set; }
        public int CheckOpenFile { get; set; }
        public string Path { get; set; }
        public NewDocumentIdentificationEntity Identification { get; set; } = new NewDocumentIdentificationEntity();
        public NewDocumentTypificationEntity Typification { get; set; } = new NewDocumentTypificationEntity();
    }

    public class NewDocumentIdentificationEntity
    {
        public int AutoCreate { get; set; }
        public int Auto { get; set; }
        public int Enabled { get; set; }
    }

    public class NewDocumentTypificationEntity
    {
        public string Type { get; set; }
    }

    public class WebScanEndDocumentEntity
    {
        public int ShowConfirmation { get; set; }
        public string Path { get; set; }
        public int AutoEnd { get; set; }
        public int EndPerPage { get; set; }
        public int FilesPerPage { get; set; }
        public EndDocumentPreIndexEntity PreIndex { get; set; } = new EndDocumentPreIndexEntity();
    }

    public class EndDocumentPreIndexEntity
    {
        public int Enabled { get; set; }
        public int Queue { get; set; }
        public int Situation { get; set; }
        public int Pendency { get; set; }
    }

    public class WebScanExistDocumentEntity
    {
        public int ShowConfirmation { get; set; }
        public int Queue { get; set; }
        public int Situation { get; set; }
        public int Pendency { get; set; }
    }

    public class WebScanDeleteEntity
    {
        public int ShowConfirmation { get; set; }
        public int DeleteOpenFileAuto { get; set; }
    }

    public class WebScanScannerCollection : Collection<WebScanScannerEntity>
    {
    }

    public class WebScanScannerEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int UseScannerSettings { get; set; }
        public int ShowUserInterface { get; set; }
        public int SnapShot { get; set; }
        public ScannerCapabilitieCollection Capabilities { get; set; } = new ScannerCapabilitieCollection();
    }

    public class ScannerCapabilitieCollection : Collection<ScannerCapabilitieEntity>
    {
    }

    public class ScannerCapabilitieEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class WebScanImportEntity
    {
        public int Move { get; set; }
        public int Multi { get; set; }
        public int ApplyFilter { get; set; }
    }

    public class WebScanSaveFileEntity
    {
        public string Format { get; set; }
        public string Extencion { get; set; }
        public int BitsPixel { get; set; }
        public int Dither { get; set; }
        public string Palette { get; set; }
        public AdditionalSettingCollection AdditionalSettings { get; set; } = new AdditionalSettingCollection();
    }

    public class WebScanFiltersCollection : Collection<FilterEntity>
    {
    }

    public class FilterEntity
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public int Enabled { get; set; }
        public AdditionalSettingCollection AdditionalSettings { get; set; } = new AdditionalSettingCollection();
    }

    public class AdditionalSettingCollection : Collection<AdditionalSettingEntity>
    {
    }

    public class AdditionalSettingEntity
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class WebScanUploadEntity
    {
        public UploadServerEntity Server { get; set; } = new UploadServerEntity();
        public UploadClientEntity Client { get; set; } = new UploadClientEntity();
    }

    public class UploadServerEntity
    {
        public string Url { get; set; }
    }

    public class UploadClientEntity
    {
        public int Thread { get; set; }
        public int BytesPerPacket { get; set; }
        public UploadClientBackupEntity Backup { get; set; } = new UploadClientBackupEntity();
    }

    public class UploadClientBackupEntity
    {
        public int Enabled { get; set; }
        public string Path { get; set; }
    }

    public class WebScanTreeViewEntity
    {
        public int? SizeTree { get; set; }
        public int Enabled { get; set; }
        public int Checked { get; set; }
    }
}
