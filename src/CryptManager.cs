using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the entity id carried by a join link (AES-GCM, hex so the text fits in a URL and holds
/// no '-'). The key comes from a setting shared by every client.
/// </summary>
[Serializable]
public class CryptManager
{
    public string key = "";

    byte[] Key()
    {
        using (var sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
    }

    public string EncryptString(string plainText)
    {
        var plain = Encoding.UTF8.GetBytes(plainText ?? "");
        var nonce = new byte[12];
        using (var random = RandomNumberGenerator.Create()) random.GetBytes(nonce);
        var tag = new byte[16];
        var cipher = new byte[plain.Length];
        using (var aes = new AesGcm(Key())) aes.Encrypt(nonce, plain, cipher, tag);
        var all = new byte[28 + cipher.Length];
        nonce.CopyTo(all, 0);
        tag.CopyTo(all, 12);
        cipher.CopyTo(all, 28);
        return BitConverter.ToString(all).Replace("-", "");
    }

    /// <summary>
    /// Null when the text was not made by EncryptString with this key.
    /// </summary>
    public string DecryptString(string cipherText)
    {
        try
        {
            var all = new byte[cipherText.Length / 2];
            for (int i = 0; i < all.Length; i++) all[i] = Convert.ToByte(cipherText.Substring(2 * i, 2), 16);
            var plain = new byte[all.Length - 28];
            using (var aes = new AesGcm(Key())) aes.Decrypt(all.AsSpan(0, 12), all.AsSpan(28), all.AsSpan(12, 16), plain);
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
