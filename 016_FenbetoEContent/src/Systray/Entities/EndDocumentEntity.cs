/*
 * Document record for Newtonsoft.Json, whose attributes map Id, IndexId and Barcode to the short
 * JSON keys id, i and b.
 */
using Newtonsoft.Json;

namespace Fenbeto.EContent.Systray.Entities
{
    public class EndDocumentEntity
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("i")]
        public string IndexId { get; set; }

        [JsonProperty("b")]
        public string Barcode { get; set; }

        [JsonProperty("IsUsed")]
        public bool IsUsed { get; set; }
    }
}
