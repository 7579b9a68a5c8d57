// Stand-in for the XAdES library (Microsoft.Xades): the qualifying properties that EDEKDLL fills in
// before signing. XadesSignedXml writes them as XAdES 1.3.2 XML; a value left unset is not written.
using System;
using System.Collections.Generic;

namespace Microsoft.Xades
{
    public class XadesObject
    {
        public QualifyingProperties QualifyingProperties { get; set; } = new QualifyingProperties();
    }

    public class QualifyingProperties
    {
        public string Id { get; set; }
        public string Target { get; set; }
        public SignedProperties SignedProperties { get; } = new SignedProperties();
    }

    public class SignedProperties
    {
        public string Id { get; set; }
        public SignedSignatureProperties SignedSignatureProperties { get; } = new SignedSignatureProperties();
        public SignedDataObjectProperties SignedDataObjectProperties { get; } = new SignedDataObjectProperties();
    }

    public class SignedSignatureProperties
    {
        public DateTime SigningTime { get; set; } = DateTime.Now;
        public SigningCertificate SigningCertificate { get; } = new SigningCertificate();
        public SignaturePolicyIdentifier SignaturePolicyIdentifier { get; } = new SignaturePolicyIdentifier();
    }

    public class SigningCertificate
    {
        public List<Cert> CertCollection { get; } = new List<Cert>();
    }

    public class SignaturePolicyIdentifier
    {
        public bool SignaturePolicyImplied { get; set; }
    }

    public class Cert
    {
        public CertDigest CertDigest { get; } = new CertDigest();
        public IssuerSerial IssuerSerial { get; } = new IssuerSerial();
    }

    public class CertDigest
    {
        public DigestMethod DigestMethod { get; } = new DigestMethod();
        public byte[] DigestValue { get; set; }
    }

    public class DigestMethod
    {
        public string Algorithm { get; set; }
    }

    public class IssuerSerial
    {
        public string X509IssuerName { get; set; }
        public string X509SerialNumber { get; set; }
    }

    public class SignedDataObjectProperties
    {
        public List<DataObjectFormat> DataObjectFormatCollection { get; } = new List<DataObjectFormat>();
    }

    public class DataObjectFormat
    {
        public string MimeType { get; set; }
        public string Encoding { get; set; }
        public string ObjectReferenceAttribute { get; set; }
    }
}
