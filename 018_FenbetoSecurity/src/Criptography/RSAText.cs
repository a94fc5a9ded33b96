using Fenbeto.Security.Enums;
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Fenbeto.Security.Criptography
{

    /// <summary>
    /// Classe que trata de criptografia RSA em uma string
    /// </summary>
    public class RSAText : IAsymmetricText
    {
        #region -- Variáveis --

        private const string keyException = "A chave especificada não tem um tamanho válido para este algoritmo.";
        private const string paramNotExist = "A propriedade/parâmetro Text não foi informada(o)";

        /// <summary>
        /// Texto utilizado na criptografia e
        /// armazena o texto descriptografado
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Chave pública da criptografia RSA
        /// </summary>
        public string PublicKey { get; set; }

        /// <summary>
        /// Chave privada da criptografia RSA
        /// </summary>
        public string PrivateKey { get; set; }
        /// <summary>
        /// This holds the requested size only. After FromXmlString the provider may hold a key of
        /// another size, so block sizes are read from RSACrypt.KeySize.
        /// </summary>
        private RSAKeySize _keySize { get; set; }
        private RSACryptoServiceProvider RSACrypt { get; set; }

        #endregion

        #region -- Propriedades --
        /// <summary>
        ///     Define a quantidade de bits que será atribuída a chave RSA para
        /// criptografia.
        /// Ex.: 1024 bits
        /// </summary>
        public int KeySize
        {
            get => (int)this._keySize;
            set
            {
                try
                {
                    // Only values defined in RSAKeySize are accepted. Anything else throws a
                    // CryptographicException carrying the full text of the inner one.
                    bool keyExists = false;
                    foreach (int item in Enum.GetValues(typeof(RSAKeySize)))
                        if (item == value)
                        {
                            keyExists = true;
                            break;
                        }

                    if (!keyExists)
                        throw new CryptographicException(keyException);

                    this._keySize = (RSAKeySize)value;
                    // The new provider brings a fresh key. PublicKey and PrivateKey keep their
                    // earlier strings until GenerateKeys runs again.
                    RSACrypt = new RSACryptoServiceProvider(value);

                }
                catch (CryptographicException ex) { throw new CryptographicException(ex.ToString()); }

            }
        }
        #endregion

        #region -- Métodos --

        /// <summary>
        ///     Método construtor que recebe a quantidade de bits que será
        /// utilizado na criptografia e a criptografia propriamente dita
        /// </summary>
        public RSAText(RSAKeySize key)
            => Initialize(key);



        private void Initialize(RSAKeySize key)
        {
            // inicializando carregando chaves
            _keySize = key;
            RSACrypt = new RSACryptoServiceProvider(KeySize);
        }

        /// <summary>
        ///     Método responsável por gerar as chaves públicas e privadas que
        /// serão utilizadas na criptografia e posterior descriptografia.
        /// </summary>
        public void GenerateKeys()
        {
            // This exports the key RSACrypt currently holds, so after Encrypt or Decrypt loaded a
            // key, that key is exported. If only a public key was loaded, exporting the private
            // part throws CryptographicException, which is not caught here.
            try
            {
                // gerando chaves em formato string
                // chave pública
                PublicKey = RSACrypt.ToXmlString(false);
                // chave privada
                PrivateKey = RSACrypt.ToXmlString(true);

            }
            catch (FormatException ex) { throw new FormatException(ex.ToString()); }
        }
        /// <summary>
        ///     Método responsável por criptografar sem parâmetros
        /// de entrada, onde será utilizado os da classe, para isso
        /// é necessário setar as propriedades (Text, PublicKey).
        /// </summary>
        public string Encrypt()
            => Encrypt(Text, PublicKey);

        /// <summary>
        ///     Método responsável por criptografar passando
        /// como parâmetro o texto.
        /// </summary>
        /// <param name="text">Texto a ser criptografado</param>
        public string Encrypt(string text)
            => Encrypt(text, PublicKey);


        /// <summary>
        ///     Método responsável por criptografar passando
        /// como parâmetros o texto e a chave pública.
        /// </summary>
        /// <param name="text">Texto a ser criptografado</param>
        /// <param name="publicKey">Chave pública</param>
        public string Encrypt(string text, string publicKey)
        {
            StringBuilder sb = null;


            // The checks throw IOException, which the catch below does not handle, so it reaches
            // the caller unchanged. CryptographicException is rewrapped with the original's full
            // text as its message and no inner exception.
            try
            {

                // Empty text is rejected, so an empty final block only occurs when the byte length
                // is an exact multiple of the block size.
                if (string.IsNullOrEmpty(text))
                    throw new IOException(paramNotExist);


                if (string.IsNullOrEmpty(publicKey))
                    throw new IOException(paramNotExist);




                // chave pública
                RSACrypt.FromXmlString(publicKey);

                // GAMBIARRA, porém funciona
                // calculando onde o texto será dividido
                // para criptografar
                int BufferSize = (RSACrypt.KeySize / 8) - 42;


                // convertendo o texto para bytes no padrão
                // UTF32 para que seja respeitado 
                // cada caractere/símbolo
                byte[] bytes = Encoding.UTF32.GetBytes(text);


                // calculando os blocos/pedaços que será criptografado por passada
                int MaxBlockSize = bytes.Length;
                // criando array/lista de acordo com o buffer e a quantidade de bits passada pela chave
                int TotalBufferSize = MaxBlockSize / BufferSize;


                // The block size is modulus bytes minus the 42-byte OAEP (SHA-1) overhead, for
                // example 128 - 42 = 86 for a 1024-bit key. The loop runs TotalBufferSize + 1
                // times, so 200 bytes give blocks of 86, 86 and 28.
                sb = new StringBuilder();
                // criptografando o texto por pedaços
                for (int i = 0; i <= TotalBufferSize; i++)
                {
                    // The last block takes the remainder, which is zero on an exact multiple. An
                    // empty block still encrypts to a full ciphertext block.
                    byte[] bytesBlock = new byte[(MaxBlockSize - (BufferSize * i)) > BufferSize
                        ? BufferSize
                        : (MaxBlockSize - (BufferSize * i))];

                    Buffer.BlockCopy(bytes, (BufferSize * i), bytesBlock, 0, bytesBlock.Length);

                    // criptografando pedaço por pedaço do texto original
                    byte[] bytesCrypted = RSACrypt.Encrypt(bytesBlock, true);

                    // invertendo a ordem dos bytes de cada pedaço criptografado
                    Array.Reverse(bytesCrypted);

                    // armazenando em stringBuilder para gerar string com todo o texto
                    // usando classe Convert para converter os bytes no formato Base64
                    // para String
                    sb.Append(Convert.ToBase64String(bytesCrypted));
                }

                // The result is fixed-width Base64 pieces joined with no separator. Decrypt splits
                // it by that width alone.
                return sb.ToString();
            }
            catch (CryptographicException ex) { throw new CryptographicException(ex.ToString()); }
            finally
            {
                sb = null;
            }

        }

        /// <summary>
        ///     Método responsável por descriptografar sem parâmetros
        /// de entrada, onde será utilizado os da classe, para isso
        /// é necessário setar as propriedades (Text, PrivateKey).
        /// </summary>
        public string Decrypt()
            => Decrypt(this.Text
                    , this.PrivateKey);


        /// <summary>
        ///     Método responsável por descriptografar passando
        /// como parâmetro o texto criptografado.
        /// </summary>
        /// <param name="text">Texto criptografado</param>
        public string Decrypt(string text)
            => Decrypt(text
                    , this.PrivateKey);

        /// <summary>
        ///     Método responsável por descriptografar passando
        /// como parâmetros o texto criptografado e a chave privada.
        /// </summary>
        /// <param name="text">Texto criptografado</param>
        /// <param name="privateKey">Chave privada</param>
        public string Decrypt(string text, string privateKey)
        {
            // utilizaremos esse objeto para armazenar
            // os bytes do texto descriptografado
            // para concatena-los posteriormente
            ArrayList arrayList = null;

            // Both checks throw IOException, which bypasses the CryptographicException catch.
            try
            {
                if (string.IsNullOrEmpty(text))
                    throw new IOException(paramNotExist);


                if (string.IsNullOrEmpty(privateKey))
                    throw new IOException(paramNotExist);

                // carrega informações da string para os dados da chave
                // passando @privateKey(chave privada) como parâmetro
                RSACrypt.FromXmlString(privateKey);


                // cálculo BASE64, pois para descriptografar o mesmo deve possuir o mesmo lenght
                // (t / 3) * 4 + 4, ou seja o mesmo utilizado para criptografar 
                int BufferSize = ((RSACrypt.KeySize / 8) % 3 != 0)
                    ? ((((RSACrypt.KeySize / 8) / 3) * 4) + 4)
                    : (((RSACrypt.KeySize / 8) / 3) * 4);

                // faz a quebra do texto para cada processo de criptografia
                int TotalBufferSize = text.Length / BufferSize;


                // Each piece is KeySize/8 bytes in Base64, ceil(n/3)*4 characters. For example,
                // 128 bytes give 172 characters. Trailing characters shorter than one piece are
                // ignored. Each piece is reversed back before Decrypt to undo the reversal in
                // Encrypt.
                arrayList = new ArrayList();
                // All blocks are joined before UTF-32 decoding, so a 4-byte character split across
                // two blocks is rebuilt intact.
                byte[] bytes;
                byte[] decryptedBytes;


                // passa por cada pedaço e os armazena na ArrayList
                for (int i = 0; i < TotalBufferSize; i++)
                {
                    // faz a conversão dos dados base64 para bytes[]
                    bytes = Convert.FromBase64String(text.Substring(BufferSize * i, BufferSize));
                    // volta os dados para a sequência original
                    Array.Reverse(bytes);
                    // decriptografa processando os dados novamenre para bytes[]
                    decryptedBytes = RSACrypt.Decrypt(bytes, true);
                    // armazena cada pedaço na ArrayList
                    arrayList.AddRange(decryptedBytes);
                }


                // retorna o texto descriptografado
                // convertendo os bytes a partir do padrão UTF32 para que sejam 
                // respeitados os símbolos
                return Encoding.UTF32.GetString(arrayList.ToArray(Type.GetType("System.Byte")) as byte[]);
            }
            catch (CryptographicException ex) { throw new CryptographicException(ex.ToString()); }
            finally { arrayList?.Clear(); arrayList = null; }
        }
        #endregion
    }

}
