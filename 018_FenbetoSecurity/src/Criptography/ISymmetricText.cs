/*
 * Text counterpart of the shared-key file contract: one key, a key-generation flag, and Encrypt
 * and Decrypt overloads that return strings.
 */
namespace Fenbeto.Security.Criptography
{
    public interface ISymmetricText
    {
        int KeySize { get; set; }

        bool GenerateKey { get; set; }

        string Key { get; set; }

        string Text { get; set; }

        string Encrypt();

        string Encrypt(string text);

        string Encrypt(string text, string key);

        string Decrypt();

        string Decrypt(string text);

        string Decrypt(string text, string key);
    }
}
