namespace Renrato.Crypto
{
    public enum CryptoTypes {AES, TripleDES, Blowfish, RSA };
    enum CryptoModes { CBC, CTR, ECB };
}
