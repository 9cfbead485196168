/*
 * Encrypts and decrypts text in the OpenSSL "Salted__" layout that CryptoJS.AES uses with a
 * passphrase. A key and IV are derived from the passphrase and an 8-byte salt by repeated MD5
 * hashing. AES-256-CBC with PKCS7 padding then does the cipher work. Encrypt picks a fresh random
 * salt and writes prefix, salt and ciphertext as base64, and Decrypt reads the same layout back.
 */
using System.Security.Cryptography;
using System.Text;

namespace Core.Shared.Helpers;

public static class CryptoJsCompatDecryptorHelper
{
    /// <summary>
    /// CryptoJS uyumlu AES-256-CBC çözümleme (OpenSSL EVP MD5 KDF).
    /// "Salted__" formatındaki base64 çıktılar çözülür.
    /// </summary>
    public static string Decrypt(string encryptedBase64, string passphrase)
    {
        // 1. Base64'ü çöz
        byte[] fullBytes = Convert.FromBase64String(encryptedBase64);

        // "Salted__" prefix kontrolü
        byte[] saltedPrefix = new byte[8];
        // Input that decodes to fewer than 8 bytes makes Array.Copy throw before the prefix check;
        // text that is not valid base64 throws FormatException in FromBase64String.
        Array.Copy(fullBytes, 0, saltedPrefix, 0, 8);
        if (Encoding.ASCII.GetString(saltedPrefix) != "Salted__")
            throw new Exception("Invalid encrypted data (missing Salted__ prefix)");

        // Salt 8-16 arası
        byte[] salt = new byte[8];
        Array.Copy(fullBytes, 8, salt, 0, 8);

        // Geri kalan (ciphertext)
        byte[] cipherBytes = new byte[fullBytes.Length - 16];
        // The layout is 8 prefix bytes, then 8 salt bytes, then ciphertext, so everything from
        // offset 16 is decrypted.
        Array.Copy(fullBytes, 16, cipherBytes, 0, cipherBytes.Length);

        // 2. Key & IV türet
        var (key, iv) = DeriveKeyAndIV(passphrase, salt, 32, 16);

        // 3. AES-CBC decrypt
        using var aes = Aes.Create();
        aes.Key = key;
        aes.IV = iv;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        using var decryptor = aes.CreateDecryptor();
        using var ms = new MemoryStream(cipherBytes);
        using var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
        using var sr = new StreamReader(cs, Encoding.UTF8);

        // Decryption happens as the stream is read; a wrong passphrase usually fails the PKCS7
        // padding check and throws CryptographicException here.
        return sr.ReadToEnd();
    }

    /// <summary>
    /// CryptoJS.AES.encrypt uyumlu AES-256-CBC şifreleme (OpenSSL EVP MD5 KDF).
    /// Çıktı: "Salted__" + 8 byte salt + ciphertext (base64).
    /// </summary>
    public static string Encrypt(string plainText, string passphrase)
    {
        // A new salt on each call gives a different key, IV and output every time, even for the
        // same text and passphrase.
        var salt = RandomNumberGenerator.GetBytes(8);
        var (key, iv) = DeriveKeyAndIV(passphrase, salt, 32, 16);

        using var aes = Aes.Create();
        aes.Key = key;
        aes.IV = iv;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        using var encryptor = aes.CreateEncryptor();
        var plainBytes = Encoding.UTF8.GetBytes(plainText);

        byte[] cipherBytes;
        using (var ms = new MemoryStream())
        {
            using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            {
                cs.Write(plainBytes);
                // Writes the final padded block, so the ToArray call on the next line includes it.
                cs.FlushFinalBlock();
                cipherBytes = ms.ToArray();
            }
        }

        // "Salted__" + salt + ciphertext
        var result = new byte[16 + cipherBytes.Length];
        Encoding.ASCII.GetBytes("Salted__").CopyTo(result, 0);
        salt.CopyTo(result, 8);
        // Mirrors the layout Decrypt expects: prefix at 0, salt at 8, ciphertext at 16.
        cipherBytes.CopyTo(result, 16);

        return Convert.ToBase64String(result);
    }

    // OpenSSL key-derivation tarzı (CryptoJS ile uyumlu)
    private static (byte[] key, byte[] iv) DeriveKeyAndIV(string password, byte[] salt, int keyLen, int ivLen)
    {
        var pass = Encoding.UTF8.GetBytes(password);
        var result = Array.Empty<byte>();
        var last = Array.Empty<byte>();

        using var md5 = MD5.Create();
        // Each round yields 16 MD5 bytes; for keyLen 32 and ivLen 16, three rounds give 48 bytes,
        // with the key taken from bytes 0–31 and the IV from bytes 32–47.
        while (result.Length < keyLen + ivLen)
        {
            // Each round hashes the previous digest, then the passphrase bytes, then the salt; the
            // first round has no previous digest.
            var data = new byte[last.Length + pass.Length + salt.Length];
            Buffer.BlockCopy(last, 0, data, 0, last.Length);
            Buffer.BlockCopy(pass, 0, data, last.Length, pass.Length);
            Buffer.BlockCopy(salt, 0, data, last.Length + pass.Length, salt.Length);

            last = md5.ComputeHash(data);
            result = Combine(result, last);
        }

        var key = new byte[keyLen];
        var iv = new byte[ivLen];
        Buffer.BlockCopy(result, 0, key, 0, keyLen);
        Buffer.BlockCopy(result, keyLen, iv, 0, ivLen);

        return (key, iv);
    }

    private static byte[] Combine(byte[] a, byte[] b)
    {
        var combined = new byte[a.Length + b.Length];
        Buffer.BlockCopy(a, 0, combined, 0, a.Length);
        Buffer.BlockCopy(b, 0, combined, a.Length, b.Length);
        return combined;
    }
}
