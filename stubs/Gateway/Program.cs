// Stand-in for the e-Deklaracje gateway (GateService, SOAP 1.1 document/literal bare). It listens on
// http://localhost:PORT/uslugi/dokumenty/, keeps what it receives in memory, checks each document
// (XML, and for signed documents its XML signature) and answers requestUPO with a small receipt
// computed from what was received. Any other path answers HTTP 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Gateway
{
    internal static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Xsd = "https://bramka.e-deklaracje.mf.gov.pl/xsd";

        private class Received
        {
            public byte[] Document;
            public byte[] Attachment;
            public int Status;
            public DateTime Arrived;
        }

        private static readonly Dictionary<string, Received> received = new Dictionary<string, Received>();

        private static readonly Dictionary<int, string> statusTexts = new Dictionary<int, string>
        {
            { 200, "Przetwarzanie dokumentu zakończone poprawnie, pobierz UPO" },
            { 300, "Brak dokumentu" },
            { 301, "Dokument w trakcie przetwarzania, sprawdź wynik następnej weryfikacji dokumentu" },
            { 403, "Dokument z niepoprawnym podpisem" },
            { 408, "Dokument zawiera błędy uniemożliwiające jego przetworzenie" },
        };

        private static void Main(string[] args)
        {
            int port = int.Parse(args[0], CultureInfo.InvariantCulture);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Gateway stand-in: http://localhost:{0}/uslugi/dokumenty/", port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            if (context.Request.Url.AbsolutePath.TrimEnd('/') != "/uslugi/dokumenty")
            {
                context.Response.StatusCode = 404;
                return;
            }
            XElement request = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
            string operation = request.Name.LocalName;
            XElement answer = new XElement(Xsd + (operation + "Response"));
            if (operation == "requestUPO")
            {
                Received document;
                string refId = (string)request.Element(Xsd + "refId") ?? "";
                int status = received.TryGetValue(refId, out document) ? document.Status : 300;
                if (status == 200)
                    answer.Add(new XElement(Xsd + "upo", Upo(refId, document)));
                answer.Add(new XElement(Xsd + "status", status), new XElement(Xsd + "statusOpis", statusTexts[status]));
            }
            else if (operation == "sendDocument" || operation == "sendDocumentWithAttachment" || operation == "sendUnsignDocument")
            {
                Received document = new Received();
                document.Document = Convert.FromBase64String((string)request.Element(Xsd + "document") ?? "");
                string attachment = (string)request.Element(Xsd + "attachment");
                document.Attachment = attachment == null ? null : Convert.FromBase64String(attachment);
                document.Status = Check(document.Document, operation != "sendUnsignDocument");
                document.Arrived = DateTime.Now;
                string refId = Guid.NewGuid().ToString("N");
                received.Add(refId, document);
                answer.Add(new XElement(Xsd + "refId", refId), new XElement(Xsd + "status", 301), new XElement(Xsd + "statusOpis", statusTexts[301]));
            }
            else
            {
                context.Response.StatusCode = 500;
                answer = new XElement(Soap + "Fault", new XElement("faultcode", "soapenv:Client"), new XElement("faultstring", "Unknown operation " + operation));
            }

            XDocument envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap.NamespaceName), new XElement(Soap + "Body", answer)));
            byte[] bytes = new UTF8Encoding(false).GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The status that requestUPO will give: 200, 403 (signature) or 408 (not XML).</summary>
        private static int Check(byte[] bytes, bool signed)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.XmlResolver = null;
            try
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                    document.Load(stream);
            }
            catch (XmlException)
            {
                return 408;
            }
            if (!signed)
                return 200;
            try
            {
                XmlElement signature = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
                if (signature == null)
                    return 403;
                SignedXml signedXml = new SignedXml(document);
                signedXml.LoadXml(signature);
                return signedXml.CheckSignature() ? 200 : 403;
            }
            catch (Exception)
            {
                return 403;
            }
        }

        private static string Upo(string refId, Received document)
        {
            string digest;
            using (SHA1 sha1 = SHA1.Create())
                digest = Convert.ToBase64String(sha1.ComputeHash(document.Document));
            return new XElement("Potwierdzenie",
                new XElement("NumerReferencyjny", refId),
                new XElement("SkrotDokumentu", new XAttribute("algorytm", "SHA-1"), digest),
                new XElement("DataWplyniecia", document.Arrived.ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture))
            ).ToString(SaveOptions.DisableFormatting);
        }
    }
}
