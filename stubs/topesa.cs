// Stand-in for the topesa certificate library. TCA.config stands in for its licence check and
// always refuses: the project holds a placeholder licence and no key is made for it. Certificate
// and Pkcs7 do the real work with System.Security's SignedCms and EnvelopedCms and the keys of
// Stubs.KeyStore. Only the members TelnovoSDK calls are here.
namespace topesa.topesa
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using Stubs;

    public class TCA
    {
        public static void config(string settings)
        {
            throw new UnauthorizedAccessException("The licence is not accepted.");
        }
    }

    public class Certificate
    {
        private readonly X509Certificate2 cert;

        public Certificate(string base64)
        {
            this.cert = new X509Certificate2(Convert.FromBase64String(base64));
        }

        /// <summary>
        /// Attached PKCS#7 signed data, signed with this certificate's key.
        /// </summary>
        public byte[] signP7(byte[] data)
        {
            return KeyStore.Sign(this.cert, data);
        }

        /// <summary>
        /// PKCS#7 envelope of the data for this certificate.
        /// </summary>
        public byte[] encryptP7(byte[] data)
        {
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(data));
            envelope.Encrypt(new CmsRecipient(this.cert));
            return envelope.Encode();
        }

        public string subject()
        {
            return this.cert.Subject;
        }

        public string toBase64()
        {
            return Convert.ToBase64String(this.cert.RawData);
        }
    }

    /// <summary>
    /// A base64 PKCS#7 message: signed data or an envelope.
    /// </summary>
    public class Pkcs7
    {
        private readonly string base64;

        // Signed data's content as UTF-8 text; null for an envelope.
        private string contentMsg;

        public Pkcs7(string base64)
        {
            this.base64 = base64;
            if (ContentInfo.GetContentType(Convert.FromBase64String(base64)).Value == "1.2.840.113549.1.7.2")
            {
                this.contentMsg = Encoding.UTF8.GetString(KeyStore.Decode(base64, false).ContentInfo.Content);
            }
        }

        /// <summary>
        /// The signer, once the signature checks.
        /// </summary>
        public Certificate verify()
        {
            SignedCms cms = KeyStore.Decode(this.base64, true);
            if (cms == null)
            {
                throw new CryptographicException("The signature does not verify.");
            }
            return new Certificate(Convert.ToBase64String(cms.SignerInfos[0].Certificate.RawData));
        }

        /// <summary>
        /// The envelope's content, opened with the key's private keys.
        /// </summary>
        public byte[] decrypt()
        {
            EnvelopedCms envelope = new EnvelopedCms();
            envelope.Decode(Convert.FromBase64String(this.base64));
            envelope.Decrypt(new X509Certificate2Collection(KeyStore.Certificates().ToArray()));
            return envelope.ContentInfo.Content;
        }
    }
}
