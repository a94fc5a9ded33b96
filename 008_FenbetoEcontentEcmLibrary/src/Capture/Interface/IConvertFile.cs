/*
 * Declares file operations for captured images: converting or resizing a raw image into a target
 * file, resizing by identifier with a long result, saving a whole AcquiredFileCollection, and
 * deleting a file.
 */
using Fenbeto.Econtent.Ecm.Library.Capture.Entities;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Ports;

namespace Fenbeto.Econtent.Ecm.Library.Capture.Interface
{
    public interface IConvertFile
    {
        void ConvertFile(string notTreatedImage, string fullFileName);

        void ResizeAndConvertFile(string notTreatedImage, string fullFileName);
        long ResizeFile(string identifier, string fullFileName);

        void SaveListResizeFiles(AcquiredFileCollection listFiles);

        void DeleteFileControl(string fullPath, string identifier);
    }
}
