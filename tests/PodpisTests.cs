/*
 * Tests that Podpis signs a temporary declaration file with the issued certificate, which is added
 * to CurrentUser/CA, and its key copied beside the assembly. The signature is checked for the
 * certificate serial, Id attributes and data object, and empty text must come back when
 * Host.Answer gets false. A second test checks SimilarGuidGenerator's P2b3Guid.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml;
using Xunit;

namespace EDEKDLL.Tests
{
    public class PodpisTests
    {
        [Fact]
        public void Podpisz_SignsFileWithKeyFromCertificateRequestKey_GivesEmptyTextWhenCancelled()
        {
            // the certificate, issued by example-issuer, goes into CurrentUser/CA without its key
            Host.Certmgr("-add -c CA issued.cer");
            // The key file sits next to the Podpis assembly and is deleted in the finally block.
            string keyFile = Path.Combine(Path.GetDirectoryName(typeof(Podpis).Assembly.Location), "Certificate-Request.key");
            File.Copy(PemTests.Data("issued.key"), keyFile, true);
            string file = Path.GetTempFileName();
            File.WriteAllText(file, GatewayTests.Declaration);
            try
            {
                Thread answer = Host.Answer(true);
                string signature = new Podpis().Podpisz(file);
                answer.Join();

                XmlDocument signed = GatewayTests.Verified(signature);
                Assert.Contains(">" + new X509Certificate2(PemTests.Data("issued.cer")).SerialNumber + "<", signature);
                string[] ids = signed.SelectNodes("//@Id").Cast<XmlAttribute>().Select(id => id.Value).ToArray();
                Assert.Equal(5, ids.Length);
                // All five Ids must share one prefix before their last hyphen, so "a-1" and "a-2"
                // both give "a".
                Assert.Single(ids.Select(id => id.Substring(0, id.LastIndexOf('-'))).Distinct());
                XmlElement dataObject = (XmlElement)signed.DocumentElement.SelectSingleNode("*[local-name()='Object'][starts-with(@Id, 'ID-')]");
                Assert.Equal("Deklaracja", dataObject.FirstChild.LocalName);

                answer = Host.Answer(false);
                Assert.Equal("", new Podpis().Podpisz(file));
                answer.Join();
            }
            finally
            {
                File.Delete(keyFile);
                File.Delete(file);
            }
        }

        [Fact]
        public void SimilarGuidGenerator_P2b3GuidIsFourthGroupAsHexNumber()
        {
            SimilarGuidGenerator generator = new SimilarGuidGenerator();
            // P2b3Guid is 0 until NewGuid runs, then equals the GUID's fourth group as four
            // lowercase hex digits.
            Assert.Equal(0, generator.P2b3Guid);
            string fourthGroup = generator.NewGuid().ToString().Split('-')[3];
            Assert.Equal(fourthGroup, generator.P2b3Guid.ToString("x4"));
        }
    }
}
