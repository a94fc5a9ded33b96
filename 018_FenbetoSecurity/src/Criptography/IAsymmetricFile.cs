/*
 * Contract for public-key file encryption: string keys and a key size, key generation, file paths,
 * and Encrypt and Decrypt overloads that take paths and a key, or nothing.
 */
namespace Fenbeto.Security.Criptography
{
    public interface IAsymmetricFile
    {
        int KeySize { get; set; }

        string PublicKey { get; set; }

        string PrivateKey { get; set; }

        void GenerateKeys();

        string SourceFilePath { get; set; }

        string DestinyFilePath { get; set; }

        void Encrypt();

        void Encrypt(string sourceFilePath, string destinyFilePath);

        /// <summary>
        /// Encryption takes the public key and decryption takes the private key, matching the two
        /// key properties.
        /// </summary>
        void Encrypt(string sourceFilePath, string destinyFilePath, string publicKey);

        void Decrypt();

        void Decrypt(string sourceFilePath, string destinyFilePath);

        void Decrypt(string sourceFilePath, string destinyFilePath, string privateKey);
    }
}
