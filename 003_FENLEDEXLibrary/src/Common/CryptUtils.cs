/*
 * Encrypts bytes or UTF-8 text with AES in CBC mode with PKCS7 padding, using a new random IV per
 * call. It returns Base64 of a blob laid out as the IV length in four ASCII decimal digits, then
 * the IV, then the ciphertext. Decrypt parses the same layout back and decodes the result as
 * UTF-8. GenerateParam derives key bytes by inverting every bit of its input. Failures inside the
 * crypto steps are logged and returned as null.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Library.Common
{
    public static class CryptUtils
    {
        // length of iv length part byte.
        private const int IvLengthSize = 4;
        // encryption key size.
        private const int CryptKeySize = 256;
        // encryption block size.
        private const int CryptBlockSize = 128;

        /// <summary>
        /// データ暗号化処理.
        /// </summary>
        /// <param name="toEncrytpString">暗号化対象文字列.</param>
        /// <param name="paramData">暗号化用鍵データ.</param>
        /// <returns>暗号化文字列.</returns>
        public static string Encrypt(string toEncrytpString, byte[] paramData)
        {
            if (toEncrytpString == null)
            {
                return null;
            }

            // A null string returns null before any encoding.
            return Encrypt(Encoding.UTF8.GetBytes(toEncrytpString), paramData);
        }

        /// <summary>
        /// データ暗号化処理.
        /// </summary>
        /// <param name="toEncryptData">暗号化対象データ.</param>
        /// <param name="paramData">暗号化用鍵データ.</param>
        /// <returns>暗号化文字列.</returns>
        public static string Encrypt(byte[] toEncryptData, byte[] paramData)
        {
            if (toEncryptData == null || paramData == null)
            {
                return null;
            }

            string resultEncryptString = null;

            try
            {
                // A key length AES does not accept throws inside the try, so the call logs the
                // error and returns null.
                AesManaged aes = CreateAes();
                // A new IV for every call means the same text encrypts differently each time.
                // Decrypt needs that IV, which is why it is stored in the blob.
                aes.GenerateIV();
                aes.Key = paramData;

                byte[] resultEncryptData =
                    aes.CreateEncryptor()
                        .TransformFinalBlock(toEncryptData, 0, toEncryptData.Length);

                // ivのバイト数(ivは4バイト固定とする[iv以上の長さになるため])
                var ivLengthString = $"{aes.IV.Length:D4}";

                // バイナリ読み込み
                byte[] ivLength = Encoding.UTF8.GetBytes(ivLengthString);

                // 1.ivバイト数記録バイト配列 + 2.iv記録バイト配列 + 3.暗号化データバイト配列 を連結
                var tata = new List<byte>();
                tata.AddRange(ivLength);
                tata.AddRange(aes.IV);
                tata.AddRange(resultEncryptData);

                // Example: a 5-byte input pads to one 16-byte block, so the blob is 4 + 16 + 16 =
                // 36 bytes, starts with "0016" and becomes 48 Base64 characters.
                resultEncryptString = Convert.ToBase64String(tata.ToArray());
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e);
            }

            return resultEncryptString;
        }

        /// <summary>
        /// データ復号化処理.
        /// </summary>
        /// <param name="toDecryptString">復号化対象文字列.</param>
        /// <param name="paramData">暗号化用鍵データ.</param>
        /// <returns>復号化文字列.</returns>
        public static string Decrypt(string toDecryptString, byte[] paramData)
        {
            if (toDecryptString == null)
            {
                return null;
            }

            // FromBase64String runs outside any try, so malformed Base64 throws to the caller
            // instead of returning null.
            return Decrypt(Convert.FromBase64String(toDecryptString), paramData);
        }

        /// <summary>
        /// 暗号化・復号化用鍵生成.
        /// </summary>
        /// <param name="data">ベースデータ.</param>
        /// <returns>暗号化・復号化用鍵データ.</returns>
        public static byte[] GenerateParam(byte[] data)
        {
            byte[] paramData = new byte[data.Length];
            for (int index = 0; index < data.Length; index++)
            {
                // 単純に反転させた情報を取得
                paramData[index] = (byte)(data[index] ^ (byte)0xff);
            }

            return paramData;
        }

        /// <summary>
        /// Aes作成.
        /// </summary>
        /// <returns>Aes作成インスタンス.</returns>
        private static AesManaged CreateAes()
        {
            // Encrypt and Decrypt both take their settings from here, so any change must keep both
            // sides matching or existing blobs stop decrypting.
            AesManaged aes = new AesManaged();
            aes.KeySize = CryptKeySize;
            aes.BlockSize = CryptBlockSize;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        /// <summary>
        /// データ復号化処理.
        /// </summary>
        /// <param name="toDecryptData">復号化対象データ.</param>
        /// <param name="paramData">復号化用鍵データ.</param>
        /// <returns>復号化文字列.</returns>
        private static string Decrypt(byte[] toDecryptData, byte[] paramData)
        {
            if (toDecryptData == null || paramData == null)
            {
                return null;
            }

            string resultDecryptString = null;

            try
            {
                // ivのサイズ
                byte[] ivLengthData = new byte[IvLengthSize];
                // The four prefix bytes are read as decimal text. Input that is too short or
                // non-numeric throws and is caught below, returning null.
                Array.Copy(toDecryptData, 0, ivLengthData, 0, IvLengthSize);

                // iv
                int ivLengthSize = Convert.ToInt32(Encoding.UTF8.GetString(ivLengthData));
                byte[] iv = new byte[ivLengthSize];
                Array.Copy(toDecryptData, IvLengthSize, iv, 0, ivLengthSize);

                // encryptData
                int exceptIvSize = IvLengthSize + ivLengthSize;
                // Everything after the prefix and the IV is ciphertext; in the 36-byte example
                // that is 36 − 20 = 16 bytes.
                int dataLength = toDecryptData.Length - exceptIvSize;
                byte[] encryptData = new byte[dataLength];
                // データの終端までの長さで切り出し
                Array.Copy(toDecryptData, exceptIvSize, encryptData, 0, dataLength);

                AesManaged aes = CreateAes();
                aes.IV = iv;
                aes.Key = paramData;

                // A failed PKCS7 padding check, which a wrong key or altered bytes commonly cause,
                // throws here and ends in null.
                byte[] resultDecryptData =
                    aes.CreateDecryptor()
                        .TransformFinalBlock(encryptData, 0, encryptData.Length);

                resultDecryptString = Encoding.UTF8.GetString(resultDecryptData);
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e);
                return null;
            }

            return resultDecryptString;
        }
    }
}
