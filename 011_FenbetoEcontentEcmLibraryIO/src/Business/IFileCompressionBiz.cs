using System;
using System.Collections.Generic;

namespace Fenbeto.Econtent.Ecm.Library.IO.Business
{
    /// <summary>
    /// Every overload returns the zip as a byte array. The Dictionary overloads use file paths as
    /// keys and entry names as values.
    /// </summary>
    public interface IFileCompressionBiz
    {
        /// <summary>
        /// Compress a group of files or folders to a zip byte array
        /// </summary>
        /// <param name="sourceFiles">Dictionary with file paths and alternative names that will be used on the created zip. Key = path; Value = name</param>
        /// <param name="stream">Out a zip file </param>
        /// <returns>A byte array of the zip file</returns>
        byte[] CreateZipFile(Dictionary<string, string> sourceFiles, System.IO.Stream stream);

        /// <summary>
        /// Compress a group of files or folders to a zip byte array
        /// </summary>
        /// <param name="sourceFiles">Dictionary with file paths and alternative names that will be used on the created zip. Key = path; Value = name</param>
        /// <returns>A byte array of the zip file</returns>
        byte[] CreateZipFile(Dictionary<string, string> sourceFiles);

        /// <summary>
        /// Compress a group of files or folders to a zip byte array
        /// </summary>
        /// <param name="sourceFiles">Array with files or folders paths</param>
        /// <param name="stream">Out a zip file </param>
        /// <returns>A byte array of the zip file</returns>
        byte[] CreateZipFile(string[] sourceFiles, System.IO.Stream stream);

        /// <summary>
        /// Compress a group of files or folders to a zip byte array
        /// </summary>
        /// <param name="sourceFiles">Array with files or folders paths</param>
        /// <param name="compressionLevel">Compression level for Zip (default 9)</param>
        /// <returns>A byte array of the zip file</returns>
        byte[] CreateZipFile(string[] sourceFiles, int compressionLevel = 9);
        /// <summary>
        /// The default compression level of 9 matches the other string-based overload.
        /// </summary>
        byte[] CreateZipFileByFolderList(string tempFile, int compressionLevel = 9);
    }
}
