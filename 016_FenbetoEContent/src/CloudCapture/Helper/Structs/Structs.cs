/*
 * Value types holding a parsed HTTP request and an outgoing response: method or status, URL,
 * version, argument and header tables, body bytes with their size, and a file stream.
 */
using System.Collections;
using System.IO;

namespace Fenbeto.EContent.CloudCapture.Helper.Structs
{
    /// <summary>
    /// Copying this struct copies references, so copies share the same Hashtable and byte array
    /// instances.
    /// </summary>
    public struct HTTPRequest
    {
        public string Method;  // GET, POST, PUT, DELETE
        public string URL;
        public string Version; // HTTP/1.1
        public Hashtable Args;
        public bool Execute;
        public Hashtable Headers;
        public int BodySize;
        public byte[] BodyData;
    }

    public struct HTTPResponse
    {
        public int status;
        public string version;
        public Hashtable Headers;
        public int BodySize;
        public byte[] BodyData;
        public FileStream fs;
    }
}
