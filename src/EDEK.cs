using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Microsoft.Xades;
using System.Net;
using EDEKDLL.bramka;
using System.Runtime.InteropServices;
using System.IO;

namespace EDEKDLL
{
    /// <summary>
    /// Klasa wystawiająca metody udostępniane w DLLu
    /// </summary>
    internal static class EDEK
    {        

        /// <summary>
        /// Zwraca url bramki do której klient ma wysyłać pliki Jeżeli istnieje plik INI wraz z opcją debug ustawioną na "T" - zwrócony zostanie url bramki weryfikacyjnej
        /// </summary>
        /// <param name="bramka">Pointer do wysyłanego stringa.</param>
        /// <param name="bramkaLen">Długość stringa.</param>
        /// <returns>Stała oznaczająca rodzaj bramki: 1 - bramka weryfikacyjna, 0 - bramka produkcyjna</returns>
        public static int GetTypBramki(IntPtr bramka, IntPtr bramkaLen)
        {
            int ret;
            string retValue = string.Empty;

            if (UseTestGate())
            {
                ret = 1;
                retValue = Properties.Settings.Default.EDEK_bramka_GateService;
            }
            else
            {
                ret = 0;
                retValue = Properties.Settings.Default.EDEK_bramka_glowna_GateService;
            }

            byte[] sourceBytes = Encoding.Convert(Encoding.UTF8, Encoding.Default, Encoding.UTF8.GetBytes(retValue));
            for (int i = 0; i < sourceBytes.Length; i++)
                System.Runtime.InteropServices.Marshal.WriteByte(bramka, i, sourceBytes[i]);

            System.Runtime.InteropServices.Marshal.WriteInt32(bramkaLen, sourceBytes.Length);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return ret;
        }

