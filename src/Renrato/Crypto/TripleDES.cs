/*
 * Provides four ciphers behind the RenratoCrypt base: TripleDES and AES wrap the framework's
 * symmetric providers, RSA uses the SecretKey string as an XML RSA key with custom transforms, and
 * BlowFish dispatches to its own provider by cipher mode. Each constructor sets the algorithm tag,
 * and three of them also set key and block sizes. The symmetric classes rebuild key and IV bytes
 * from the inherited SecretKey and InitVector on every call, so changing those properties affects
 * the next call only. Their stream overloads read the source from position 0, and their string
 * overloads return ciphertext bytes or decoded text. A message can only be decrypted with the same
 * Mode, padding, sizes and key settings that encrypted it.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Renrato.Crypto
{
    /// <summary>
    /// The framework Triple DES provider accepts 128 or 192-bit keys and only a 64-bit block, so
    /// other values for KeyLengthInBits or BlockSizeInBits make it throw when the sizes are
    /// assigned below.
    /// </summary>
    public sealed class TripleDES : RenratoCrypt
    {
        public TripleDES()
        {
            leCryptoTypes = CryptoTypes.TripleDES;
            KeyLengthInBits = 128;
            BlockSizeInBits = 64;
        }

        /// <summary>
        /// Streams the ciphertext through a decrypting CryptoStream and copies the plaintext to the
        /// target in DEFAULT_BUFFER_SIZE chunks, so the whole plaintext is never held in memory at
        /// once.
        /// </summary>
        public override void Decrypt(Stream poSrcStream, Stream poTrgStream)
        {
            int keyBits = KeyLengthInBits;
            int blockBits = BlockSizeInBits;
            // Key bytes come from SecretKey and IV bytes from InitVector, each sized by the bit
            // counts just read; both are rebuilt on each call.
            byte[] key = StringToByte(SecretKey, 0, keyBits);
            byte[] iv = StringToByte(InitVector, 0, blockBits);

            using (TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider())
            {
                // KeySize is set before Key, and a Key whose length differs from a legal size
                // makes the provider throw a CryptographicException.
                provider.KeySize = keyBits;
                provider.BlockSize = blockBits;
                // With ECB the IV is still assigned but the cipher does not use it.
                provider.Mode = Mode;
                provider.IV = iv;
                provider.Key = key;
                // Must match the padding used at encryption, or the final block fails to unpad.
                provider.Padding = PaddingMode;

                ICryptoTransform decryptor = provider.CreateDecryptor(provider.Key, provider.IV);
                // Both streams are repositioned, so they must be seekable; decryption always
                // starts at the first byte of the source regardless of where the caller left it.
                poSrcStream.Position = 0L;
                using (CryptoStream cryptoStream = new CryptoStream(poSrcStream, decryptor, CryptoStreamMode.Read))
                using (BinaryReader reader = new BinaryReader(cryptoStream))
                {
                    byte[] buffer = new byte[DEFAULT_BUFFER_SIZE];
                    int read;
                    // Output starts at offset 0 and the target's length is not set, so bytes of a
                    // longer target past the written plaintext stay in place.
                    poTrgStream.Position = 0L;
                    // CryptoStream removes the padding when it reaches the last block; a wrong key
                    // or padding setting usually surfaces here as a CryptographicException on the
                    // final read.
                    while ((read = reader.Read(buffer, 0, DEFAULT_BUFFER_SIZE)) > 0)
                    {
                        poTrgStream.Write(buffer, 0, read);
                        poTrgStream.Flush();
                        // Wipes the chunk of plaintext from the buffer before the next read; only
                        // the first read bytes are ever written, so clearing does not change the
                        // output.
                        Array.Clear(buffer, 0, DEFAULT_BUFFER_SIZE);
                    }
                }
            }
        }

        /// <summary>
        /// Encrypts the whole source into a MemoryStream first and then copies it to the target, so
        /// the full ciphertext is held in memory.
        /// </summary>
        public override void Encrypt(Stream poSrcStream, Stream poTrgStream)
        {
            int keyBits = KeyLengthInBits;
            int blockBits = BlockSizeInBits;
            byte[] key = StringToByte(SecretKey, 0, keyBits);
            byte[] iv = StringToByte(InitVector, 0, blockBits);

            using (TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider())
            {
                provider.KeySize = keyBits;
                provider.BlockSize = blockBits;
                provider.Mode = Mode;
                provider.IV = iv;
                provider.Key = key;
                provider.Padding = PaddingMode;

                ICryptoTransform encryptor = provider.CreateEncryptor(provider.Key, provider.IV);
                poTrgStream.Position = 0L;
                poSrcStream.Position = 0L;
                using (MemoryStream memory = new MemoryStream())
                using (CryptoStream cryptoStream = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                using (BinaryWriter writer = new BinaryWriter(cryptoStream))
                {
                    // The length is cast to int, so a source beyond int.MaxValue bytes wraps and
                    // the array allocation fails; a single Read is used and only the bytes it
                    // returns are encrypted.
                    int length = (int)poSrcStream.Length;
                    byte[] data = new byte[length];
                    int read = poSrcStream.Read(data, 0, length);
                    writer.Write(data, 0, read);
                    writer.Flush();
                    // Writes the last block with its padding into memory; without this the final
                    // partial block would be missing when memory is copied out.
                    cryptoStream.FlushFinalBlock();
                    memory.Position = 0L;
                    // WriteTo copies the entire MemoryStream buffer regardless of its Position,
                    // starting at the target's position, which was reset to 0 above.
                    memory.WriteTo(poTrgStream);
                }
            }
        }

        /// <summary>
        /// Derives key and IV exactly as the stream overloads do and hands them with the current
        /// sizes and padding to DecryptStringFromBytes.
        /// </summary>
        public override string Decrypt(byte[] poCryptoBuffer)
        {
            int keyBits = KeyLengthInBits;
            int blockBits = BlockSizeInBits;
            byte[] key = StringToByte(SecretKey, 0, keyBits);
            byte[] iv = StringToByte(InitVector, 0, blockBits);
            return DecryptStringFromBytes(poCryptoBuffer, key, iv, keyBits, blockBits, PaddingMode);
        }

        /// <summary>
        /// Counterpart of the byte-array Decrypt; the returned bytes decrypt back to the same
        /// string only with unchanged SecretKey, InitVector, sizes, Mode and PaddingMode.
        /// </summary>
        public override byte[] Encrypt(string psRawString)
        {
            int keyBits = KeyLengthInBits;
            int blockBits = BlockSizeInBits;
            byte[] key = StringToByte(SecretKey, 0, keyBits);
            byte[] iv = StringToByte(InitVector, 0, blockBits);
            return EncryptStringToBytes(psRawString, key, iv, keyBits, blockBits, PaddingMode);
        }

        /// <summary>
        /// Rejects a null or empty string with ArgumentNullException, so an empty string cannot be
        /// encrypted through this path.
        /// </summary>
        private byte[] EncryptStringToBytes(string psRawString, byte[] poKey, byte[] poIV, int piKeysize, int piBlockSize, PaddingMode pePadding)
        {
            if (psRawString == null || psRawString.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (poKey == null || poKey.Length == 0)
                throw new ArgumentNullException("Key");
            if (poIV == null || poIV.Length == 0)
                throw new ArgumentNullException("IV");

            byte[] encrypted = null;
            using (TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider())
            {
                provider.KeySize = piKeysize;
                provider.BlockSize = piBlockSize;
                provider.Mode = Mode;
                provider.Key = poKey;
                provider.IV = poIV;
                provider.Padding = pePadding;

                ICryptoTransform encryptor = provider.CreateEncryptor(provider.Key, provider.IV);
                using (MemoryStream memory = new MemoryStream())
                using (CryptoStream cryptoStream = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                {
                    // Disposing the StreamWriter closes the CryptoStream, which flushes the final
                    // padded block into memory; the text is written as UTF-8, the StreamWriter
                    // default.
                    using (StreamWriter writer = new StreamWriter(cryptoStream))
                    {
                        writer.Write(psRawString);
                    }
                    // MemoryStream.ToArray still returns the data after the stream has been closed
                    // by the writer's disposal.
                    encrypted = memory.ToArray();
                }
            }
            return encrypted;
        }

        /// <summary>
        /// Rejects null or empty ciphertext, key or IV with ArgumentNullException before any
        /// provider is created.
        /// </summary>
        private string DecryptStringFromBytes(byte[] poCipherText, byte[] poKey, byte[] poIV, int piKeysize, int piBlockSize, PaddingMode pePadding)
        {
            if (poCipherText == null || poCipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (poKey == null || poKey.Length == 0)
                throw new ArgumentNullException("Key");
            if (poIV == null || poIV.Length == 0)
                throw new ArgumentNullException("IV");

            string plainText = string.Empty;
            using (TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider())
            {
                provider.KeySize = piKeysize;
                provider.BlockSize = piBlockSize;
                provider.Mode = Mode;
                provider.Key = poKey;
                provider.IV = poIV;
                provider.Padding = pePadding;

                ICryptoTransform decryptor = provider.CreateDecryptor(provider.Key, provider.IV);
                using (MemoryStream memory = new MemoryStream(poCipherText))
                using (CryptoStream cryptoStream = new CryptoStream(memory, decryptor, CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(cryptoStream))
                {
                    // StreamReader decodes as UTF-8 unless a byte order mark says otherwise,
                    // matching the encoding used by EncryptStringToBytes.
                    plainText = reader.ReadToEnd();
                }
            }
            return plainText;
        }
    }

    /// <summary>
    /// The string overloads treat SecretKey as an RSA key in XML form, and UsePrivateKeyToEncrypt
    /// selects between two encrypt and decrypt pairs.
    /// </summary>
    public sealed class RSA : RenratoCrypt
    {
        public RSA()
        {
            leCryptoTypes = CryptoTypes.RSA;
            KeyLengthInBits = 128;
            BlockSizeInBits = 64;
        }

        /// <summary>
        /// Stream handling is left entirely to the RenratoCrypt base implementation.
        /// </summary>
        public override void Decrypt(Stream poSrcStream, Stream poTrgStream)
        {
            base.Decrypt(poSrcStream, poTrgStream);
        }

        public override void Encrypt(Stream poSrcStream, Stream poTrgStream)
        {
            base.Encrypt(poSrcStream, poTrgStream);
        }

        /// <summary>
        /// UsePrivateKeyToEncrypt must hold the same value here as it did at encryption, since the
        /// Ex pair and the standard pair are not interchangeable.
        /// </summary>
        public override string Decrypt(byte[] poCryptoBuffer)
        {
            return UsePrivateKeyToEncrypt
                ? DecryptStringFromBytesEx(poCryptoBuffer, SecretKey, false)
                : DecryptStringFromBytes(poCryptoBuffer, SecretKey, false);
        }

        public override byte[] Encrypt(string psRawString)
        {
            return UsePrivateKeyToEncrypt
                ? EncryptStringToBytesEx(psRawString, SecretKey, false)
                : EncryptStringToBytes(psRawString, SecretKey, false);
        }

        private byte[] EncryptStringToBytesEx(string psPlainText, string psRSAKey, bool pbDoOAEPPadding)
        {
            byte[] encrypted = null;
            using (RSAEncryption rsa = new RSAEncryption())
            {
                // Encrypts with the private key so that DecryptStringFromBytesEx can reverse it by
                // loading only the public key.
                rsa.LoadPrivateFromXmlString(psRSAKey);
                encrypted = rsa.PrivateEncryption(StringToByte(psPlainText));
            }
            return encrypted;
        }

        private string DecryptStringFromBytesEx(byte[] poDataToDecrypt, string psRSAKey, bool pbDoOAEPPadding)
        {
            string plainText = string.Empty;
            using (RSAEncryption rsa = new RSAEncryption())
            {
                rsa.LoadPublicFromXmlString(psRSAKey);
                byte[] data = new byte[poDataToDecrypt.Length];
                // Passes PublicDecryption a separate copy of the caller's array rather than the
                // array itself.
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = poDataToDecrypt[i];
                }

                byte[] decrypted = rsa.PublicDecryption(data);
                // Trim removes whitespace, but '\0' is not whitespace, so leading NUL characters
                // survive it.
                plainText = ByteToString(decrypted).Trim();
                if (plainText.IndexOf('\0') != -1)
                {
                    // Only text after the first NUL is kept: "ab\0hello" becomes "hello", and
                    // "\0\0hi" becomes "\0hi" because a single NUL is removed.
                    plainText = plainText.Substring(plainText.IndexOf('\0') + 1);
                }
            }
            return plainText;
        }

        private byte[] EncryptStringToBytes(string psPlainText, string psRSAKey, bool pbDoOAEPPadding)
        {
            byte[] encrypted = null;
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider())
            {
                // FromXmlString throws a CryptographicException if SecretKey is not valid RSA key
                // XML.
                provider.FromXmlString(psRSAKey);
                using (RSAEnCryptoTransform transform = new RSAEnCryptoTransform(provider))
                using (MemoryStream memory = new MemoryStream())
                using (CryptoStream cryptoStream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
                {
                    // As in the symmetric classes, disposing the writer closes the CryptoStream so
                    // the last block reaches memory before ToArray runs.
                    using (StreamWriter writer = new StreamWriter(cryptoStream))
                    {
                        writer.Write(psPlainText);
                    }
                    encrypted = memory.ToArray();
                }
            }
            return encrypted;
        }

        private string DecryptStringFromBytes(byte[] poDataToDecrypt, string psRSAKey, bool pbDoOAEPPadding)
        {
            string plainText = string.Empty;
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider())
            {
                provider.FromXmlString(psRSAKey);
                using (RSADeCryptoTransform transform = new RSADeCryptoTransform(provider))
                using (MemoryStream memory = new MemoryStream(poDataToDecrypt))
                {
                    memory.Position = 0L;
                    using (CryptoStream cryptoStream = new CryptoStream(memory, transform, CryptoStreamMode.Read))
                    using (StreamReader reader = new StreamReader(cryptoStream))
                    {
                        // The whole decrypted text is read at once and decoded as UTF-8 unless a
                        // byte order mark says otherwise.
                        plainText = reader.ReadToEnd();
                    }
                }
            }
            return plainText;
        }
    }

    /// <summary>
    /// The constructor sets only the algorithm tag, so KeyLengthInBits and BlockSizeInBits are
    /// whatever the base class holds; the AES provider accepts 128, 192 or 256-bit keys and only a
    /// 128-bit block.
    /// </summary>
    public sealed class AES : RenratoCrypt
    {
        public AES()
        {
            leCryptoTypes = CryptoTypes.AES;
        }

        /// <summary>
        /// Same chunked decryption as the Triple DES stream overload, using the AES provider.
        /// </summary>
        public override void Decrypt(Stream poSrcStream, Stream poTrgStream)
        {
            int keyBits = KeyLengthInBits;
            int blockBits = BlockSizeInBits;
            byte[] key = StringToByte(SecretKey, 0, keyBits);
            byte[] iv = StringToByte(InitVector, 0, blockBits);

            using (AesCryptoServiceProvider provider = new AesCryptoServiceProvider())
            {
                provider.KeySize = keyBits;
                // Any block size other than 128 bits makes this assignment throw.
                provider.BlockSize = blockBits;
                provider.Mode = Mode;
                provider.IV = iv;
                provider.Key = key;
                provider.Padding = PaddingMode;

                ICryptoTransform decryptor = provider.CreateDecryptor(provider.Key, provider.IV);
                poSrcStream.Position = 0L;
                using (CryptoStream cryptoStream = new CryptoStream(poSrcStream, decryptor, CryptoStreamMode.Read))
                using (BinaryReader reader = new BinaryReader(cryptoStream))
                {
                    byte[] buffer = new byte[DEFAULT_BUFFER_SIZE];
                    int read;
                    poTrgStream.Position = 0L;
                    while ((read = reader.Read(buffer, 0, DEFAULT_BUFFER_SIZE)) > 0)
                    {
                        poTrgStream.Write(buffer, 0, read);
                        poTrgStream.Flush();
                        Array.Clear(buffer, 0, DEFAULT_BUFFER_SIZE);
                    }
                }
            }
        }

        /// <summary>
        /// Same buffered encryption as the Triple DES stream overload: the whole source is read
        /// once, encrypted with its final padded block, then copied to the target from offset 0.
        /// </summary>
        public override void Encrypt(Stream poSrcStream, Stream poTrgStream)
        {
            int keyBits = KeyLengthInBits;
            int blockBits = BlockSizeInBits;
            byte[] key = StringToByte(SecretKey, 0, keyBits);
            byte[] iv = StringToByte(InitVector, 0, blockBits);

            using (AesCryptoServiceProvider provider = new AesCryptoServiceProvider())
            {
                provider.KeySize = keyBits;
                provider.BlockSize = blockBits;
                provider.Mode = Mode;
                provider.IV = iv;
                provider.Key = key;
                provider.Padding = PaddingMode;

                ICryptoTransform encryptor = provider.CreateEncryptor(provider.Key, provider.IV);
                poTrgStream.Position = 0L;
                poSrcStream.Position = 0L;
                using (MemoryStream memory = new MemoryStream())
                using (CryptoStream cryptoStream = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                using (BinaryWriter writer = new BinaryWriter(cryptoStream))
                {
                    // The same int cast applies, so a source beyond int.MaxValue bytes fails here.
                    int length = (int)poSrcStream.Length;
                    byte[] data = new byte[length];
                    int read = poSrcStream.Read(data, 0, length);
                    writer.Write(data, 0, read);
                    writer.Flush();
                    cryptoStream.FlushFinalBlock();
                    memory.Position = 0L;
                    memory.WriteTo(poTrgStream);
                }
            }
        }

        /// <summary>
        /// Pairs with Encrypt(string); key, IV, sizes, Mode and PaddingMode must be unchanged
        /// between the two calls.
        /// </summary>
        public override string Decrypt(byte[] poCryptoBuffer)
        {
            int keyBits = KeyLengthInBits;
            int blockBits = BlockSizeInBits;
            byte[] key = StringToByte(SecretKey, 0, keyBits);
            byte[] iv = StringToByte(InitVector, 0, blockBits);
            return DecryptStringFromBytes(poCryptoBuffer, key, iv, keyBits, blockBits, PaddingMode);
        }

        public override byte[] Encrypt(string psRawString)
        {
            int keyBits = KeyLengthInBits;
            int blockBits = BlockSizeInBits;
            byte[] key = StringToByte(SecretKey, 0, keyBits);
            byte[] iv = StringToByte(InitVector, 0, blockBits);
            return EncryptStringToBytes(psRawString, key, iv, keyBits, blockBits, PaddingMode);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null or empty string, key or IV, then writes the text
        /// as UTF-8 through the encryptor.
        /// </summary>
        private byte[] EncryptStringToBytes(string psRawString, byte[] poKey, byte[] poIV, int piKeysize, int piBlockSize, PaddingMode pePadding)
        {
            if (psRawString == null || psRawString.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (poKey == null || poKey.Length == 0)
                throw new ArgumentNullException("Key");
            if (poIV == null || poIV.Length == 0)
                throw new ArgumentNullException("IV");

            byte[] encrypted = null;
            using (AesCryptoServiceProvider provider = new AesCryptoServiceProvider())
            {
                provider.KeySize = piKeysize;
                provider.BlockSize = piBlockSize;
                provider.Mode = Mode;
                provider.Key = poKey;
                provider.IV = poIV;
                provider.Padding = pePadding;

                ICryptoTransform encryptor = provider.CreateEncryptor(provider.Key, provider.IV);
                using (MemoryStream memory = new MemoryStream())
                using (CryptoStream cryptoStream = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                {
                    // Disposing the writer flushes the final padded block into memory before
                    // ToArray reads it.
                    using (StreamWriter writer = new StreamWriter(cryptoStream))
                    {
                        writer.Write(psRawString);
                    }
                    encrypted = memory.ToArray();
                }
            }
            return encrypted;
        }

        /// <summary>
        /// Decodes the plaintext with StreamReader, so the result is UTF-8 text regardless of the
        /// base Encoding property.
        /// </summary>
        private string DecryptStringFromBytes(byte[] poCipherText, byte[] poKey, byte[] poIV, int piKeysize, int piBlockSize, PaddingMode pePadding)
        {
            if (poCipherText == null || poCipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (poKey == null || poKey.Length == 0)
                throw new ArgumentNullException("Key");
            if (poIV == null || poIV.Length == 0)
                throw new ArgumentNullException("IV");

            string plainText = string.Empty;
            using (AesCryptoServiceProvider provider = new AesCryptoServiceProvider())
            {
                provider.KeySize = piKeysize;
                provider.BlockSize = piBlockSize;
                provider.Mode = Mode;
                provider.Key = poKey;
                provider.IV = poIV;
                provider.Padding = pePadding;

                ICryptoTransform decryptor = provider.CreateDecryptor(provider.Key, provider.IV);
                using (MemoryStream memory = new MemoryStream(poCipherText))
                using (CryptoStream cryptoStream = new CryptoStream(memory, decryptor, CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(cryptoStream))
                {
                    plainText = reader.ReadToEnd();
                }
            }
            return plainText;
        }
    }

    /// <summary>
    /// Unlike the other symmetric classes, strings are converted with the inherited Encoding
    /// property, so changing Encoding affects only this class's string overloads.
    /// </summary>
    public sealed class BlowFish : RenratoCrypt
    {
        public BlowFish()
        {
            leCryptoTypes = CryptoTypes.Blowfish;
            KeyLengthInBits = 128;
            BlockSizeInBits = 64;
        }

        /// <summary>
        /// Builds a new provider on each call from the current SecretKey and InitVector, using the
        /// same key and IV sizing as the other symmetric classes.
        /// </summary>
        private BlowFishCryptoServiceProvider CreateProvider()
        {
            byte[] key = StringToByte(SecretKey, 0, KeyLengthInBits);
            byte[] iv = StringToByte(InitVector, 0, BlockSizeInBits);
            BlowFishCryptoServiceProvider provider = new BlowFishCryptoServiceProvider(key);
            provider.NonStandard = false;
            provider.IV = iv;
            return provider;
        }

        public override void Decrypt(Stream poSrcStream, Stream poTrgStream)
        {
            BlowFishCryptoServiceProvider provider = CreateProvider();
            // Only the source is rewound; the target is not, so the result is written at the
            // target's current position.
            poSrcStream.Position = 0L;
            // The whole source is read with a single Read call into an array of its full length.
            byte[] data = new byte[poSrcStream.Length];
            byte[] result;
            poSrcStream.Read(data, 0, data.Length);

            // CBC and ECB are matched explicitly and every other Mode, such as CFB or OFB, falls
            // through to the CTR methods.
            if (Mode == CipherMode.CBC)
                result = provider.Decrypt_CBC(data);
            else if (Mode == CipherMode.ECB)
                result = provider.Decrypt_ECB(data);
            else
                result = provider.Decrypt_CTR(data);

            // The whole result is written in one call with no flush.
            poTrgStream.Write(result, 0, result.Length);
        }

        /// <summary>
        /// Mirrors the stream Decrypt: rewinds and reads the entire source, picks the mode method,
        /// and writes at the target's current position.
        /// </summary>
        public override void Encrypt(Stream poSrcStream, Stream poTrgStream)
        {
            BlowFishCryptoServiceProvider provider = CreateProvider();
            poSrcStream.Position = 0L;
            byte[] data = new byte[poSrcStream.Length];
            byte[] result;
            poSrcStream.Read(data, 0, data.Length);

            if (Mode == CipherMode.CBC)
                result = provider.Encrypt_CBC(data);
            else if (Mode == CipherMode.ECB)
                result = provider.Encrypt_ECB(data);
            else
                result = provider.Encrypt_CTR(data);

            poTrgStream.Write(result, 0, result.Length);
        }

        /// <summary>
        /// Decrypts with the mode-selected method, then decodes the bytes with Encoding, which must
        /// match the Encoding used when the string was encrypted.
        /// </summary>
        public override string Decrypt(byte[] poCryptoBuffer)
        {
            BlowFishCryptoServiceProvider provider = CreateProvider();
            string plainText;

            if (Mode == CipherMode.CBC)
                plainText = Encoding.GetString(provider.Decrypt_CBC(poCryptoBuffer));
            else if (Mode == CipherMode.ECB)
                plainText = Encoding.GetString(provider.Decrypt_ECB(poCryptoBuffer));
            else
                plainText = Encoding.GetString(provider.Decrypt_CTR(poCryptoBuffer));

            return plainText;
        }

        /// <summary>
        /// Encodes the string with Encoding, then encrypts those bytes with the method matching
        /// Mode, with any mode other than CBC or ECB using CTR.
        /// </summary>
        public override byte[] Encrypt(string psRawString)
        {
            BlowFishCryptoServiceProvider provider = CreateProvider();
            byte[] encrypted;

            if (Mode == CipherMode.CBC)
                encrypted = provider.Encrypt_CBC(Encoding.GetBytes(psRawString));
            else if (Mode == CipherMode.ECB)
                encrypted = provider.Encrypt_ECB(Encoding.GetBytes(psRawString));
            else
                encrypted = provider.Encrypt_CTR(Encoding.GetBytes(psRawString));

            return encrypted;
        }
    }
}
