using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace EDEKDLL.Tests
{
    public class PemTests
    {
        internal const string KeyPassword = "KEY_PASSWORD_PLACEHOLDER";

        internal static string Data(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(PemTests).Assembly.Location), "data", name);
        }

        [Fact]
        public void FromPem_DecodesDesEde3KeyMatchingItsCertificate()
        {
            RSACryptoServiceProvider key = RSA.FromPem(File.ReadAllText(Data("issued.key")), KeyPassword);
            var certificate = new X509Certificate2(Data("issued.cer"));
            var publicKey = (System.Security.Cryptography.RSA)certificate.PublicKey.Key;
            Assert.Equal(publicKey.ExportParameters(false).Modulus, key.ExportParameters(false).Modulus);
            Assert.NotNull(key.ExportParameters(true).D);
        }

        [Fact]
        public void FromPem_RefusesWrongPasswordForeignTextOtherCiphersAndPlainKeys()
        {
            Assert.ThrowsAny<CryptographicException>(() => RSA.FromPem(File.ReadAllText(Data("issued.key")), "wrong password"));
            Assert.Throws<ArgumentException>(() => RSA.FromPem("not a key", KeyPassword));
            Assert.Throws<NotSupportedException>(() => RSA.FromPem(File.ReadAllText(Data("aes.key")), "test"));
            // without Proc-Type: 4,ENCRYPTED nothing is decoded
            Assert.Null(RSA.FromPem("-----BEGIN RSA PRIVATE KEY-----\nMIIBOgIBAAJBAK==\n-----END RSA PRIVATE KEY-----\n", KeyPassword));
        }
    }
}
