/*
 * Abstract base for ciphers that work on text. Each subclass supplies Encrypt from string to bytes
 * and Decrypt from bytes to string. The base wraps these as stream methods that read the whole
 * source, convert between text and bytes through Encoding, and write the result to the target. The
 * constructor sets the defaults that the properties expose.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Renrato.Crypto
{
    public enum CryptoTypes {AES, TripleDES, Blowfish, RSA };
    enum CryptoModes { CBC, CTR, ECB };

    public abstract class RenratoCrypt
    {
        protected const int DEFAULT_BUFFER_SIZE = 4096;

        protected CryptoTypes leCryptoTypes;

        protected RenratoCrypt()
        {
            KeyLengthInBits = 256;
            BlockSizeInBits = 128;
            Mode = CipherMode.CBC;
            PaddingMode = PaddingMode.PKCS7;
            Encoding = System.Text.Encoding.UTF8;
        }

        public int KeyLengthInBits { get; set; }
        public int BlockSizeInBits { get; set; }
        public string SecretKey { get; set; }
        public string InitVector { get; set; }
        public CipherMode Mode { get; set; }
        public PaddingMode PaddingMode { get; set; }
        public System.Text.Encoding Encoding { get; set; }
        public bool UsePrivateKeyToEncrypt { get; set; }

        public abstract string Decrypt(byte[] poCryptoBuffer);
        public abstract byte[] Encrypt(string psRawString);

        public virtual void Decrypt(Stream poSrcStream, Stream poTrgStream)
        {
            // The decrypted text is turned back into bytes with Encoding, so the target receives
            // the plaintext in that encoding.
            byte[] result = StringToByte(Decrypt(ReadAll(poSrcStream)));
            poTrgStream.Write(result, 0, result.Length);
        }

        public virtual void Encrypt(Stream poSrcStream, Stream poTrgStream)
        {
            byte[] result = Encrypt(ByteToString(ReadAll(poSrcStream)));
            poTrgStream.Write(result, 0, result.Length);
        }

        private static byte[] ReadAll(Stream poStream)
        {
            byte[] data = new byte[poStream.Length];
            // The stream is rewound and the buffer is sized from Length, so the source must be
            // seekable and the caller's position is ignored.
            poStream.Position = 0L;
            poStream.Read(data, 0, data.Length);
            return data;
        }

        protected byte[] StringToByte(string psValue)
        {
            return Encoding.GetBytes(psValue);
        }

        protected byte[] StringToByte(string psValue, int piStart, int piBits)
        {
            // Builds a buffer of piBits / 8 bytes from the encoded string, starting at piStart.
            // For example, 256 bits gives 32 bytes: a 10-byte string fills the first 10 and leaves
            // the rest zero, and a piStart past the end leaves every byte zero.
            byte[] result = new byte[piBits / 8];
            byte[] data = StringToByte(psValue ?? string.Empty);
            if (piStart < data.Length)
                Array.Copy(data, piStart, result, 0, Math.Min(result.Length, data.Length - piStart));
            return result;
        }

        protected string ByteToString(byte[] poValue)
        {
            return Encoding.GetString(poValue);
        }
    }
}
