namespace Fenbeto.Econtent.Ecm.Library.IO.Entities
{
    /// <summary>
    /// TIFF tags written on the converted file
    /// </summary>
    public class ConvertDetails
    {
        public string Copyright { get; set; }
        public string Artist { get; set; }
        public string Description { get; set; }
        public string Software { get; set; }
    }
}
