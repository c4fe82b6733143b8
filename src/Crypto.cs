/*
 * Turns strings into AES-CBC ciphertext written as lowercase hex and back again, using a built-in
 * key and IV. Encrypt and Decrypt parse the same two constants the same way and use the same mode
 * and default padding, so Decrypt reverses Encrypt's output.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

public static class Crypto
{
    private const string Key = "cb71c8db2de00432a68507d10ee5a13f38ecbf66b9843bedacf7c920cf5ce089";
    private const string IV = "a4658d83d4ef606af02b888fadb295b1";

    public static string Encrypt(string plainText)
    {
        // Each pair of hex digits becomes one byte: x runs over the even offsets, and Substring(x,
        // 2) reads two characters that are parsed in base 16.
        var key = Enumerable.Range(0, Key.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(Key.Substring(x, 2), 16)).ToArray();
        var iv = Enumerable.Range(0, IV.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(IV.Substring(x, 2), 16)).ToArray();
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            aes.IV = iv;
            aes.Mode = CipherMode.CBC;
            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                    {
                        // Disposing the writer and then the CryptoStream flushes the final padded
                        // block into memoryStream. That is why the bytes are read only after both
                        // using blocks have closed.
                        streamWriter.Write(plainText);
                    }
                }
                // BitConverter gives dash-separated uppercase pairs such as "0A-FF"; removing the
                // dashes and lowercasing yields "0aff".
                return BitConverter.ToString(memoryStream.ToArray()).Replace("-", "").ToLowerInvariant();
            }
        }
    }

    public static string Decrypt(string cipherTextHex)
    {
        // Input must be an even-length run of hex digits. An odd length makes the last Substring
        // throw, and a non-hex pair makes Convert.ToByte throw.
        byte[] cipherText = Enumerable.Range(0, cipherTextHex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(cipherTextHex.Substring(x, 2), 16)).ToArray();

        var key = Enumerable.Range(0, Key.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(Key.Substring(x, 2), 16)).ToArray();
        var iv = Enumerable.Range(0, IV.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(IV.Substring(x, 2), 16)).ToArray();
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            aes.IV = iv;
            aes.Mode = CipherMode.CBC;
            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
            using (MemoryStream memoryStream = new MemoryStream(cipherText))
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader streamReader = new StreamReader(cryptoStream))
                    {
                        // Reading to the end pulls every block through the decryptor. Ciphertext
                        // whose padding does not check out under this key and IV can throw a
                        // CryptographicException here.
                        return streamReader.ReadToEnd();
                    }
                }
            }
        }
    }
}
