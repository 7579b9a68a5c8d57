using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using EDEKDLL.bramka;
using Xunit;

namespace EDEKDLL.Tests
{
    /// <summary>
    /// The signing certificate with its key in CurrentUser/My, EDEK.ini choosing the test gateway, and
    /// the gateway's stand-in listening where the test gateway's URL points.
    /// </summary>
    public class GatewayFixture : IDisposable
    {
        public readonly string Serial = new X509Certificate2(PemTests.Data("signer.p12"), "test").SerialNumber;
        public readonly string Url;
        private readonly Process gateway;

        public GatewayFixture()
        {
            Host.Certmgr("-importKey -c -p test My signer.p12");
            Host.Certmgr("-add -c -p test My signer.p12");
            int port = Host.FreePort();
            Url = "http://localhost:" + port + "/uslugi/dokumenty/";
            string exe = Path.Combine(Path.GetDirectoryName(typeof(GatewayFixture).Assembly.Location), "Gateway.exe");
            gateway = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { UseShellExecute = false });
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("localhost", port))
                        break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            File.WriteAllText("EDEK.ini", "[CONFIG]\ndebug=T\n");
            UseTestGate(Url);
        }

        /// <summary>Points the test gateway's URL elsewhere, as a host's .exe.config would.</summary>
        public void UseTestGate(string url)
        {
            Properties.Settings.Default["EDEK_bramka_GateService"] = url;
        }

        public void Dispose()
        {
            UseTestGate("https://test-bramka.edeklaracje.gov.pl/uslugi/dokumenty/");
            File.Delete("EDEK.ini");
            gateway.Kill();
            gateway.Dispose();
        }
    }

    public class GatewayTests : IClassFixture<GatewayFixture>
    {
        internal const string Declaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
            + "<Deklaracja xmlns=\"http://crd.gov.pl/wzor/2023/12/29/13064/\"><P_1>Zażółć gęślą jaźń</P_1></Deklaracja>";
        private readonly GatewayFixture fixture;

        public GatewayTests(GatewayFixture fixture)
        {
            this.fixture = fixture;
        }

        internal static XmlDocument Verified(string signature)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.LoadXml(signature);
            SignedXml signedXml = new SignedXml(document);
            signedXml.LoadXml(document.DocumentElement);
            Assert.True(signedXml.CheckSignature());
            Assert.Equal(2, signedXml.SignedInfo.References.Count);
            return document;
        }

        [Fact]
        public void WyslijDeklaracje_SignsAndSends_PobierzUPO_GivesReceiptOfSignedDocument()
        {
            Host.Sent sent = Host.Send(Declaration, fixture.Serial);
            Assert.True(sent.Result);
            Assert.Equal(301, sent.Status);
            Assert.Equal("Dokument w trakcie przetwarzania, sprawdź wynik następnej weryfikacji dokumentu", sent.StatusText);
            Assert.Matches("^[0-9a-f]{32}$", sent.RefId);
            Assert.Equal(fixture.Serial, sent.Serial);
            XmlDocument signed = Verified(sent.Signed);
            XmlElement dokument = (XmlElement)signed.DocumentElement.SelectSingleNode("*[local-name()='Object'][@Id='Dokument']");
            Assert.Equal("Zażółć gęślą jaźń", dokument.InnerText);

            string text, upo;
            Assert.Equal(200, Host.GetUpo(sent.RefId, out text, out upo));
            Assert.Equal("Przetwarzanie dokumentu zakończone poprawnie, pobierz UPO", text);
            string digest = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(sent.Signed)));
            Assert.Contains(">" + digest + "<", upo);
            Assert.Contains(sent.RefId, upo);

            Assert.NotEqual(sent.RefId, Host.Send(Declaration, fixture.Serial).RefId);
            // without the optional buffers for the signed document it is sent all the same; if it
            // failed first, the message box it shows is closed
            using (CancellationTokenSource sending = new CancellationTokenSource())
            {
                Thread answer = Host.Answer(true, sending.Token);
                Host.Sent unwritten = Host.Send(Declaration, fixture.Serial, false);
                sending.Cancel();
                answer.Join();
                Assert.Equal(301, unwritten.Status);
                Assert.Equal("", unwritten.Signed);
            }
            Assert.Equal(300, Host.GetUpo("0123456789abcdef0123456789abcdef", out text, out upo));
            Assert.Equal("Brak dokumentu", text);
            Assert.Equal("", upo);
        }

        [Fact]
        public void GateService_SendsUnsignedAndWithAttachment_RequestUPOGivesReceiptOfBytesSent()
        {
            GateService gate = new GateService(true);
            byte[] document = Encoding.UTF8.GetBytes(Declaration);
            sendUnsignDocumentResponse unsigned = gate.sendUnsignDocument(new sendUnsignDocument { document = document });
            sendDocumentWithAttachmentResponse attached = gate.sendDocumentWithAttachment(
                new sendDocumentWithAttachment { document = document, attachment = Encoding.UTF8.GetBytes("załącznik") });
            Assert.Equal(301, unsigned.status);
            Assert.Equal(301, attached.status);
            Assert.Matches("^[0-9a-f]{32}$", unsigned.refId);
            Assert.Matches("^[0-9a-f]{32}$", attached.refId);
            Assert.NotEqual(unsigned.refId, attached.refId);

            requestUPOResponse upo = gate.requestUPO(new requestUPO { refId = unsigned.refId });
            Assert.Equal(200, upo.status);
            Assert.Contains(">" + Convert.ToBase64String(SHA1.Create().ComputeHash(document)) + "<", upo.upo);
            // with no arguments it is the production gateway's client, as with new GateService(false)
            Assert.Equal(Properties.Settings.Default.EDEK_bramka_glowna_GateService, new GateService().Url);
        }

        [Fact]
        public void WyslijDeklaracje_WithoutSerial_CancelledPickerGivesMinusOne()
        {
            Thread answer = Host.Answer(false);
            Host.Sent sent = Host.Send(Declaration, "");
            answer.Join();
            Assert.False(sent.Result);
            Assert.Equal(-1, sent.Status);
            Assert.Equal("ERROR: Niepoprawny/niewybrany certyfikat.", sent.StatusText);
        }

        [Fact]
        public void WyslijDeklaracje_ReportsUnknownCertificateMissingServiceServerErrorAndNoGateway()
        {
            Host.Sent sent = Host.Send(Declaration, "0102030405");
            Assert.False(sent.Result);
            Assert.Equal(-1, sent.Status);
            Assert.Equal("ERROR: Niepoprawny/niewybrany certyfikat.", sent.StatusText);
            try
            {
                fixture.UseTestGate(fixture.Url.Replace("/uslugi/dokumenty/", "/uslugi/"));
                sent = Host.Send(Declaration, fixture.Serial);
                Assert.False(sent.Result);
                Assert.Equal(-3, sent.Status);
                Assert.Equal("ERROR: Usługa nie jest dostępna.", sent.StatusText);

                using (HttpListener server = new HttpListener())
                {
                    string url = "http://localhost:" + Host.FreePort() + "/uslugi/dokumenty/";
                    server.Prefixes.Add(url);
                    server.Start();
                    server.BeginGetContext(request =>
                    {
                        HttpListenerResponse response = server.EndGetContext(request).Response;
                        response.StatusCode = 503;
                        response.Close();
                    }, null);
                    fixture.UseTestGate(url);
                    sent = Host.Send(Declaration, fixture.Serial);
                }
                Assert.False(sent.Result);
                Assert.Equal(-2, sent.Status);
                Assert.StartsWith("ERROR: The request failed with HTTP status", sent.StatusText);

                fixture.UseTestGate("http://localhost:" + Host.FreePort() + "/uslugi/dokumenty/");
                sent = Host.Send(Declaration, fixture.Serial);
                Assert.False(sent.Result);
                Assert.Equal(-2, sent.Status);
                Assert.StartsWith("ERROR: ", sent.StatusText);
                Assert.Equal("", sent.RefId);
            }
            finally
            {
                fixture.UseTestGate(fixture.Url);
            }
        }
    }
}
