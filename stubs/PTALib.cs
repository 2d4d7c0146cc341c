// Stand-in for the PTA COM library (PTALib) that reads the USB key's certificates and signs and
// verifies with them. The key is the PFX store of Stubs.KeyStore; signatures are PKCS#7 made with
// System.Security's SignedCms. Only the members TelnovoSDK calls are here.
namespace PTALib
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using Stubs;

    public enum CERT_ENCODING
    {
        CERT_ENCODING_PEM = 2
    }

    public enum OPTION
    {
        OPT_BASE64 = 1,
        OPT_ATTACHED_SIG = 2
    }

    public class iTrusPTAExtClass
    {
        private readonly CertFilterClass filter = new CertFilterClass();

        public string Version
        {
            get { return typeof(iTrusPTAExtClass).Assembly.GetName().Version.ToString(); }
        }

        public CertFilterClass Filter
        {
            get { return this.filter; }
        }

        public CertificatesClass MyCertificates
        {
            get { return new CertificatesClass(KeyStore.Certificates()); }
        }

        /// <summary>
        /// Whether the base64 PKCS#7 signature verifies and holds the file's bytes.
        /// </summary>
        public bool VerifySignatureEx(string file, int blockSize, string signature, int flags, int hashAlg)
        {
            SignedCms cms = KeyStore.Decode(signature, true);
            return cms != null && cms.ContentInfo.Content.SequenceEqual(File.ReadAllBytes(file));
        }

        /// <summary>
        /// The certificates of the signature's signers, indexed from 1.
        /// </summary>
        public Certificates GetCertsFromSignStr(string signature, int option)
        {
            return new CertificatesClass(KeyStore.Decode(signature, false).SignerInfos.Cast<SignerInfo>().Select(s => s.Certificate).ToList());
        }

        /// <summary>
        /// The signer when the base64 PKCS#7 verifies and holds the message, else null.
        /// </summary>
        public Certificate VerifySignature(string msg, string p7, OPTION option)
        {
            SignedCms cms = KeyStore.Decode(p7, true);
            if (cms == null || !cms.ContentInfo.Content.SequenceEqual(Encoding.UTF8.GetBytes(msg)))
            {
                return null;
            }
            return new CertificateClass(cms.SignerInfos[0].Certificate);
        }
    }

    public class CertFilterClass
    {
        public void Clear()
        {
        }
    }

    public interface ICertificate
    {
        string Subject { get; }

        string Issuer { get; }

        string SerialNumber { get; }

        string CSP { get; }

        int KeyUsage { get; }

        string GetEncodedCert(CERT_ENCODING encoding);

        string SignFile(string path, OPTION option);
    }

    public interface Certificate : ICertificate
    {
    }

    public class CertificateClass : Certificate
    {
        private X509Certificate2 cert;

        public CertificateClass()
        {
        }

        internal CertificateClass(X509Certificate2 cert)
        {
            this.cert = cert;
        }

        public string Subject
        {
            get { return this.cert.Subject; }
        }

        public string Issuer
        {
            get { return this.cert.Issuer; }
        }

        public string SerialNumber
        {
            get { return this.cert.SerialNumber; }
        }

        public string CSP
        {
            get { return this.cert.HasPrivateKey ? this.cert.PrivateKey.ToString() : ""; }
        }

        public int KeyUsage
        {
            get
            {
                X509KeyUsageExtension usage = this.cert.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
                return usage == null ? 0 : (int)usage.KeyUsages;
            }
        }

        public DateTime ValidFrom
        {
            get { return this.cert.NotBefore; }
        }

        public DateTime ValidTo
        {
            get { return this.cert.NotAfter; }
        }

        public void CreateFromStream(string base64)
        {
            this.cert = new X509Certificate2(Convert.FromBase64String(base64));
        }

        public string GetEncodedCert(CERT_ENCODING encoding)
        {
            return "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(this.cert.RawData) + "\n-----END CERTIFICATE-----";
        }

        /// <summary>
        /// Attached PKCS#7 over the file's bytes, in base64 on one line.
        /// </summary>
        public string SignFile(string path, OPTION option)
        {
            return Convert.ToBase64String(KeyStore.Sign(this.cert, File.ReadAllBytes(path)));
        }
    }

    public interface Certificates
    {
        int Count { get; }

        object this[int index] { get; }
    }

    public class CertificatesClass : Certificates
    {
        private readonly List<X509Certificate2> certs;

        internal CertificatesClass(List<X509Certificate2> certs)
        {
            this.certs = certs;
        }

        public int Count
        {
            get { return this.certs.Count; }
        }

        /// <summary>
        /// Indexed from 1, as the COM collection is.
        /// </summary>
        public object this[int index]
        {
            get { return new CertificateClass(this.certs[index - 1]); }
        }
    }
}
