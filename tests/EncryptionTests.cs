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
    }
}
