// Encrypt/Decrypt for the game's saved files and keychain values (AES, keyed by BH6Constants.ENCRYPTION_SALT).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityExtensions
{
    /// <summary>
    /// Encrypt gives base64 text: a random 16-byte IV followed by the AES-256-CBC cipher text of the
    /// UTF-8 string, the key being SHA-256 of BH6Constants.ENCRYPTION_SALT. The text holds no line
    /// break, so one encrypted value fits on one line. Decrypt undoes it and throws on text that
    /// Encrypt did not make.
    /// </summary>
    public static class EncryptionExtensions
    {
        public static string Encrypt(this string text)
        {
            using (Aes aes = CreateAes())
            {
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }

        public static string Decrypt(this string text)
        {
            byte[] data = Convert.FromBase64String(text.Trim());
            using (Aes aes = CreateAes())
            {
                int ivLength = aes.BlockSize / 8;
                if (data.Length < ivLength)
                {
                    throw new CryptographicException("Encrypted text is too short");
                }
                byte[] iv = new byte[ivLength];
                Buffer.BlockCopy(data, 0, iv, 0, ivLength);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(BH6Constants.ENCRYPTION_SALT));
            }
            return aes;
        }
    }
}
