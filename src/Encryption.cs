using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Class provides encryption and decryption for the PlayerPrefs storage in the game.
/// </summary>
public static class Encryption
{
    /// <summary>
    /// The default encoding.
    /// </summary>
    public static readonly Encoding Charset = Encoding.UTF8;

    /// <summary>
    /// The default encryption iv.
    /// </summary>
    public static readonly string DefaultIV = "ENCRYPTION_IV_PLACEHOLDER_000000";

    /// <summary>
    /// The default encryption key.
    /// </summary>
    public static readonly string DefaultKey = "ENCRYPTION_KEY_PLACEHOLDER_00000";

    #region private static variables

    /// <summary>
    /// The default static encryption AES object.
    /// </summary>
    private static RijndaelManaged aesInstance = null;
    #endregion

    static Encryption()
    {
        // Set here so Key and IV are never null before first use.
        Key = DefaultKey;
        IV = DefaultIV;
    }

    #region public static properties

    /// <summary>
    /// Must encode to 32 UTF-8 bytes, because BlockSize is 256 bits.
    /// </summary>
    public static string IV { get; set; }

    /// <summary>
    /// Must encode to 32 UTF-8 bytes, because KeySize is 256 bits.
    /// </summary>
    public static string Key { get; set; }

    #endregion
    #region private static properties

    /// <summary>
    /// Gets Initialize AES instance.
    /// </summary>
    private static RijndaelManaged AES
    {
        get
        {
            if (aesInstance == null)
            {
                // Created once and shared by Encrypt and Decrypt. Key and IV are passed on every
                // call, so changing them takes effect on the next call.
                aesInstance = new RijndaelManaged
                {
                    Padding = PaddingMode.PKCS7,
                    Mode = CipherMode.CBC,
                    KeySize = 256,
                    BlockSize = 256
                };
            }

            return aesInstance;
        }
    }

    #endregion

    #region public static methods

    /// <summary>
    /// Decrypt string with encryption AES object.
    /// </summary>
    /// <param name="data">Data to decrypt.</param>
    /// <returns>String decrypted string.</returns>
    public static string Decrypt(string data)
    {
        byte[] key = Charset.GetBytes(Key);
        byte[] iv = Charset.GetBytes(IV);

        var aes = AES;
        var decryptor = aes.CreateDecryptor(key, iv);

        byte[] arrBytEncrypt = Convert.FromBase64String(data);
        // With PKCS7 the plaintext is never longer than the ciphertext, so this buffer is large
        // enough.
        byte[] arrBytDecrypt = new byte[arrBytEncrypt.Length];
        int length;

        using (var memoryEncrypt = new MemoryStream(arrBytEncrypt))
        using (var cryptStream = new CryptoStream(memoryEncrypt, decryptor, CryptoStreamMode.Read))
        {
            length = cryptStream.Read(arrBytDecrypt, 0, arrBytDecrypt.Length);
        }

        // Only the bytes actually read are decoded, so the padding bytes are left out.
        return Charset.GetString(arrBytDecrypt, 0, length);
    }

    /// <summary>
    /// Encrypt string with encryption AES object.
    /// </summary>
    /// <param name="data">Data to encrypt.</param>
    /// <returns>String encrypted string.</returns>
    public static string Encrypt(string data)
    {
        byte[] key = Charset.GetBytes(Key);
        byte[] iv = Charset.GetBytes(IV);

        var aes = AES;
        var encryptor = aes.CreateEncryptor(key, iv);

        byte[] arr;
        byte[] arrBytEncrypt = null;

        using (var memoryEncrypt = new MemoryStream())
        using (var cryptStream = new CryptoStream(memoryEncrypt, encryptor, CryptoStreamMode.Write))
        {
            arr = Charset.GetBytes(data);
            cryptStream.Write(arr, 0, arr.Length);
            // This must come before ToArray, or the final padded block is missing. For example, 5
            // bytes pad to one 32-byte block (44 Base64 characters), and exactly 32 bytes gain a
            // full padding block (64 bytes).
            cryptStream.FlushFinalBlock();

            arrBytEncrypt = memoryEncrypt.ToArray();
        }

        return Convert.ToBase64String(arrBytEncrypt);
    }
    #endregion
}
