using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Renrato.Crypto;
using Xunit;
using RSA = Renrato.Crypto.RSA;
using TripleDES = Renrato.Crypto.TripleDES;

public class CryptoTests
{
    private const string Text = "Backup of the main DB and its Data DBs";

    private static RenratoCrypt Create(string pCipher, CipherMode pMode)
    {
        RenratoCrypt cipher = pCipher == "AES" ? new AES() : pCipher == "TripleDES" ? (RenratoCrypt)new TripleDES() : new BlowFish();
        cipher.SecretKey = "0123456789abcdefghijklmnopqrstuv";
        cipher.InitVector = "fedcba9876543210";
        cipher.Mode = pMode;
        return cipher;
    }

    [Theory]
    [InlineData("AES", CipherMode.CBC)]
    [InlineData("TripleDES", CipherMode.CBC)]
    [InlineData("BlowFish", CipherMode.CBC)]
    [InlineData("BlowFish", CipherMode.ECB)]
    [InlineData("BlowFish", CipherMode.CTS)] // any other mode is CTR
    public void TextAndStreamComeBack(string pCipher, CipherMode pMode)
    {
        RenratoCrypt cipher = Create(pCipher, pMode);
        byte[] encrypted = cipher.Encrypt(Text);
        Assert.NotEqual(Encoding.UTF8.GetBytes(Text), encrypted);
        Assert.Equal(Text, cipher.Decrypt(encrypted).TrimEnd('\0'));

        MemoryStream cipherStream = new MemoryStream();
        MemoryStream plainStream = new MemoryStream();
        cipher.Encrypt(new MemoryStream(Encoding.UTF8.GetBytes(Text)), cipherStream);
        cipher.Decrypt(cipherStream, plainStream);
        Assert.Equal(Text, Encoding.UTF8.GetString(plainStream.ToArray()).TrimEnd('\0'));
    }

    [Fact]
    public void BlowFishGivesThePublishedVectorForAZeroKey()
    {
        BlowFish cipher = new BlowFish { SecretKey = "", InitVector = "", Mode = CipherMode.ECB };
        Assert.Equal("4EF997456198DD78", BitConverter.ToString(cipher.Encrypt("\0\0\0\0\0\0\0\0")).Replace("-", ""));
    }

    [Fact]
    public void WrongKeyFailsToDecrypt()
    {
        byte[] encrypted = Create("AES", CipherMode.CBC).Encrypt(Text);
        RenratoCrypt other = Create("AES", CipherMode.CBC);
        other.SecretKey = "another key of thirty-two bytes!";
        Assert.Throws<CryptographicException>(() => other.Decrypt(encrypted));
    }

    [Fact]
    public void RsaTakesLongTextThroughThePublicKeyAndShortTextThroughThePrivateKey()
    {
        string key;
        using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(1024))
            key = provider.ToXmlString(true);
        RSA cipher = new RSA { SecretKey = key };
        string longText = new string('x', 300) + Text;

        MemoryStream cipherStream = new MemoryStream();
        MemoryStream plainStream = new MemoryStream();
        cipher.Encrypt(new MemoryStream(Encoding.UTF8.GetBytes(longText)), cipherStream);
        Assert.True(cipherStream.Length > 128);
        cipher.Decrypt(new MemoryStream(cipherStream.ToArray()), plainStream);
        Assert.Equal(longText, Encoding.UTF8.GetString(plainStream.ToArray()));

        cipher.UsePrivateKeyToEncrypt = true;
        Assert.Equal(Text, cipher.Decrypt(cipher.Encrypt(Text)));
    }
}
