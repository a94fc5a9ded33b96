/*
 * Data holder for one file entry: document id, barcodes, optional cover batch and document ids,
 * image and full paths, index id, and existence and reconstruct flags.
 */
namespace Fenbeto.EContent.Systray.Entities
{
    public class EndFileEntity
    {
        public string DocumentId { get; set; }
        public string MainBarcode { get; set; }
        public string BreakByBarcode { get; set; }
        public long? CoverBatchId { get; set; }
        public long? CoverDocucmentId { get; set; }
        public string NotTreatedImage { get; set; }
        public string FullPath { get; set; }
        public string XmlBarcode { get; set; }
        public long IndexId { get; set; }
        public bool Exist { get; set; }
        public bool Reconstruct { get; set; }
    }
}