        /// <summary>
        /// Wysyła dokument do bramki.
        /// </summary>
        /// <param name="deklaracja">Pointer do stringa - deklaracji w formie XMLA</param>
        /// <param name="certyfikatNumer">Serial number certyfikatu, za pomocą którego realizowany bedzie podpis (opcjonalnie).</param>
        /// <param name="refId">Identyfikator UPO.</param>
        /// <param name="refIdLen">Rozmiar identyfikatora UPO.</param>
        /// <param name="status">STATUS.</param>
        /// <param name="statusOpis">Opis statusu.</param>
        /// <param name="statusOpisLen">Rozmiar opisu statusu.</param>
        /// <param name="deklaracjaPodpisana">Pointer do zwracanego podpisanego dokumentu (opcjonalnie).</param>
        /// <param name="deklaracjaPodpisanaLen">Rozmiar wracanego podpisanego dokumentu (opcjonalnie).</param>
        /// <param name="outCertyfikatNumer">Pointer do zwracanego Serial number certyfikatu, za pomocą którego realizowany był podpis</param>
        /// <param name="outCertyfikatNumerLen">Rozmiar zwracanego Serial number certyfikatu, za pomocą którego realizowany był podpis</param>
        /// <returns>
        /// Informacja czy status wskazuje na pomyślne przyjęcie deklaracji do przetwarzania.
        /// </returns>
        public static bool WyslijDeklaracje(IntPtr deklaracja, IntPtr certyfikatNumer, IntPtr refId, IntPtr refIdLen, IntPtr status, IntPtr statusOpis, IntPtr statusOpisLen, IntPtr deklaracjaPodpisana, IntPtr deklaracjaPodpisanaLen, [Out]IntPtr outCertyfikatNumer, IntPtr outCertyfikatNumerLen)
        {
            string certserial = string.Empty;
            string retRefID = string.Empty;
            int retStatus = 0;
            string retStatusOpis = string.Empty;
            if (Marshal.PtrToStringAnsi(certyfikatNumer) != string.Empty)
            {
               certserial = Marshal.PtrToStringAnsi(certyfikatNumer);
            }
            X509Certificate2 cert = getActiveCertificate(certserial);
            if (cert != null)
            {
                string sourceString = Marshal.PtrToStringAnsi(deklaracja);
                sourceString = Encoding.UTF8.GetString(Encoding.Default.GetBytes(sourceString));
                XmlDocument signedDoc = null;
                sendDocumentResponse response = null;
                try
                {
                    signedDoc = SignDoc(getDocument(sourceString), cert);
                    if (signedDoc != null)
                    {
                        byte[] signedDocBytes = System.Text.Encoding.UTF8.GetBytes(signedDoc.OuterXml);

                        if (deklaracjaPodpisana != IntPtr.Zero)
                            for (int i = 0; i < signedDocBytes.Length; i++)
                                Marshal.WriteByte(deklaracjaPodpisana, i, signedDocBytes[i]);

                        if (deklaracjaPodpisanaLen != IntPtr.Zero)
                            Marshal.WriteInt32(deklaracjaPodpisanaLen, signedDocBytes.Length);
                        response = SendDocument(signedDoc, new GateService(UseTestGate()));
                        if ( response != null )
                        {
                            retRefID = response.refId;
                            retStatusOpis = response.statusOpis;
                            retStatus = response.status;
                        }

                        byte[] certserialBArray = System.Text.Encoding.Default.GetBytes(cert.SerialNumber);
                        for (int i = 0; i < certserialBArray.Length; i++) 
                            Marshal.WriteByte(outCertyfikatNumer, i, certserialBArray[i]);
                        Marshal.WriteInt32(outCertyfikatNumerLen, certserialBArray.Length);
                        cert = null;
                    }
                }
                catch (WebException wex)
                {
                    if (wex.Status == WebExceptionStatus.ProtocolError && wex.Response != null
                        && ((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.NotFound)
                    {
                        retStatusOpis = "ERROR: Usługa nie jest dostępna.";
                        retStatus = -3;
                    }
                    else
                    {
                        retStatusOpis = "ERROR: " + wex.Message;
                        retStatus = -2;
                    }

                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("BŁAD W DLL(C#): " + ex.Message + " ");
                    retStatusOpis = "ERROR: " + ex.Message;
                    retStatus = -2;
                }                
            }
            else
            {
                retStatusOpis = "ERROR: Niepoprawny/niewybrany certyfikat.";
                retStatus = -1;
            }

            Marshal.WriteInt32(status, retStatus);
            byte[] statusOpisBytes = System.Text.Encoding.Convert(Encoding.UTF8, Encoding.Default, Encoding.UTF8.GetBytes(retStatusOpis));
            for (int i = 0; i < statusOpisBytes.Length; i++)
                Marshal.WriteByte(statusOpis, i, statusOpisBytes[i]);

            Marshal.WriteInt32(statusOpisLen, statusOpisBytes.Length);

            byte[] refIdBytes = System.Text.Encoding.Default.GetBytes(retRefID);
            for (int i = 0; i < refIdBytes.Length; i++)
                Marshal.WriteByte(refId, i, refIdBytes[i]);

            Marshal.WriteInt32(refIdLen, refIdBytes.Length);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return (retStatus > 0);
        }

        /// <summary>
        /// Pobiera UPO z serwera używając metody requestUPO
        /// </summary>
        /// <param name="refId">Numer RefId które zostało zwrócone z sendDocument</param>
        /// <param name="status">STATUS.</param>
        /// <param name="statusOpis">Opis statusu.</param>
        /// <param name="statusOpisLen">Rozmiar opisu statusu.</param>
        /// <param name="upo">Pobrane UPO.</param>
        /// <param name="upoLen">Rozmiar pobranego UPO.</param>
        public static void PobierzUPO(IntPtr refId, IntPtr status, IntPtr statusOpis, IntPtr statusOpisLen, IntPtr upo, IntPtr upoLen)
        {
            string szRefId = string.Empty;
            requestUPOResponse response = null;
            try
            {
                GateService gs = null;
                requestUPO request = null;

                szRefId = Marshal.PtrToStringAnsi(refId);
                gs = new GateService(UseTestGate());
                request = new requestUPO();
                request.refId = szRefId;

                response = gs.requestUPO(request);

                Marshal.WriteInt32(status, response.status);

                if (response.statusOpis != string.Empty)
                {
                    try
                    {
                        byte[] statusOpisBytes = System.Text.Encoding.Convert(Encoding.UTF8, Encoding.Default, Encoding.UTF8.GetBytes(response.statusOpis));
                        for (int i = 0; i < statusOpisBytes.Length; i++)
                            Marshal.WriteByte(statusOpis, i, statusOpisBytes[i]);

                        Marshal.WriteInt32(statusOpisLen, statusOpisBytes.Length);
                    }
                    catch
                    {
                        Marshal.WriteInt32(statusOpisLen, 0);
                    }
                }
                else
                {
                    Marshal.WriteInt32(statusOpisLen, 0);
                }
                if (response.upo != string.Empty)
                {
                    try
                    {
                        byte[] upoBytes = System.Text.Encoding.UTF8.GetBytes(response.upo);
                        for (int i = 0; i < upoBytes.Length; i++)
                            Marshal.WriteByte(upo, i, upoBytes[i]);

                        Marshal.WriteInt32(upoLen, upoBytes.Length);
                    }
                    catch
                    {
                        Marshal.WriteInt32(upoLen, 0);
                    }
                }
                else
                {
                    Marshal.WriteInt32(upoLen, 0);
                }
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("BŁAD W DLL(C#): " + ex.Message + " ");

                string error = "WYSTAPIL BLAD: " + ex.GetType() + " " + ex.Message;
                byte[] errorBytes = System.Text.Encoding.Convert(Encoding.UTF8, Encoding.Default, Encoding.UTF8.GetBytes(error));
                for (int i = 0; i < errorBytes.Length; i++)
                {
                    System.Runtime.InteropServices.Marshal.WriteByte(statusOpis, i, errorBytes[i]);
                }

                System.Runtime.InteropServices.Marshal.WriteInt32(statusOpisLen, errorBytes.Length);
                Marshal.WriteInt32(upoLen, 0);

                Marshal.WriteInt32(status, 304);
            }
        }
        /// <summary>
        /// Odczytuje zawartość pliku
        /// </summary>
        /// <param name="fileName">Nazwa pliku do odczytu</param>
        /// <returns>Tablica bajtów odczytana z pliku</returns>
        internal static byte[] ReadFile(string fileName)
        {
            FileStream inStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);

            int dataLength = (int)inStream.Length;
            Byte[] data = new Byte[dataLength];

            dataLength = inStream.Read(data, 0, dataLength);
            inStream.Close();
            return data;
        }

        /// <summary>
        /// Odczytuje z pliku INI opcję debug
        /// </summary>
        /// <returns>Zwraca True jeśli opcja debug jest ustawiona na "T" w sekcji CONFIG</returns>
        public static bool UseTestGate()
        {
            bool ret = false;
            if (File.Exists("EDEK.ini"))
            {
                IniFile MyIni = new IniFile("EDEK.ini");
                if (MyIni.KeyExists("debug", "CONFIG"))
                {
                    string sKeyValue = MyIni.Read("debug", "CONFIG");
                    if (sKeyValue == "T")
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Przekształca jawny tekst do postaci Base64
        /// </summary>
        /// <param name="plainText">Jawny tekst</param>
        /// <returns>Tekst w postaci Base64</returns>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.Default.GetBytes(plainText); 
            return System.Convert.ToBase64String(plainTextBytes);
        }  

        /// <summary>
        /// Wczytuje dokument(y) XML na podstawie listy wskazanych ścieżek (na wypadek gdyby dany klient wygenerował PRE i ZAŁ w osobne pliki XML).
        /// </summary>
        /// <param name="xmlFilePaths">Lista ścieżek do dokumentów XML.</param>
        /// <returns>Lista wczytanych dokumentów XML.</returns>
        private static List<XmlDocument> getDocuments(string[] xmlFilePaths)
        {
            List<XmlDocument> lResult = new List<XmlDocument>();

            foreach (string s in xmlFilePaths)
            {
                if (File.Exists(s))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.PreserveWhitespace = true;
                    doc.Load(s);
                    lResult.Add(doc);
                }
            }

            return lResult;
        }

        /// <summary>
        /// Tworzy obiekt reprezetujący dokument XML na podstawie podanego stringa.
        /// </summary>
        /// <param name="xmlFileContent">Dokument XML jako string.</param>
        /// <returns>Obiekt XML reprezentujący dokument przekazany jako string.</returns>
        private static XmlDocument getDocument(string xmlFileContent)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.PreserveWhitespace = true;
            doc.LoadXml(xmlFileContent);

            return doc;
        }

        /// <summary>
        /// Metoda zwraca certyfikat z magazynu użytkownika - wskazany numerem seryjnym albo wybrany przez użytkownika.
        /// </summary>
        /// <returns>Wybrany certyfikat lub null.</returns>
        private static X509Certificate2 getActiveCertificate(string serial = "")
        {
            X509Certificate2 certResult = null;

            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);

            if (helper.IsEmpty(serial))
            {
                X509Certificate2Collection validCertificates = store.Certificates.Find(
                    X509FindType.FindByTimeValid, DateTime.Now, false);
                X509Certificate2Collection scollection = X509Certificate2UI.SelectFromCollection(
                    validCertificates, "Wybór certyfikatu", "Wybierz certyfikat zgodny z kartą którą posiadasz oraz poprawną datą ważności", X509SelectionFlag.SingleSelection);

                if (scollection.Count > 0)
                    certResult = scollection[0];

                return certResult;
            }
            else
            {
                X509Certificate2Collection col = store.Certificates.Find(X509FindType.FindBySerialNumber, serial, false);
                return col.Count > 0 ? col[0] : null;
            }
        }

