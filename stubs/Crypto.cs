// Stand-in for the outside RALVORIA.Security library, which can't be had here. It keeps the
// trial record as Base64 text: AES-CBC cipher text with an HMAC-SHA256 tag, so that text that is
// not Base64 throws FormatException and altered cipher text throws CryptographicException.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RALVORIA.Security
{
    public class Crypto
    {
        private static readonly byte[] salt = Encoding.UTF8.GetBytes("LRDisplay trial record");
        private readonly byte[] cipherKey;
        private readonly byte[] tagKey;

        public Crypto()
        {
            using (var derive = new Rfc2898DeriveBytes("LRDisplay", salt, 1000))
            {
                cipherKey = derive.GetBytes(32);
                tagKey = derive.GetBytes(32);
            }
        }

        public string Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = cipherKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
                byte[] body = aes.IV.Concat(cipher).ToArray();
                return Convert.ToBase64String(body.Concat(tag(body)).ToArray());
            }
        }

        public string Decrypt(string cipherText)
        {
            byte[] all = Convert.FromBase64String(cipherText);
            if (all.Length < 16 + 16 + 32)
            {
                throw new CryptographicException("The text is too short to be a trial record");
            }
            byte[] body = all.Take(all.Length - 32).ToArray();
            if (!tag(body).SequenceEqual(all.Skip(body.Length)))
            {
                throw new CryptographicException("The trial record has been altered");
            }
            using (var aes = Aes.Create())
            {
                aes.Key = cipherKey;
                aes.IV = body.Take(16).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(body, 16, body.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private byte[] tag(byte[] body)
        {
            using (var hmac = new HMACSHA256(tagKey))
            {
                return hmac.ComputeHash(body);
            }
        }
    }
}
