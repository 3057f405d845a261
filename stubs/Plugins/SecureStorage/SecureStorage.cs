// Stand-in for the platform's secure storage (keychain / keystore): strings are encrypted with AES under a key
// derived from a fixed app salt and this device's id, so a save copied to another device can't be read.
// The result is base64 of IV + ciphertext.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class SecureStorage
{
    static readonly byte[] kSalt = Encoding.UTF8.GetBytes("TELNELIN.SecureStorage.v1");
    static byte[] s_key;
    static string s_keyDevice;

    static byte[] Key()
    {
        string device = SystemInfo.deviceUniqueIdentifier;
        if (s_key == null || s_keyDevice != device)
        {
            s_key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(device), kSalt, 10000, HashAlgorithmName.SHA256, 32);
            s_keyDevice = device;
        }
        return s_key;
    }

    public static string EncryptString(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return Convert.ToBase64String(result);
        }
    }

    public static string DecryptString(string encryptedValue)
    {
        byte[] data = Convert.FromBase64String(encryptedValue);
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key();
            byte[] iv = data[..16];
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), iv));
        }
    }
}
