using System;
using System.Security.Cryptography;
using System.Text;

namespace BriroNex.Utils
{
    /// <summary>
    /// Decrypts the values of the upgrade feed: AES-256, CBC, PKCS7, Base64 in, UTF-8 text out.
    /// </summary>
    public class SimpleAES
    {
        /// <summary>
        /// Key shared with the upgrade server.
        /// </summary>
        private static readonly byte[] _arrKey = { 180, 223, 46, 59, 212, 86, 6, 31, 219, 222, 88, 174, 134, 142, 21, 202,
                                                   226, 50, 23, 177, 247, 174, 245, 16, 229, 57, 94, 186, 45, 173, 255, 33 };

        /// <summary>
        /// Initialization vector shared with the upgrade server.
        /// </summary>
        private static readonly byte[] _arrIV = { 159, 223, 122, 51, 141, 146, 154, 3, 248, 34, 164, 36, 100, 209, 89, 4 };

        /// <summary>
        /// Decrypt a Base64 encoded value of the upgrade feed.
        /// </summary>
        /// <param name="strEncrypted">The encrypted value, Base64 encoded.</param>
        /// <returns>The plain text.</returns>
        public string DecryptString(string strEncrypted)
        {
            byte[] data = Convert.FromBase64String(strEncrypted);
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform decryptor = aes.CreateDecryptor(_arrKey, _arrIV))
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                } //using
            } //using
        }
    }
}