        /// <summary>
        /// Podpisuje zadany dokument.
        /// </summary>
        /// <param name="xmlDocToSign">Dokument do podpisania.</param>
        /// <param name="cert">Certyfikat.</param>
        /// <returns>Podpisany dokument.</returns>
        private static XmlDocument SignDoc(XmlDocument xmlDocToSign, X509Certificate2 cert)
        {
            // obiekt signedXml odpowiedzialny za procedurę podpisu
            XadesSignedXml signedXml = new XadesSignedXml();

            // ustalamy Id podpisu, za pomocą którego nastąpi odwołanie się
            // z właściwości XAdES do struktury podpisu
            signedXml.Signature.Id = "Dok-Podpis-0";

            // przejście z xml-dsig do XAdES
            XadesObject xadesObject = new XadesObject();

            xadesObject.QualifyingProperties.Id = "Dok-qp-0";
            xadesObject.QualifyingProperties.Target = "#" + signedXml.Signature.Id;
            xadesObject.QualifyingProperties.SignedProperties.Id = "Dok-qp-sp-0";

            // czas podpisu ustawiamy na czas lokalny
            xadesObject.QualifyingProperties.SignedProperties.SignedSignatureProperties.SigningTime = DateTime.Now;


            // klucz prywatny certyfikatu użyty do podpisu
            signedXml.SigningKey = cert.PrivateKey;

            // ustalamy, w jaki sposób będziemy identyfikować podpisującego -
            // publicznym certyfikatem
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.Id = "Dok-ki-0";
            KeyInfoX509Data kix509data = new KeyInfoX509Data(cert);
            keyInfo.AddClause(kix509data);
            signedXml.KeyInfo = keyInfo;

            // dodatkowo w elemencie SigningCertificate zamieszczamy informacje o certyfikacie (klucz publiczny)
            Cert c = new Cert();
            // Ustawienie metody użytej do obliczenia skrótu certyfikatu.
            c.CertDigest.DigestMethod.Algorithm = "http://www.w3.org/2000/09/xmldsig#sha1";
            // Ustawienie skrótu certyfikatu.
            c.CertDigest.DigestValue = cert.GetCertHash();
            c.IssuerSerial.X509IssuerName = cert.Issuer;
            c.IssuerSerial.X509SerialNumber = cert.SerialNumber;
            xadesObject.QualifyingProperties.SignedProperties.SignedSignatureProperties.SigningCertificate.CertCollection.Add(c);

            // domniemana polityka podpisu
            xadesObject.QualifyingProperties.SignedProperties.SignedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied = true;
            // obiekt DataObjectFormat przechowuje informację o formacie danych podpisywanego dokumentu
            // (czyli Content-Type) oraz odwołanie do podpisywanego obiektu
            DataObjectFormat dataObjectFormat = new DataObjectFormat();
            dataObjectFormat.MimeType = "text/plain";
            dataObjectFormat.Encoding = "http://www.w3.org/2000/09/xmldsig#base64";
            dataObjectFormat.ObjectReferenceAttribute = "#Dokument";
            // SignedDataObjectProperties to "opakowanie" dla wymienionego obiektu DataObjectFormat
            xadesObject.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormatCollection.Add(dataObjectFormat);
            // dodanie obiektu XAdES do podpisu
            signedXml.AddXadesObject(xadesObject);

            // ustawienie Id na SignedInfo
            signedXml.Signature.SignedInfo.Id = "Dok-SignedInfo-0";

            // podpisywany dokument umieszczamy jako obiekt DataObject w strukturze podpisu
            System.Security.Cryptography.Xml.DataObject dataObject = new System.Security.Cryptography.Xml.DataObject("Dokument", "text/plain", "", xmlDocToSign.DocumentElement);

            // po utworzeniu obiektu przypisujemy go do kolekcji obiektów w strukturze Signature
            signedXml.AddObject(dataObject);

            // odwołanie do podpisywanego obiektu
            // URI jest kluczowe - wskazuje na ID obiektu, który chcemy podpisać
            Reference documentReference = new Reference();
            documentReference.Id = "Dok-Ref-0";
            documentReference.Uri = "#Dokument";  // URI - id obiektu DataObject

            signedXml.AddReference(documentReference);

            // Łączy podpisywany dokument z podpisującym certyfikatem.
            signedXml.ComputeSignature();

            XmlDocument signedDoc = new XmlDocument();
            signedDoc.PreserveWhitespace = true;
            signedDoc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + signedXml.GetXml().OuterXml);

            return signedDoc;
        }

        /// <summary>
        /// Wysyła dokument do serwera bramki.
        /// </summary>
        /// <param name="doc">Dokument do wysłania.</param>
        /// <param name="gs">Klient usługi bramki.</param>
        /// <returns>Wynik wysyłania.</returns>
        private static sendDocumentResponse SendDocument(XmlDocument doc, GateService gs)
        {
            sendDocument callSendDocument = new sendDocument();
            callSendDocument.document = System.Text.Encoding.UTF8.GetBytes(doc.OuterXml);
            sendDocumentResponse response = gs.sendDocument(callSendDocument);
            callSendDocument = null;
            return response;
        }

    }
}
