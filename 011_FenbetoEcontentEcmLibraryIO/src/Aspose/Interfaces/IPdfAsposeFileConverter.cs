/*
 * Declares conversions to PDF from a file path, from PDF to PDF/A, and from HTML, each either
 * saved to an output path or returned as bytes or a stream. The merge methods combine several
 * files and report the page count through out parameters; the tuple form also carries each file's
 * extension and a metadata title.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Fenbeto.Econtent.Ecm.Library.IO.Enums;

// ReSharper disable once CheckNamespace
namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces
{
    public interface IPdfAsposeFileConverter
    {
        void ConvertFile(string filePath, string outPath);
        byte[] ConvertFile(string filePath);
        void ConvertPDFToPDFA(string filePath, string outPath);
        byte[] ConvertPDFToPDFA(string filePath);
        byte[] ConvertHtmlToPdf(Stream sourceStream, string fileExtension);
        void ConvertHtmlToPdfAndSave(string htmlContent, string outFilePath);
        Stream GetStreamPdfMergedSupportedFiles((string filePath, FileExtension fileExtension, string metadataTitle)[] files, out int pagesNumber, string pageTranslated);
        void MergeFilesIntoOnePdfAndSave(string[] files, string outPath, out int pagesNumber, out int fileSizeKb, bool ignoreUnsupportedExtension = false);
        Stream SetFooterPdf(string filePath, string pageTranslated, string footerText);
        string FormatErrorFile(string templatePath, string message);
    }
}
