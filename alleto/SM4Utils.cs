/*
 * Encrypts and decrypts whole byte arrays with SM4 in ECB mode with PKCS7 padding, using
 * BouncyCastle. The key comes from secretKey, read as hex when hexString is true and as UTF-8 text
 * otherwise. Each call builds a fresh cipher, so instances keep no state between calls.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities.Encoders;
using System;
using System.Text;

namespace alleto
{
    public class SM4Utils
    {
        public string secretKey = "";
        public bool hexString = false;
        public string iv = "";

        /// <summary>
        /// SM4 ECB 加密，PKCS7 填充
        /// </summary>
        public byte[] Encrypt_ECB(byte[] plain)
        {
            return Process(true, plain);
        }

        /// <summary>
        /// SM4 ECB 解密，PKCS7 填充
        /// </summary>
        public byte[] Decrypt_ECB(byte[] cipher)
        {
            return Process(false, cipher);
        }

        private byte[] Process(bool forEncryption, byte[] data)
        {
            // SM4的密钥为16字节，取密钥的前16字节
            byte[] keyBytes = hexString ? Hex.Decode(secretKey) : Encoding.UTF8.GetBytes(secretKey);
            IBufferedCipher cipher = new PaddedBufferedBlockCipher(new EcbBlockCipher(new SM4Engine()), new Pkcs7Padding());
            // Only the first 16 key bytes are used; a shorter key throws. A 40-digit hex key
            // decodes to 20 bytes, of which 16 are used.
            cipher.Init(forEncryption, new KeyParameter(keyBytes, 0, 16));
            return cipher.DoFinal(data);
        }
    }
}
