using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Renrato.Crypto
{
    public sealed class BlowFishCryptoServiceProvider
    {
        private readonly byte[] _key;

        public BlowFishCryptoServiceProvider(byte[] poKey)
        {
            _key = poKey;
        }

        public byte[] IV { get; set; }
        public bool NonStandard { get; set; }

        public byte[] Encrypt_ECB(byte[] poData) { return Transform(new EcbBlockCipher(new BlowfishEngine()), true, FillBlock(poData)); }
        public byte[] Decrypt_ECB(byte[] poData) { return Transform(new EcbBlockCipher(new BlowfishEngine()), false, poData); }
        public byte[] Encrypt_CBC(byte[] poData) { return Transform(new CbcBlockCipher(new BlowfishEngine()), true, FillBlock(poData)); }
        public byte[] Decrypt_CBC(byte[] poData) { return Transform(new CbcBlockCipher(new BlowfishEngine()), false, poData); }
        public byte[] Encrypt_CTR(byte[] poData) { return Transform(new SicBlockCipher(new BlowfishEngine()), true, poData); }
        public byte[] Decrypt_CTR(byte[] poData) { return Transform(new SicBlockCipher(new BlowfishEngine()), false, poData); }

        private byte[] Transform(IBlockCipherMode poMode, bool pbEncrypt, byte[] poData)
        {
            ICipherParameters key = new KeyParameter(_key);
            BufferedBlockCipher cipher = new BufferedBlockCipher(poMode);
            cipher.Init(pbEncrypt, poMode is EcbBlockCipher ? key : new ParametersWithIV(key, IV));
            return cipher.DoFinal(poData);
        }

        // CBC and ECB fill the last block with zero bytes
        private static byte[] FillBlock(byte[] poData)
        {
            byte[] filled = new byte[(poData.Length + 7) / 8 * 8];
            Array.Copy(poData, filled, poData.Length);
            return filled;
        }
    }

    public sealed class RSAEncryption : IDisposable
    {
        private ICipherParameters _key;

        public void LoadPrivateFromXmlString(string psXml)
        {
            _key = DotNetUtilities.GetRsaKeyPair(ReadParameters(psXml, true)).Private;
        }

        public void LoadPublicFromXmlString(string psXml)
        {
            _key = DotNetUtilities.GetRsaPublicKey(ReadParameters(psXml, false));
        }

        // one block, padded as PKCS#1 type 1 and raised to the private exponent
        public byte[] PrivateEncryption(byte[] poData)
        {
            Pkcs1Encoding engine = new Pkcs1Encoding(new RsaEngine());
            engine.Init(true, _key);
            return engine.ProcessBlock(poData, 0, poData.Length);
        }

        // raised to the public exponent, padding left on and leading zero bytes dropped
        public byte[] PublicDecryption(byte[] poData)
        {
            RsaEngine engine = new RsaEngine();
            engine.Init(false, _key);
            return engine.ProcessBlock(poData, 0, poData.Length);
        }

        private static RSAParameters ReadParameters(string psXml, bool pbIncludePrivate)
        {
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider())
            {
                provider.FromXmlString(psXml);
                return provider.ExportParameters(pbIncludePrivate);
            }
        }

        public void Dispose()
        {
            _key = null;
        }
    }

    public class RSAEnCryptoTransform : ICryptoTransform
    {
        protected readonly RSACryptoServiceProvider _provider;

        public RSAEnCryptoTransform(RSACryptoServiceProvider poProvider)
        {
            _provider = poProvider;
        }

        public virtual int InputBlockSize { get { return _provider.KeySize / 8 - 11; } }
        public int OutputBlockSize { get { return _provider.KeySize / 8; } }
        public bool CanTransformMultipleBlocks { get { return false; } }
        public bool CanReuseTransform { get { return true; } }

        protected virtual byte[] TransformData(byte[] poData)
        {
            return _provider.Encrypt(poData, false);
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            byte[] result = TransformFinalBlock(inputBuffer, inputOffset, inputCount);
            Array.Copy(result, 0, outputBuffer, outputOffset, result.Length);
            return result.Length;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            if (inputCount == 0)
                return new byte[0];
            byte[] block = new byte[inputCount];
            Array.Copy(inputBuffer, inputOffset, block, 0, inputCount);
            return TransformData(block);
        }

        public void Dispose()
        {
        }
    }

    public class RSADeCryptoTransform : RSAEnCryptoTransform
    {
        public RSADeCryptoTransform(RSACryptoServiceProvider poProvider) : base(poProvider)
        {
        }

        public override int InputBlockSize { get { return _provider.KeySize / 8; } }

        protected override byte[] TransformData(byte[] poData)
        {
            return _provider.Decrypt(poData, false);
        }
    }
}
