/*
 * Contract for shared-key file encryption: one key, file paths, and Encrypt and Decrypt overloads
 * that add the source path, then the destination path, then the key.
 */
namespace Fenbeto.Security.Criptography
{
    public interface ISymmetricFile
    {
        int KeySize { get; set; }

        /// <summary>
        /// Unlike the asymmetric contracts, key generation is a flag here, not a method.
        /// </summary>
        bool GenerateKey { get; set; }

        string Key { get; set; }

        string SourceFilePath { get; set; }

        string DestinyFilePath { get; set; }

        void Encrypt();

        void Encrypt(string sourceFilePath);

        void Encrypt(string sourceFilePath, string destinyFilePath);

        void Encrypt(string sourceFilePath, string destinyFilePath, string key);

        void Decrypt();

        void Decrypt(string sourceFilePath);

        void Decrypt(string sourceFilePath, string destinyFilePath);

        void Decrypt(string sourceFilePath, string destinyFilePath, string key);
    }
}
