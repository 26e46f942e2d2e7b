/*
 * Encrypts the same text twice with the default key (null) and once with a 16-character key,
 * expecting the two default ciphertexts to differ, each to decrypt back, and the keyed text to
 * stay unreadable with the default key.
 */
using Xunit;

public class EncryptionTests
{
    [Fact]
    public void TextEncryptsAndDecryptsBackAndEachEncryptionDiffers()
    {
        string text = "玩家数据 {\"gold\":120}";
        string a = DataEncryptionAndDecryptionManager.ConductEncryption(text, null);
        string b = DataEncryptionAndDecryptionManager.ConductEncryption(text, null);

        Assert.NotEqual(text, a);
        Assert.NotEqual(a, b);
        Assert.Equal(text, DataEncryptionAndDecryptionManager.ConductDecryption(a, null));
        Assert.Equal(text, DataEncryptionAndDecryptionManager.ConductDecryption(b, null));

        string own = DataEncryptionAndDecryptionManager.ConductEncryption(text, "0123456789abcdef");
        Assert.Equal(text, DataEncryptionAndDecryptionManager.ConductDecryption(own, "0123456789abcdef"));
        // A wrong key may throw CryptographicException or return other text; withDefault stays
        // null on a throw, so either outcome fails the equality.
        string withDefault = null;
        try { withDefault = DataEncryptionAndDecryptionManager.ConductDecryption(own, null); }
        catch (System.Security.Cryptography.CryptographicException) { }
        Assert.NotEqual(text, withDefault);
    }
}
