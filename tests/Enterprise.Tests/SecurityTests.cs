using System.IO;
using Fenbeto.Security.Criptography;
using Fenbeto.Security.Enums;
using Xunit;

namespace Enterprise.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void RSAText_RoundTripsALongText()
        {
            var rsa = new RSAText(RSAKeySize.Bits1024);
            rsa.GenerateKeys();
            var text = new string('x', 300) + " ção";

            var encrypted = rsa.Encrypt(text);

            Assert.NotEqual(text, encrypted);
            Assert.Equal(text, rsa.Decrypt(encrypted));
        }

        [Fact]
        public void RSAFile_RoundTripsAFile()
        {
            var folder = ProgramRunner.NewFolder();
            var source = Path.Combine(folder, "plain.bin");
            File.WriteAllText(source, "linha 1\nlinha 2 ção\n" + new string('z', 400));
            var rsa = new RSAFile(RSAKeySize.Bits1024);
            rsa.GenerateKeys();

            rsa.Encrypt(source, Path.Combine(folder, "crypt.bin"));
            rsa.Decrypt(Path.Combine(folder, "crypt.bin"), Path.Combine(folder, "back.bin"));

            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(folder, "back.bin")));
            var bytes = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x00, 0xE7, 0xFF, 0x80, 0x0A };
            File.WriteAllBytes(source, bytes);
            rsa.Encrypt(source, Path.Combine(folder, "crypt.bin"));
            rsa.Decrypt(Path.Combine(folder, "crypt.bin"), Path.Combine(folder, "back.bin"));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(folder, "back.bin")));
        }

        [Fact]
        public void RSAText_UsesTheKeySizeSetAndTheSizeOfTheKeyGiven()
        {
            var rsa = new RSAText(RSAKeySize.Bits1024) { KeySize = 2048 };
            rsa.GenerateKeys();
            var text = new string('x', 300);

            Assert.Equal(256, System.Convert.FromBase64String(System.Xml.Linq.XElement.Parse(rsa.PublicKey).Element("Modulus").Value).Length);
            Assert.Equal(text, new RSAText(RSAKeySize.Bits1024).Decrypt(rsa.Encrypt(text), rsa.PrivateKey));
        }

        [Fact]
        public void RSAFile_EncryptsAndDecryptsInPlace_WithAKeyOfAnotherSize()
        {
            var file = Path.Combine(ProgramRunner.NewFolder(), "plain.txt");
            File.WriteAllText(file, new string('z', 400));
            var keys = new RSAFile(RSAKeySize.Bits2048);
            keys.GenerateKeys();
            var rsa = new RSAFile(RSAKeySize.Bits1024);

            rsa.Encrypt(file, file, keys.PublicKey);
            Assert.NotEqual(new string('z', 400), File.ReadAllText(file));
            rsa.Decrypt(file, file, keys.PrivateKey);
            Assert.Equal(new string('z', 400), File.ReadAllText(file));
        }

        [Fact]
        public void TripleDESText_RoundTripsOnlyWithTheSameKey()
        {
            var encrypted = new TripleDESText("chave").Encrypt("Server=127.0.0.1;Senha=ç");

            Assert.Equal("Server=127.0.0.1;Senha=ç", new TripleDESText("chave").Decrypt(encrypted));
            string other;
            try { other = new TripleDESText("outra").Decrypt(encrypted); }
            catch (System.Security.Cryptography.CryptographicException) { other = null; }
            Assert.NotEqual("Server=127.0.0.1;Senha=ç", other);
        }
    }
}
