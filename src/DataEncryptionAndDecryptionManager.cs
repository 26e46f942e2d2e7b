/*
 * Encrypts and decrypts strings with AES (Rijndael with its default 128-bit block) in CBC mode
 * with PKCS7 padding. The encrypted form is Base64 text whose first 16 bytes are the IV. Both
 * methods fall back to the shared static key when passed null, so text decodes only while the same
 * key is supplied or still set.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 数据加密解密
/// </summary>
public class DataEncryptionAndDecryptionManager
{
    /// <summary>
    /// 编解码键值
    /// </summary>
    private static string _keyValue = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";

    /// <summary>
    /// Replaces the default key for every later call that passes null; text encrypted under the old
    /// default no longer decrypts through it.
    /// </summary>
    public static string KeyValue
    {
        get => _keyValue;
        set => _keyValue = value;
    }

    /// <summary>
    /// 执行加密
    /// </summary>
    /// <param name="content">加密内容</param>
    /// <param name="keyValue">秘钥</param>
    /// <returns></returns>
    public static string ConductEncryption(string content, string keyValue)
    {
        // The key is the UTF-8 bytes of keyValue, or of _keyValue when none is passed. AES needs 16,
        // 24 or 32 bytes, or setting Key throws.
        byte[] keyArray = Encoding.UTF8.GetBytes(keyValue ?? _keyValue);
        // A new instance creates its own random IV, so encrypting the same text twice gives
        // different output.
        var rm = new RijndaelManaged()
        {
            Key = keyArray,
            Mode = CipherMode.CBC,
            Padding = PaddingMode.PKCS7
        };
        var cTransform = rm.CreateEncryptor();
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(content);
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        //向量放在密文前面，解密时取出
        byte[] iv = rm.IV;
        // Worked size: 5 bytes of UTF-8 content pad to one 16-byte block, so 16 IV bytes plus 16
        // cipher bytes give 32 bytes, or 44 Base64 characters.
        byte[] outputArray = new byte[iv.Length + resultArray.Length];
        Buffer.BlockCopy(iv, 0, outputArray, 0, iv.Length);
        Buffer.BlockCopy(resultArray, 0, outputArray, iv.Length, resultArray.Length);

        return Convert.ToBase64String(outputArray, 0, outputArray.Length);
    }

    /// <summary>
    /// 执行解密
    /// </summary>
    /// <param name="content">解密内容</param>
    /// <param name="keyValue">秘钥</param>
    /// <returns></returns>
    public static string ConductDecryption(string content, string keyValue)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(keyValue ?? _keyValue);
        var rm = new RijndaelManaged()
        {
            Key = keyArray,
            Mode = CipherMode.CBC,
            Padding = PaddingMode.PKCS7
        };
        byte[] toDecryptArray = Convert.FromBase64String(content);
        // BlockSize is 128 bits here, so the first 16 bytes are taken as the IV and the rest as
        // ciphertext; input shorter than 16 bytes leaves a negative length at TransformFinalBlock,
        // which throws.
        int ivLength = rm.BlockSize / 8;
        byte[] iv = new byte[ivLength];
        Buffer.BlockCopy(toDecryptArray, 0, iv, 0, Math.Min(ivLength, toDecryptArray.Length));
        rm.IV = iv;
        var cTransform = rm.CreateDecryptor();
        // A wrong key or damaged text usually fails the PKCS7 padding check and throws here.
        byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, ivLength, toDecryptArray.Length - ivLength);

        return Encoding.UTF8.GetString(resultArray);
    }
}
