/*
 * Data holder pairing a code field with Base64 content and its server and client paths and
 * content.
 */
namespace Fenbeto.EContent.Systray.Entities
{
    public class BPMSSignEntity
    {
        public string CodField { get; set; }
        public string Base64Content { get; set; }
        public string ServerPath { get; set; }
        public string ClientContent { get; set; }
        public string ClientPath { get; set; }
    }
}
