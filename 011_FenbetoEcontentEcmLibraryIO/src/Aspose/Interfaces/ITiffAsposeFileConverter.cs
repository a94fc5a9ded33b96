/*
 * Declares TIFF conversion where Setup supplies compression, color, dpi and details for later
 * calls. ProcessFile and ProcessFiles take a temp path and write one destination file, and
 * SupportConvertToTiff reports whether a path's extension can be converted.
 */
using Fenbeto.Econtent.Ecm.Library.IO.Entities;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using EnumColor = Fenbeto.Econtent.Ecm.Library.IO.Enums.Color;
using EnumCompression = Fenbeto.Econtent.Ecm.Library.IO.Enums.Compression;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces
{
    public interface ITiffAsposeFileConverter
    {
        void ConvertFile(string sourceFilePath, string outputFilePath);
        void ProcessFile(string sourceFileName, string tempPath, string destinyFileName);
        void ProcessFiles(List<string> sourceFiles, string tempPath, string destinyFileName);
        void Setup(EnumCompression compression, EnumColor color, int dpi, ConvertDetails details);
        bool SupportConvertToTiff(string path);
    }
}
