// Stand-in for the maker's in-house SDK: StringCipher, pass-phrase encryption of save files (AES-256-CBC with HMAC-SHA256, keys from PBKDF2).
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypt gives base64 of salt, IV, cipher text and MAC; each call draws a new random salt and IV.
/// Decrypt throws FormatException when the text is not such a cipher text or the key is wrong.
/// </summary>
public static class StringCipher
{
    const int SaltSize = 16;
    const int IvSize = 16;
    const int MacSize = 32;
    const int KeySize = 32;
    const int Iterations = 10000;

    public static string Encrypt(string plainText, string passPhrase)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
        byte[] iv = RandomNumberGenerator.GetBytes(IvSize);
        byte[] encKey, macKey;
        DeriveKeys(passPhrase, salt, out encKey, out macKey);

        byte[] cipher;
        using (Aes aes = Aes.Create())
        {
            aes.Key = encKey;
            cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv, PaddingMode.PKCS7);
        }

        byte[] result = new byte[SaltSize + IvSize + cipher.Length + MacSize];
        Buffer.BlockCopy(salt, 0, result, 0, SaltSize);
        Buffer.BlockCopy(iv, 0, result, SaltSize, IvSize);
        Buffer.BlockCopy(cipher, 0, result, SaltSize + IvSize, cipher.Length);
        byte[] mac = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(result, 0, result.Length - MacSize));
        Buffer.BlockCopy(mac, 0, result, result.Length - MacSize, MacSize);
        return Convert.ToBase64String(result);
    }

    public static string Decrypt(string cipherText, string passPhrase)
    {
        byte[] data = Convert.FromBase64String(cipherText.Trim());
        int cipherLength = data.Length - SaltSize - IvSize - MacSize;
        if (cipherLength <= 0 || cipherLength % 16 != 0)
            throw new FormatException("The text is not a cipher text.");

        byte[] salt = new byte[SaltSize];
        Buffer.BlockCopy(data, 0, salt, 0, SaltSize);
        byte[] encKey, macKey;
        DeriveKeys(passPhrase, salt, out encKey, out macKey);

        byte[] mac = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(data, 0, data.Length - MacSize));
        if (!CryptographicOperations.FixedTimeEquals(mac, new ReadOnlySpan<byte>(data, data.Length - MacSize, MacSize)))
            throw new FormatException("The cipher text does not match the key.");

        using (Aes aes = Aes.Create())
        {
            aes.Key = encKey;
            byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, SaltSize + IvSize, cipherLength), new ReadOnlySpan<byte>(data, SaltSize, IvSize), PaddingMode.PKCS7);
            return Encoding.UTF8.GetString(plain);
        }
    }

    static void DeriveKeys(string passPhrase, byte[] salt, out byte[] encKey, out byte[] macKey)
    {
        byte[] keys = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passPhrase ?? string.Empty), salt, Iterations, HashAlgorithmName.SHA256, 2 * KeySize);
        encKey = new byte[KeySize];
        macKey = new byte[KeySize];
        Buffer.BlockCopy(keys, 0, encKey, 0, KeySize);
        Buffer.BlockCopy(keys, KeySize, macKey, 0, KeySize);
    }
}
