/*
 * Opens a PDF through the file storage abstraction by its path and returns its page count,
 * disposing the Aspose document once the count is read.
 */
using Aspose.Pdf;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.IO.Aspose;

public class PdfAsposeDocument : IPdfAsposeDocument
{
    private readonly IFileStorageBiz _fileStorageBiz;

    public PdfAsposeDocument(IFileStorageBiz fileStorageBiz)
    {
        _fileStorageBiz = fileStorageBiz;
    }

    public int GetPagesNumber(string filePath)
    {
        using (var document = new Document(_fileStorageBiz.GetStream(filePath)))
        {
            return document.Pages.Count;
        }
    }
}
