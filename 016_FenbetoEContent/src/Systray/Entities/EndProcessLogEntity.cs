/*
 * Groups file entries and document entries under one index id, read from the JSON keys content,
 * document and indexId.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Fenbeto.EContent.Systray.Entities
{
    public class EndProcessLogEntity
    {
        [JsonProperty("content")]
        public List<EndFileEntity> Content { get; set; }

        [JsonProperty("document")]
        public List<EndDocumentEntity> Document { get; set; }

        [JsonProperty("indexId")]
        public long IndexId { get; set; }

        /// <summary>
        /// These two flags carry no JsonProperty, so Newtonsoft.Json uses their property names.
        /// </summary>
        public bool ExistAllFiles { get; set; }
        public bool HasOrpahnDoc { get; set; }
    }
}
