/*
 * Produces an enveloping XAdES signature over an XML file. The user picks one certificate from a
 * filtered list in the Windows store, and the key comes either from that certificate or from an
 * encrypted PEM file decoded by RSA.FromPem. The file's root element is placed inside a ds:Object,
 * and the single reference points to that object. All element IDs come from one
 * SimilarGuidGenerator, so they share their leading groups. The signature element's XML is
 * returned as a string.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Microsoft.Xades;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace EDEKDLL
{
    class Podpis
    {
        /// <summary>
        /// src is passed to XmlDocument.Load, so it is a path or URI of the document, not its text.
        /// When the user selects nothing, none of the signing steps run and an empty string is
        /// returned.
        /// </summary>
        public string Podpisz(string src)
        {
            // One generator instance serves every ID. The first call fixes the first four groups
            // and later calls vary only the final group, so each ID is unique within this
            // signature yet visibly related to the others.
            SimilarGuidGenerator similarGuidGenerator = new SimilarGuidGenerator();
            Guid SignatureGuid = similarGuidGenerator.NewGuid();
            Guid SignedPropertiesGuid = similarGuidGenerator.NewGuid();
            Guid SignedInfoGuid = similarGuidGenerator.NewGuid();
            Guid ObjectGuid = similarGuidGenerator.NewGuid();
            Guid ObjectGuid1 = similarGuidGenerator.NewGuid();
            Guid ObjectGuid2 = similarGuidGenerator.NewGuid();

            similarGuidGenerator = null;

            X509Certificate2 certificate = null;
            X509Store store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);
            // Only certificates in the CurrentUser intermediate authority store whose issuer name
            // contains the fixed string are offered. Because validOnly is false, expired or
            // untrusted ones are listed too.
            X509Certificate2Collection fcollection = store.Certificates.Find(X509FindType.FindByIssuerName, "example-issuer", false);
            // SingleSelection means at most one certificate comes back, and cancelling yields an
            // empty collection.
            X509Certificate2Collection scollection = X509Certificate2UI.SelectFromCollection(fcollection, "Poprawne certyfikaty", "Kolekcja poprawnych certyfikatow", X509SelectionFlag.SingleSelection);
            XadesSignedXml xadesSignedXml = new XadesSignedXml();
            if (scollection.Count > 0)
            {
                certificate = scollection[0];
            }
            if (certificate != null)
            {

                // The fallback key file must sit in the same folder as the executing assembly.
                // RSA.FromPem only decodes a 3DES-CBC encrypted RSA private key and otherwise
                // throws or returns null.
                if (certificate.PrivateKey == null)
                {
                    string dll_path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    certificate = certificate.CopyWithPrivateKey(EDEKDLL.RSA.FromPem(Encoding.ASCII.GetString(File.ReadAllBytes(dll_path + "\\Certificate-Request.key")), "KEY_PASSWORD_PLACEHOLDER"));
                }
                //Podpis XMLDSig

                xadesSignedXml.Signature.Id = "ID-" + SignatureGuid.ToString();

                //Podpis XAdES
                XadesObject xadesObject = new XadesObject();
                QualifyingProperties qualifyingProperties = new QualifyingProperties();
                // Target ties the qualifying properties to the Signature element through the same
                // ID string set above.
                qualifyingProperties.Target = "ID-" + SignatureGuid.ToString();

                qualifyingProperties.SignedProperties.Id = "ID-" + SignedPropertiesGuid.ToString();

                Cert cert = new Cert();
                // GetCertHash returns the SHA-1 hash of the encoded certificate, which is why the
                // digest method is declared as SHA-1.
                cert.CertDigest.DigestMethod.Algorithm = "http://www.w3.org/2000/09/xmldsig#sha1";
                cert.CertDigest.DigestValue = certificate.GetCertHash();


                cert.IssuerSerial.X509IssuerName = certificate.Issuer;
                cert.IssuerSerial.X509SerialNumber = certificate.SerialNumber;
                qualifyingProperties.SignedProperties.SignedSignatureProperties.SigningCertificate.CertCollection.Add(cert);


                qualifyingProperties.SignedProperties.SignedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied = true;

                xadesObject.QualifyingProperties = qualifyingProperties;

                xadesSignedXml.AddXadesObject(xadesObject);

                XmlDocument signedDocument = new XmlDocument();
                // Whitespace is kept so the element wrapped below is digested exactly as it
                // appears in the file.
                signedDocument.PreserveWhitespace = true;

                signedDocument.Load(src);
                // tutaj tworzymy strukturę XML Podpisu (pisany w XMLDSIG)
                KeyInfo keyInfo = new KeyInfo();
                xadesSignedXml.SigningKey = certificate.PrivateKey;
                KeyInfoX509Data keyInfoData = new KeyInfoX509Data(certificate);
                keyInfo.AddClause(keyInfoData);
                xadesSignedXml.KeyInfo = keyInfo;
                xadesSignedXml.Signature.SignedInfo.Id = "ID-" + SignedInfoGuid.ToString();

                // The input's whole root element is embedded in a ds:Object. This makes the
                // signature enveloping: the output contains the document instead of being inserted
                // into it.
                System.Security.Cryptography.Xml.DataObject dataObject = new System.Security.Cryptography.Xml.DataObject("ID-" + ObjectGuid1.ToString(), "text/xml", "", signedDocument.DocumentElement);

                xadesSignedXml.AddObject(dataObject);

                Reference reference = new Reference();
                reference.Type = "typ_referencji";
                reference.Id = "ID-" + ObjectGuid2.ToString();
                // The fragment URI points at the DataObject's Id, so this reference digests the
                // embedded document. Its own Id differs because ObjectGuid1 and ObjectGuid2 come
                // from separate generator calls.
                reference.Uri = "#ID-" + ObjectGuid1.ToString();
                xadesSignedXml.AddReference(reference);

                // ComputeSignature needs SigningKey, KeyInfo, the object and the reference all in
                // place, so it must stay last.
                xadesSignedXml.ComputeSignature();
            }

            return certificate != null ? xadesSignedXml.GetXml().OuterXml : string.Empty;
        }
    }
}
