namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    /// Base dos arquivos de origem gravados no storage.
    /// </summary>
    public abstract class AFileHelper
    {
        public string Path { get; set; }
        public string AliasFile { get; set; }
        public long FileSize { get; set; }
        public string UserName { get; set; }
        public long OldId { get; set; }
        public long NewId { get; set; }
        public string ContentExtract { get; set; }
    }
}
