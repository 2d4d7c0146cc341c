// Stand-in for the USB key's certificate store: the PFX files (empty password) in the folder keys
// under the application base directory, each a certificate with its private key. Shared by the
// PTALib and topesa stand-ins, which sign and open envelopes with these keys.
namespace Stubs
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;

    internal static class KeyStore
    {
        internal static List<X509Certificate2> Certificates()
        {
            string[] files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "keys"), "*.pfx");
            Array.Sort(files, StringComparer.Ordinal);
            List<X509Certificate2> certs = new List<X509Certificate2>();
            foreach (string file in files)
            {
                certs.Add(new X509Certificate2(file, ""));
            }
            return certs;
        }

        /// <summary>
        /// Attached PKCS#7 signed data over the content, signed with the store's key of the certificate.
        /// </summary>
        internal static byte[] Sign(X509Certificate2 cert, byte[] content)
        {
            X509Certificate2 withKey = Certificates().Find(c => c.Thumbprint == cert.Thumbprint);
            if (withKey == null)
            {
                throw new CryptographicException("The key holds no private key for " + cert.Subject);
            }
            SignedCms cms = new SignedCms(new ContentInfo(content), false);
            cms.ComputeSignature(new CmsSigner(withKey) { IncludeOption = X509IncludeOption.EndCertOnly });
            return cms.Encode();
        }

        /// <summary>
        /// The base64 signed data, decoded; its signature is checked when verify is set, and null is
        /// given when the check fails.
        /// </summary>
        internal static SignedCms Decode(string base64, bool verify)
        {
            SignedCms cms = new SignedCms();
            cms.Decode(Convert.FromBase64String(base64));
            if (verify)
            {
                try
                {
                    cms.CheckSignature(true);
                }
                catch (CryptographicException)
                {
                    return null;
                }
            }
            return cms;
        }
    }
}
