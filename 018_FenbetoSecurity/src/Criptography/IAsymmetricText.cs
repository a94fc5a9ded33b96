/*
 * Text counterpart of the asymmetric file contract: the same keys and key generation, but Encrypt
 * and Decrypt return strings instead of writing files.
 */
namespace Fenbeto.Security.Criptography
{
    public interface IAsymmetricText
    {
        int KeySize { get; set; }

        string Text { get; set; }

        string PublicKey { get; set; }

        string PrivateKey { get; set; }

        void GenerateKeys();

        string Encrypt();

        string Encrypt(string text);

        string Encrypt(string text, string publicKey);

        string Decrypt();

        string Decrypt(string text);

        string Decrypt(string text, string privateKey);
    }
}
