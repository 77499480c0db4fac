// Stand-in for the EncryptStringSample.StringCipher helper: Encrypt/Decrypt a string with a
// passphrase, and the HMAC that signs server requests. Encrypt uses AES-256-CBC with a key derived
// from the passphrase by PBKDF2 (SHA-256) over a random salt; the Base64 output carries
// salt (16 bytes) + IV (16 bytes) + cipher text. Decrypt reverses it and throws on a wrong
// passphrase or broken input. ComputeHmac is HMAC-SHA256 of the data, as Base64.
using System;
using System.Security.Cryptography;
using System.Text;

namespace EncryptStringSample
{
    public static class StringCipher
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 10000;

        private static byte[] DeriveKey(string passPhrase, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passPhrase), salt, Iterations, HashAlgorithmName.SHA256, KeySize);
        }

        public static string Encrypt(string plainText, string passPhrase)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(passPhrase, salt);
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
                byte[] result = new byte[SaltSize + IvSize + cipher.Length];
                Buffer.BlockCopy(salt, 0, result, 0, SaltSize);
                Buffer.BlockCopy(aes.IV, 0, result, SaltSize, IvSize);
                Buffer.BlockCopy(cipher, 0, result, SaltSize + IvSize, cipher.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] all = Convert.FromBase64String(cipherText);
            if (all.Length < SaltSize + IvSize)
            {
                throw new CryptographicException("StringCipher: cipher text too short");
            }
            byte[] salt = new byte[SaltSize];
            byte[] iv = new byte[IvSize];
            Buffer.BlockCopy(all, 0, salt, 0, SaltSize);
            Buffer.BlockCopy(all, SaltSize, iv, 0, IvSize);
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(passPhrase, salt);
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(all, SaltSize + IvSize, all.Length - SaltSize - IvSize), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }

        public static string ComputeHmac(byte[] data, byte[] key)
        {
            return Convert.ToBase64String(HMACSHA256.HashData(key, data));
        }
    }
}
