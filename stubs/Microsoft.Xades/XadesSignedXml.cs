// Stand-in for the XAdES library (Microsoft.Xades): a SignedXml that writes the qualifying
// properties of its XadesObject into a ds:Object of the signature, references their
// SignedProperties and signs them together with the other references.
using System;
using System.Globalization;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Microsoft.Xades
{
    public class XadesSignedXml : SignedXml
    {
        public const string XadesNamespaceUri = "http://uri.etsi.org/01903/v1.3.2#";
        public const string SignedPropertiesType = "http://uri.etsi.org/01903#SignedProperties";

        private XadesObject xadesObject;
        // The qualifying properties as they will stand in the signature (ds:Signature/ds:Object),
        // so that they are canonicalized with the same namespaces in scope when signed and verified.
        private XmlDocument xadesDocument;

        public void AddXadesObject(XadesObject xadesObject)
        {
            this.xadesObject = xadesObject;
        }

        public new void ComputeSignature()
        {
            if (xadesObject != null)
            {
                xadesDocument = new XmlDocument();
                xadesDocument.PreserveWhitespace = true;
                XmlElement signature = xadesDocument.CreateElement("Signature", XmlDsigNamespaceUrl);
                xadesDocument.AppendChild(signature);
                XmlElement obj = Add(signature, XmlDsigNamespaceUrl, "Object");
                WriteQualifyingProperties(obj, xadesObject.QualifyingProperties);

                DataObject dataObject = new DataObject();
                dataObject.Data = obj.ChildNodes;
                AddObject(dataObject);

                Reference reference = new Reference("#" + xadesObject.QualifyingProperties.SignedProperties.Id);
                reference.Type = SignedPropertiesType;
                AddReference(reference);
                xadesObject = null;
            }
            base.ComputeSignature();
        }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            XmlElement element = base.GetIdElement(document, idValue);
            if (element == null && xadesDocument != null)
                element = base.GetIdElement(xadesDocument, idValue);
            return element;
        }

        private static void WriteQualifyingProperties(XmlElement parent, QualifyingProperties properties)
        {
            XmlElement qualifying = Add(parent, XadesNamespaceUri, "QualifyingProperties");
            SetAttribute(qualifying, "Id", properties.Id);
            SetAttribute(qualifying, "Target", properties.Target);

            XmlElement signedProperties = Add(qualifying, XadesNamespaceUri, "SignedProperties");
            SetAttribute(signedProperties, "Id", properties.SignedProperties.Id);

            SignedSignatureProperties signatureProperties = properties.SignedProperties.SignedSignatureProperties;
            XmlElement signatureElement = Add(signedProperties, XadesNamespaceUri, "SignedSignatureProperties");
            Add(signatureElement, XadesNamespaceUri, "SigningTime",
                signatureProperties.SigningTime.ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture));
            if (signatureProperties.SigningCertificate.CertCollection.Count > 0)
            {
                XmlElement signingCertificate = Add(signatureElement, XadesNamespaceUri, "SigningCertificate");
                foreach (Cert cert in signatureProperties.SigningCertificate.CertCollection)
                {
                    XmlElement certElement = Add(signingCertificate, XadesNamespaceUri, "Cert");
                    XmlElement digest = Add(certElement, XadesNamespaceUri, "CertDigest");
                    XmlElement digestMethod = Add(digest, XmlDsigNamespaceUrl, "DigestMethod");
                    SetAttribute(digestMethod, "Algorithm", cert.CertDigest.DigestMethod.Algorithm);
                    Add(digest, XmlDsigNamespaceUrl, "DigestValue",
                        cert.CertDigest.DigestValue == null ? null : Convert.ToBase64String(cert.CertDigest.DigestValue));
                    XmlElement issuerSerial = Add(certElement, XadesNamespaceUri, "IssuerSerial");
                    Add(issuerSerial, XmlDsigNamespaceUrl, "X509IssuerName", cert.IssuerSerial.X509IssuerName);
                    Add(issuerSerial, XmlDsigNamespaceUrl, "X509SerialNumber", cert.IssuerSerial.X509SerialNumber);
                }
            }
            if (signatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied)
            {
                XmlElement policy = Add(signatureElement, XadesNamespaceUri, "SignaturePolicyIdentifier");
                Add(policy, XadesNamespaceUri, "SignaturePolicyImplied");
            }

            SignedDataObjectProperties dataObjectProperties = properties.SignedProperties.SignedDataObjectProperties;
            if (dataObjectProperties.DataObjectFormatCollection.Count > 0)
            {
                XmlElement dataElement = Add(signedProperties, XadesNamespaceUri, "SignedDataObjectProperties");
                foreach (DataObjectFormat format in dataObjectProperties.DataObjectFormatCollection)
                {
                    XmlElement formatElement = Add(dataElement, XadesNamespaceUri, "DataObjectFormat");
                    SetAttribute(formatElement, "ObjectReference", format.ObjectReferenceAttribute);
                    Add(formatElement, XadesNamespaceUri, "MimeType", format.MimeType);
                    Add(formatElement, XadesNamespaceUri, "Encoding", format.Encoding);
                }
            }
        }

        private static XmlElement Add(XmlElement parent, string namespaceUri, string name)
        {
            string prefix = namespaceUri == XadesNamespaceUri ? "xades" : "";
            XmlElement element = parent.OwnerDocument.CreateElement(prefix, name, namespaceUri);
            parent.AppendChild(element);
            return element;
        }

        /// <summary>Adds an element holding the text, or nothing where the value was not set.</summary>
        private static void Add(XmlElement parent, string namespaceUri, string name, string text)
        {
            if (text != null)
                Add(parent, namespaceUri, name).InnerText = text;
        }

        private static void SetAttribute(XmlElement element, string name, string value)
        {
            if (value != null)
                element.SetAttribute(name, value);
        }
    }
}
