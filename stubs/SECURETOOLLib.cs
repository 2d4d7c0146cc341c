// Stand-in for the SECURETOOL COM library, which decrypts files of the old format. Its format here
// is the stand-in's own: DES in CBC mode with PKCS7 padding, key and IV the first 8 bytes of the
// key string's ASCII bytes.
namespace SECURETOOLLib
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public class CCertificateClass
    {
        public void DESDecryptFileEx(string key, string sourceFile, string targetFile)
        {
            byte[] keyBytes = new byte[8];
            Array.Copy(Encoding.ASCII.GetBytes(key), keyBytes, 8);
            using (DES des = DES.Create())
            {
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.PKCS7;
                byte[] source = File.ReadAllBytes(sourceFile);
                File.WriteAllBytes(targetFile, des.CreateDecryptor(keyBytes, keyBytes).TransformFinalBlock(source, 0, source.Length));
            }
        }
    }
}
