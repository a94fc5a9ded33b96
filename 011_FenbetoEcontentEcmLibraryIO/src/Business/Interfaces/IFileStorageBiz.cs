using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Fenbeto.Econtent.Ecm.Library.IO.Enums;

namespace Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces
{
    /// <summary>
    /// TiffAsposeFileConverter reads every source through GetStream and disposes that stream
    /// itself. The implementation decides whether a path is served on premises or from the cloud.
    /// </summary>
    public interface IFileStorageBiz
    {
        /// <summary>
        /// Appends the data in the passed stream at the end of the existing file.
        /// </summary>
        /// <param name="streamSource">Stream with content to append.</param>
        /// <param name="filePath">Path to file where content should be appended.</param>
        void AppendTo(Stream streamSource, string filePath);

        /// <summary>
        /// Creates a Directory.
        /// </summary>
        /// <param name="directory">Directory path.</param>
        void CreateDirectory(string directory);

        /// <summary>
        /// Checks if a directory exists.
        /// </summary>
        /// <param name="directory">Directory path.</param>
        bool DirectoryExists(string directory);

        /// <summary>
        /// Removes a directory.
        /// </summary>
        /// <param name="directory">Directory path.</param>
        /// <param name="recursive">Indicate if the directory content should be removed.</param>
        void DirectoryDelete(string directory, bool recursive = true);

        /// <summary>
        /// Copies an existing file to a new file.
        /// </summary>
        /// <param name="sourceFile">Source file path.</param>
        /// <param name="destinationFile">Destination file path.</param>
        /// <param name="overWrite">If true, the destination file can be overwritten; otherwise, it cannot be overwritten.</param>
        void FileCopy(string sourceFile, string destinationFile, bool overWrite = true);

        /// <summary>
        /// Removes a file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        void FileDelete(string filePath);

        /// <summary>
        /// Checks if a file exists.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns if File Exists.</returns>
        bool FileExists(string filePath);

        /// <summary>
        /// Moves an existing file to a new file.
        /// </summary>
        /// <param name="sourceFilePath">File source path.</param>
        /// <param name="destinationFilePath">File destination path.</param>
        void FileMove(string sourceFilePath, string destinationFilePath);

        /// <summary>
        /// Gets the base64 of a file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file as base64 string.</returns>
        string GetBase64(string filePath);

        /// <summary>
        /// Gets the byte content of a file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file byte array.</returns>
        byte[] GetBytes(string filePath);
        /// <summary>
        /// The stream overload returns the stream content as bytes instead of reading by path.
        /// </summary>
        byte[] GetBytes(Stream stream);

        /// <summary>
        /// Gets the bitmap of a file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file as background image.</returns>
        Bitmap GetBitmap(string filePath);

        /// <summary>
        /// Gets the file creation date.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns the file creation date.</returns>
        DateTime GetCreationDate(string filePath);

        /// <summary>
        /// Gets the list of directories in a specific folder.
        /// </summary>
        /// <param name="directory">Directory path.</param>
        /// <returns>List of directories.</returns>
        DirectoryInfo[] GetDirectoriesFrom(string directory);

        /// <summary>
        /// Gets the content of a file in a string format.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file content to HTML</returns>
        string GetFileContentToHtml(string filePath);

        /// <summary>
        /// Gets a file extension.
        /// </summary>
        /// <param name="extension">File extension.</param>
        /// <returns>Returns File extension.</returns>
        FileExtension GetFileExtensionEnum(string extension);

        /// <summary>
        /// Gets a file hash.
        /// </summary>
        /// <param name="fileContent">Content in the form of a stream.</param>
        /// <returns>Returns file HASH.</returns>
        string GetFileHash(Stream fileContent);

        /// <summary>
        /// Gets a file hash.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file HASH.</returns>
        string GetFileHash(string filePath);

        /// <summary>
        /// Gets a file name.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns File name.</returns>
        string GetFileName(string filePath);

        /// <summary>
        /// Gets the list of files in a specific directory.
        /// </summary>
        /// <param name="directory">Directory path.</param>
        /// <param name="pattern">Pattern to be used when fetching the files.</param>
        /// <returns>List of files in the directory.</returns>
        FileInfo[] GetFilesFrom(string directory, string pattern = null);

        /// <summary>
        /// Gets the image of a file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file as image.</returns>
        Image GetImage(string filePath);

        /// <summary>
        /// Gets the file MD5.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file MD5.</returns>
        string GetMD5(string filePath);

        /// <summary>
        /// Gets a file MIME type.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file MIME type.</returns>
        string GetMimeType(string filePath);

        /// <summary>
        /// Gets the file modification date.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns the file modification date.</returns>
        DateTime GetModificationDate(string filePath);

        /// <summary>
        /// Gets the file SHA1.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file SHA1.</returns>
        string GetSHA1(string filePath);

        /// <summary>
        /// Gets the file SHA256.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file SHA256.</returns>
        string GetSHA256(string filePath);

        /// <summary>
        /// Gets the file SHA512.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file SHA512.</returns>
        string GetSHA512(string filePath);

        /// <summary>
        /// Returns a stream of a specified file, On Premises or on cloud.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Returns file as stream.</returns>
        Stream GetStream(string filePath);

        /// <summary>
        /// Gets the file content in TEXT format.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <param name="encoding">File encoding.</param>
        /// <returns>Returns file as text.</returns>
        string GetTextContent(string filePath, System.Text.Encoding encoding = default);

        /// <summary>
        /// Saves the string content into a file using the Encoding passed or the default one.
        /// </summary>
        /// <param name="content">Content to be saved in the file.</param>
        /// <param name="serverFilePath">New file path.</param>
        /// <param name="encoding">Encoding format.</param>
        void SaveContents(string content, string serverFilePath, System.Text.Encoding encoding = default);

        /// <summary>
        ///Saves the a file in base64 format to a file.
        /// </summary>
        /// <param name="base64Content">Content to be saved in the file.</param>
        /// <param name="serverFilePath">New file path.</param>
        void SaveFromBase64(string base64Content, string serverFilePath);

        /// <summary>
        /// Save the bitmap as an image.
        /// </summary>
        /// <param name="bitmap">Bitmap to be saved.</param>
        /// <param name="filePath">New file path.</param>
        /// <param name="imageFormat">Image format to be used when saving the image.</param>
        void SaveFromBitmap(Bitmap bitmap, string filePath, ImageFormat imageFormat = default);

        /// <summary>
        /// Saves the a file in byte format to a file.
        /// </summary>
        /// <param name="byteContent">Content to be saved in the file.</param>
        /// <param name="filePath">New file path.</param>
        void SaveFromByteArray(byte[] byteContent, string filePath);

        /// <summary>
        /// Save the image.
        /// </summary>
        /// <param name="image">Image to be saved.</param>
        /// <param name="filePath">New file path.</param>
        /// <param name="imageFormat">Image format to be used when saving the image.</param>
        void SaveFromImage(Image image, string filePath, ImageFormat imageFormat = default);

        /// <summary>
        /// Saves the a file in stream format to a file.
        /// </summary>
        /// <param name="stream">Content to be saved in the file.</param>
        /// <param name="filePath">New file path.</param>
        void SaveFromStream(Stream stream, string filePath);
    }
}
