using Fenbeto.Security.Enums;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Fenbeto.Security.Criptography
{
    /// <summary>
    /// Classe que trata de criptografia TripleDES em uma string.
    /// A chave TripleDES são os primeiros KeySize/8 bytes do SHA-256 da chave (texto UTF-8);
    /// modo ECB, preenchimento PKCS7, texto em UTF-8 e resultado em Base64.
    /// </summary>
    public class TripleDESText : ISymmetricText
    {
        private const string keyException = "A chave especificada não tem um tamanho válido para este algoritmo.";
        private TripleDESKeySize _keySize = TripleDESKeySize.Bits128;

        public string Text { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// Quando verdadeiro e sem chave informada, gera uma chave aleatória (Base64) em Key
        /// </summary>
        public bool GenerateKey { get; set; }

        public int KeySize
        {
            get => (int)_keySize;
            set
            {
                if (value != (int)TripleDESKeySize.Bits128 && value != (int)TripleDESKeySize.Bits192)
                    throw new CryptographicException(keyException);
                _keySize = (TripleDESKeySize)value;
            }
        }

        public TripleDESText(string key)
            => Key = key;

        public string Encrypt()
            => Encrypt(Text, Key);

        public string Encrypt(string text)
            => Encrypt(text, Key);

        public string Encrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(key) && GenerateKey)
                Key = key = Convert.ToBase64String(Guid.NewGuid().ToByteArray());

            using (var algorithm = CreateAlgorithm(key))
            using (var transform = algorithm.CreateEncryptor())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                return Convert.ToBase64String(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public string Decrypt()
            => Decrypt(Text, Key);

        public string Decrypt(string text)
            => Decrypt(text, Key);

        public string Decrypt(string text, string key)
        {
            using (var algorithm = CreateAlgorithm(key))
            using (var transform = algorithm.CreateDecryptor())
            {
                byte[] bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private TripleDES CreateAlgorithm(string key)
        {
            byte[] hash;
            using (var sha = SHA256.Create())
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));

            byte[] keyBytes = new byte[KeySize / 8];
            Buffer.BlockCopy(hash, 0, keyBytes, 0, keyBytes.Length);

            var algorithm = TripleDES.Create();
            algorithm.Mode = CipherMode.ECB;
            algorithm.Padding = PaddingMode.PKCS7;
            algorithm.Key = keyBytes;
            return algorithm;
        }
    }
}
