using FENLEDEX.Library.Preference;
using Xamarin.Forms;

namespace FENLEDEX.Models.Preference
{
    /// <summary>
    /// 設定値の読み書き（プラットフォームの IPreference を使う）
    /// </summary>
    public static class PreferenceUtil
    {
        /// <summary>
        /// 文字列を読み込む。サービスが無いときは既定値
        /// </summary>
        public static string Load(string key, string defaultValue)
        {
            var preference = DependencyService.Get<IPreference>();
            // The defaultValue type picks the overload: Load(key, false) reads a bool, and
            // Load(key, "x") reads a string.
            return preference != null ? preference.GetString(key, defaultValue) : defaultValue;
        }

        /// <summary>
        /// 真偽値を読み込む。サービスが無いときは既定値
        /// </summary>
        public static bool Load(string key, bool defaultValue)
        {
            var preference = DependencyService.Get<IPreference>();
            // Without a platform IPreference, defaultValue is returned and nothing is read.
            return preference != null ? preference.GetBool(key, defaultValue) : defaultValue;
        }

        /// <summary>
        /// 文字列を保存する
        /// </summary>
        public static void Save(string key, string value)
        {
            // Without a platform IPreference nothing is saved, and no error is raised.
            DependencyService.Get<IPreference>()?.SetString(key, value);
        }

        /// <summary>
        /// 真偽値を保存する
        /// </summary>
        public static void Save(string key, bool value)
        {
            DependencyService.Get<IPreference>()?.SetBool(key, value);
        }
    }
}
