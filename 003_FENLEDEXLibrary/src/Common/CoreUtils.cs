/*
 * Small static helpers: enum parsing that logs errors and falls back to the default, rounding and
 * truncating of floats through one decimal place, an MD5 hex digest, and clamping. It also
 * provides culture lookup that replaces neutral or listed cultures with en-US, which
 * GetCurrentLocaleInfo turns into a language_REGION string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Library.Common
{
    public static class CoreUtils
    {
        private static readonly string DefaultCultureName = "en-US";
        private static readonly CultureInfo DefaultCultureInfo = new CultureInfo(DefaultCultureName);

        private static readonly string LocaleInfoFormat = "{0}_{1}";

        /// <summary>
        /// Splitting "en-US" on '-' supplies "en" and "US" as the two format arguments, giving
        /// "en_US".
        /// </summary>
        private static readonly string DefaultLocaleInfo =
            string.Format(LocaleInfoFormat, DefaultCultureName.Split(new char[] {'-'}));

        /// <summary>
        /// 文字列をEnumに変換.
        /// </summary>
        /// <param name="stringValue">変換対象の文字列</param>
        /// <returns>Enum</returns>
        public static T EnumParse<T>(string stringValue)
        {
            try
            {
                // Any failure, such as a null or unknown name (names match case-sensitively), is
                // logged and yields default(T), the value 0.
                return (T) Enum.Parse(typeof(T), stringValue);
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e);
                // 変換対象のEnumを返す.
                return default(T);
            }
        }

        /// <summary>
        /// 四捨五入
        /// </summary>
        /// <param name="value">浮動小数点数</param>
        /// <returns>整数値</returns>
        public static int ToRound(this float value)
        {
            // Zero and NaN fail both comparisons and return 0.
            int ret = 0;

            if (value > 0.0f)
            {
                // The tenfold value plus 0.1 is floored to keep one decimal, and only that decimal
                // is then rounded half away from zero. So 2.5 gives 25.1, then 25, then 2.5 + 0.5
                // = 3.0, and the result is 3, while 2.45 gives 24.6, then 24, then 2.4 + 0.5 =
                // 2.9, and the result is 2. Negative values mirror this with Ceiling.
                ret =
                    (int) Math.Floor(
                        Math.Floor(Convert.ToDouble((value * 10.0f) + 0.1f)) / 10.0f + 0.5f);
            }
            else if (value < 0.0f)
            {
                ret =
                    (int)
                    Math.Ceiling(
                        Math.Ceiling(Convert.ToDouble((value * 10.0f) - 0.1f)) / 10.0f - 0.5f);
            }

            return ret;
        }

        /// <summary>
        /// 切り捨て
        /// </summary>
        /// <param name="value">浮動小数点数</param>
        /// <returns>整数値</returns>
        public static int ToFloor(this float value)
        {
            int ret = 0;

            if (value > 0.0f)
            {
                // Cuts toward zero, so −2.7 gives −2, not −3. The 0.1 nudge lets values within
                // 0.01 below an integer reach it: 2.991 gives 30.01, then 30, then 3.0, and the
                // result is 3.
                ret =
                    (int) Math.Floor(
                        Math.Floor(Convert.ToDouble((value * 10.0f) + 0.1f)) / 10.0f);
            }
            else if (value < 0.0f)
            {
                ret =
                    (int)
                    Math.Ceiling(
                        Math.Ceiling(Convert.ToDouble((value * 10.0f) - 0.1f)) / 10.0f);
            }

            return ret;
        }

        /// <summary>
        /// 文字列のMD5を取得
        /// </summary>
        /// <param name="sourceString">MD5の取得対象の文字列</param>
        /// <returns>MD5</returns>
        public static string CreateMD5Hash(string sourceString)
        {
            MD5 md5 = MD5.Create();
            byte[] sourceBytes = Encoding.UTF8.GetBytes(sourceString);
            byte[] hash = md5.ComputeHash(sourceBytes);
            StringBuilder builder = new StringBuilder();
            foreach (byte tempByte in hash)
            {
                // Each of the 16 hash bytes becomes two lowercase hex digits, so the result is
                // always 32 characters. The input is encoded as UTF-8, and a null string throws.
                builder.Append(tempByte.ToString("x2"));
            }

            return builder.ToString();
        }

        public static float Clamp(this float value, float min, float max)
        {
            // NaN fails both comparisons and comes back unchanged.
            return (value < min) ? min : (value > max) ? max : value;
        }
        
        public static CultureInfo GetCurrentCulture()
        {
            // 外部ライブラリへの連携IFも考慮して、引数でのデフォルト設定はしない。
            // ne|enにした場合(特定の言語のみ)、地域の情報が取れないため、対象リストに追加する
            var defaultLCIDState = new List<int>
            {
                CultureInfo.InvariantCulture.LCID,  
                0x0C00, // ne-NP(ネパール)
                0x1000, // en-029(カリブ海)
            };

            var running = CultureInfo.CurrentCulture;

            // neのNeutralとして返却される場合があるため、その際はenのデフォルトを返す
            if (running.IsNeutralCulture || defaultLCIDState.Contains(running.LCID))
            {
                running = DefaultCultureInfo;
                DebugLog.Info(null,
                    $"set default culture.(culture:{running}, LCID:{running.LCID}, IsNeutral:{running.IsNeutralCulture})");
            }

            // Otherwise the live CurrentCulture is returned; the fallback is one shared static
            // en-US instance.
            return running;
        }

        public static string GetCurrentLocaleInfo()
        {
            // 取得失敗用のデフォルト
            var locale = DefaultLocaleInfo;

            CultureInfo culture = null;
            try
            {
                culture = GetCurrentCulture();
                var region = new RegionInfo(culture.LCID);
                // Takes the first two characters of the culture name plus the region's two-letter
                // code, so "ja-JP" yields "ja_JP". Any exception here, for example when RegionInfo
                // rejects the LCID, is logged and "en_US" is returned.
                locale = string.Format(LocaleInfoFormat, culture.Name.Substring(0, 2), region.TwoLetterISORegionName);
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e, $"set default locale.(culture:{culture}, LCID:{culture?.LCID})");
                locale = DefaultLocaleInfo;
            }

            return locale;
        }
    }
}
