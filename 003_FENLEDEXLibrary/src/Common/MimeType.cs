/*
 * Defines the supported MIME type strings and maps between them and file extensions in both
 * directions, though not symmetrically. GetMimeType accepts several extensions per type while
 * GetFileExtension returns one, and HEIF and HEIC both give ".heic". For example, ".jpe" maps to
 * image/jpeg, which maps back to ".jpg".
 */
using System;
using System.Collections.Generic;

namespace FENLEDEX.Library.Common
{
    /// <summary>
    /// サポートするmimetype定義
    /// </summary>
    public static class MimeType
    {
        /// <summary>
        /// 不明
        /// </summary>
        public const string Unknown = "unknown/unknown";

        /// <summary>
        /// ディレクトリ
        /// </summary>
        public const string Directory = "text/directory";

        /// <summary>
        /// JPEG
        /// </summary>
        public const string JPEG = "image/jpeg";

        /// <summary>
        /// PNG
        /// </summary>
        public const string PNG = "image/png";

        /// <summary>
        /// HEIF (HEVCの静止画)
        /// HEVCが動画のみに指定されているため、静止画用は表記上区別できない
        /// </summary>
        public const string HEIF = "image/heif";

        /// <summary>
        /// HEIC (HEIF規格に則ったHEVCベースの静止画フォーマットを特定する)
        /// </summary>
        public const string HEIC = "image/heic";

        /// <summary>
        /// 拡張子取得
        /// </summary>
        /// <param name="mimeType">mimeType</param>
        /// <returns>拡張子文字列</returns>
        public static string GetFileExtension(string mimeType)
        {
            var retString = string.Empty;

            // The switch compares exact, case-sensitive strings. Unknown, Directory, null or any
            // other value yields the empty string.
            switch (mimeType)
            {
                case JPEG:
                    retString = ".jpg";
                    break;
                case PNG:
                    retString = ".png";
                    break;
                case HEIF:
                case HEIC:
                    retString = ".heic";
                    break;
                default:
                    break;
            }

            return retString;
        }

        /// <summary>
        /// ファイル名からMimeTypeを判定する
        /// </summary>
        /// <param name="extension">拡張子を含んだファイル名</param>
        public static string GetMimeType(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return Unknown;
            }
            
            // The whole argument, lower-cased, is the key, so it must be the bare extension with
            // its dot: ".JPG" gives image/jpeg, while "a.jpg" gives Unknown.
            var mimeTypeDic = new Dictionary<string, string>
            {
                { ".jpe", JPEG },
                { ".jpeg", JPEG },
                { ".jpg", JPEG },
                { ".png", PNG },
                { ".pnz", PNG },
                { ".heif", HEIF },
                { ".heic", HEIC }
            };

            var mimeType = Unknown;

            if (!mimeTypeDic.TryGetValue(extension.ToLower(), out mimeType))
            {
                // TryGetValue writes null into mimeType on a miss, so Unknown must be set again
                // here.
                mimeType = Unknown;
            }

            return mimeType;
        }
    }
}
