using Fenbeto.Security.Enums;
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Fenbeto.Security.Criptography
{

    /// <summary>
    /// Classe que trata de criptografia RSA em um arquivo
    /// </summary>
    public class RSAFile : IAsymmetricFile
    {
        #region -- Variáveis --

        private const string keyException = "A chave especificada não tem um tamanho válido para este algoritmo.";
        private const string paramNotExist = "A propriedade/parâmetro PrivateKey não foi informada(o)";
        private const string fileNotFound = "O arquivo de origem não existe.";
        private const string filePathNotFound = "O caminho do arquivo de origem não foi informado.";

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
        /// Caminho do arquivo que será criptografado/descriptografado
        /// </summary>
        public string SourceFilePath { get; set; }
        /// <summary>
        /// Caminho do arquivo onde será armazenado 
        /// o arquivo criptografado/descriptografado
        /// </summary>
        public string DestinyFilePath { get; set; }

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
                    bool keyExists = false;
                    foreach (int item in Enum.GetValues(typeof(RSAKeySize)))
                    {
                        if (item == value)
                        {
                            keyExists = true;
                            break;
                        }
                    }

                    if (!keyExists)
                        throw new CryptographicException(keyException);

                    this._keySize = (RSAKeySize)value;
                    this.RSACrypt = new RSACryptoServiceProvider(this.KeySize);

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
        public RSAFile(RSAKeySize key) => this.Initialize(key);

        private void Initialize(RSAKeySize key)
        {
            // inicializando carregando chaves
            this._keySize = key;
            this.RSACrypt = new RSACryptoServiceProvider(this.KeySize);

        }


        /// <summary>
        ///     Método responsável por gerar as chaves públicas e privadas que
        /// serão utilizadas na criptografia e posterior descriptografia.
        /// </summary>
        public void GenerateKeys()
        {
            try
            {
                // gerando chaves em formato string
                // chave pública
                this.PublicKey = this.RSACrypt.ToXmlString(false);
                // chave privada
                this.PrivateKey = this.RSACrypt.ToXmlString(true);

            }
            catch (FormatException ex) { throw new FormatException(ex.ToString()); }
        }

        /// <summary>
        ///     Método responsável por criptografar passando
        /// apenas o caminho do arquivo sem parâmetros de entrada
        /// onde será utilizado os da classe, para isso é necessário 
        /// setar as propriedades (SourceFilePath, DestinyFilePath, PublicKey).
        /// </summary>
        public void Encrypt()
            => Encrypt(SourceFilePath, DestinyFilePath, PublicKey);

        /// <summary>
        ///     Método responsável por criptografar passando
        /// como parâmetros o caminho do arquivo.
        /// </summary>
        /// <param name="sourceFilePath">Caminho do arquivo de origem</param>
        /// <param name="destinyFilePath">Caminho do arquivo de destino</param>
        public void Encrypt(string sourceFilePath, string destinyFilePath)
            => Encrypt(sourceFilePath, destinyFilePath, PublicKey);

        /// <summary>
        ///     Método responsável por criptografar passando
        /// como parâmetros o caminho do arquivo e a chave pública.
        /// </summary>
        /// <param name="sourceFilePath">Caminho do arquivo de origem</param>
        /// <param name="destinyFilePath">Caminho do arquivo de destino</param>
        /// <param name="publicKey">Chave pública</param>
        public void Encrypt(string sourceFilePath, string destinyFilePath, string publicKey)
        {
            StreamReader sr = null;
            StringBuilder sb = null;
            StreamWriter sw = null;

            try
            {



                if (string.IsNullOrEmpty(sourceFilePath))
                    throw new IOException(filePathNotFound);

                if (string.IsNullOrEmpty(destinyFilePath))
                    throw new IOException(filePathNotFound);

                if (string.IsNullOrEmpty(publicKey))
                    throw new IOException(paramNotExist);

                if (!File.Exists(sourceFilePath))
                    throw new IOException(fileNotFound);


                // chave pública
                RSACrypt.FromXmlString(publicKey);

                // GAMBIARRA, porém funciona
                // calculando onde o arquivo será dividido
                // para criptografar
                int BufferSize = (RSACrypt.KeySize / 8) - 42;

                // lendo os bytes do arquivo do início ao fim, como estão,
                // para que seja respeitado cada byte (texto ou binário)
                byte[] bytes = File.ReadAllBytes(sourceFilePath);


                // calculando os blocos/pedaços que será criptografado por passada
                int MaxBlockSize = bytes.Length;
                // criando array/lista de acordo com o buffer e a quantidade de bits passada pela chave
                int TotalBufferSize = MaxBlockSize / BufferSize;


                sb = new StringBuilder();
                // criptografando o aquivo por pedaços
                for (int i = 0; i <= TotalBufferSize; i++)
                {
                    byte[] bytesBlock = new byte[(MaxBlockSize - (BufferSize * i)) > BufferSize
                        ? BufferSize
                        : (MaxBlockSize - (BufferSize * i))];

                    Buffer.BlockCopy(bytes, (BufferSize * i), bytesBlock, 0, bytesBlock.Length);

                    // criptografando pedaço por pedaço do arquivo original
                    byte[] bytesCrypted = RSACrypt.Encrypt(bytesBlock, true);

                    // invertendo a ordem dos bytes de cada pedaço criptografado
                    Array.Reverse(bytesCrypted);

                    // armazenando em stringBuilder para gerar string com todo o texto
                    // usando classe Convert para converter os bytes no formato Base64
                    // para String
                    sb.Append(Convert.ToBase64String(bytesCrypted));
                }

                // escrevendo dentro do arquivo especificado como parâmetro
                // (será criado se não existir)
                File.Delete(destinyFilePath);
                sw = new StreamWriter(destinyFilePath);
                sw.Write(sb.ToString());
                sw.Close();
            }
            catch (IOException ex) { throw new IOException(ex.ToString()); }
            finally
            {

                sw?.Close();
                sr?.Close();

                sw?.Dispose();
                sr?.Dispose();

                sw = null;
                sr = null;
                sb = null;
            }

        }

        /// <summary>
        ///     Método responsável por descriptografar passando 
        /// apenas o caminho do arquivo sem parâmetros de entrada
        /// onde será utilizado os da classe, para isso é necessário 
        /// setar as propriedades (SourceFilePath, DestinyFilePath, PrivateKey).        
        /// </summary>
        public void Decrypt()
            => Decrypt(this.SourceFilePath
                    , this.DestinyFilePath
                    , this.PrivateKey);

        /// <summary>
        ///     Método responsável por descriptografar passando
        /// como parâmetros o caminho do arquivo.
        /// </summary>
        /// <param name="sourceFilePath">Caminho do arquivo de origem</param>
        /// <param name="destinyFilePath">Caminho do arquivo de destino</param>
        public void Decrypt(string sourceFilePath, string destinyFilePath)
            => Decrypt(sourceFilePath
                    , destinyFilePath
                    , this.PrivateKey);

        /// <summary>
        ///     Método responsável por descriptografar passando
        /// como parâmetros o caminho do arquivo e a chave privada.
        /// </summary>
        /// <param name="sourceFilePath">Caminho do arquivo de origem</param>
        /// <param name="destinyFilePath">Caminho do arquivo de destino</param>
        /// <param name="privateKey">Chave privada</param>
        public void Decrypt(string sourceFilePath, string destinyFilePath, string privateKey)
        {

            StreamReader sr = null;
            StreamWriter sw = null;

            try
            {
                if (string.IsNullOrEmpty(sourceFilePath))
                    throw new IOException(filePathNotFound);

                if (string.IsNullOrEmpty(destinyFilePath))
                    throw new IOException(filePathNotFound);

                if (string.IsNullOrEmpty(privateKey))
                    throw new IOException(paramNotExist);

                if (!File.Exists(sourceFilePath))
                    throw new IOException(fileNotFound);

                // carrega informações da string para os dados da chave
                // passando @privateKey(chave privada) como parâmetro
                RSACrypt.FromXmlString(privateKey);


                // lendo arquivo do início ao fim armazenado todo o 
                // conteúdo na variável text sendo do tipo String
                sr = new StreamReader(sourceFilePath);
                string text = sr.ReadToEnd();
                sr.Close();


                // cálculo BASE64, pois para descriptografar o mesmo deve possuir o mesmo lenght
                // (t / 3) * 4 + 4, ou seja o mesmo utilizado para criptografar 
                int BufferSize = ((RSACrypt.KeySize / 8) % 3 != 0)
                    ? ((((RSACrypt.KeySize / 8) / 3) * 4) + 4)
                    : (((RSACrypt.KeySize / 8) / 3) * 4);

                // faz a quebra do texto para cada processo de criptografia
                int TotalBufferSize = text.Length / BufferSize;


                ArrayList arrayList = new ArrayList();
                byte[] bytes, decryptedBytes;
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


                // escreve os bytes descriptografados no arquivo de destino,
                // os mesmos do arquivo original
                File.Delete(destinyFilePath);
                File.WriteAllBytes(destinyFilePath, arrayList.ToArray(Type.GetType("System.Byte")) as byte[]);

            }
            catch (IOException ex) { throw new IOException(ex.ToString()); }
            finally
            {
                sw?.Close();
                sr?.Close();
                sw?.Dispose();
                sr?.Dispose();
                sw = null;
                sr = null;
            }
        }

        #endregion
    }

}
