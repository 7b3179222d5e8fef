/*
 * Stores and reads bool and string settings in Android SharedPreferences, using the context
 * supplied to Initialize. Each call looks up the named preferences file again, or the "Default"
 * file when no name is given, opens it in private mode and writes with a synchronous Commit. If
 * Initialize has not been called, or the current context is not an Android Context, reads return
 * the caller's default, writes return false and removals do nothing.
 */
using Android.Content;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Preference;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Preference.Preference))]

namespace FENLEDEX.Android.Models.Preference
{
    public class Preference : IPreference
    {
        /// <summary>
        /// SharedPreferencesã®NAMEå®šæ°
        /// </summary>
        private const string DefaultName = "Default";

        /// <summary>
        /// Set only by Initialize, which must run before any read or write can reach storage.
        /// </summary>
        private IContextService _contextService;

        public void Initialize(IContextService context)
        {
            _contextService = context;
        }

        public bool GetBool(string key, bool defaultValue, string fileName = null)
        {
            // A null key skips storage entirely and returns the default.
            if (key == null)
            {
                return defaultValue;
            }

            var sharedPreferences = GetSharedPreferences(fileName);
            // The default covers both a missing key and a missing preferences object.
            return sharedPreferences?.GetBoolean(key, defaultValue) ?? defaultValue;
        }

        /// <summary>
        /// Stringã®è¨å®å¤ã®åå¾
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetString(string key, string defaultValue, string fileName = null)
        {
            if (key == null)
            {
                // A null key returns the default without touching storage.
                return defaultValue;
            }
            var sharedPreferences = GetSharedPreferences(fileName);
            // When the preferences object is missing, the null-conditional chain falls back to the
            // default.
            return sharedPreferences?.GetString(key, defaultValue) ?? defaultValue;
        }

        /// <summary>
        /// Booleanã®è¨å®å¤ã®ä¿å­
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetBool(string key, bool value, string fileName = null)
        {
            if (key == null)
            {
                return false;
            }

            var sharedPreferencesEditor
                = GetSharedPreferences(fileName)?.Edit();
            sharedPreferencesEditor?.PutBoolean(key, value);
            // Commit writes synchronously and reports success. False means either that the write
            // failed or that no preferences could be opened.
            return sharedPreferencesEditor?.Commit() ?? false;
        }

        /// <summary>
        /// Stringã®è¨å®å¤ã®ä¿å­
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetString(string key, string value, string fileName = null)
        {
            if (key == null)
            {
                return false;
            }

            var sharedPreferencesEditor
                = GetSharedPreferences(fileName)?.Edit();
            sharedPreferencesEditor?.PutString(key, value);
            // Works like SetBool for strings: Commit's result is returned, or false when no editor
            // could be obtained.
            return sharedPreferencesEditor?.Commit() ?? false;
        }

        /// <summary>
        /// å¼æ°ãnullã®å ´åã¯å¨ãªãã¤ã³ã¹ã¿ã³ã¹ãéã¸ãåé¤ããã
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public void RemoveObject(string key, string fileName = null)
        {
            // A null key returns at once, so no entry is removed.
            if (key == null)
            {
                return;
            }

            var sharedPreferencesEditor
                = GetSharedPreferences(fileName)?.Edit();
            sharedPreferencesEditor?.Remove(key);
            // The result of Commit is discarded, so a failed removal goes unnoticed.
            sharedPreferencesEditor?.Commit();

        }
        /// <summary>
        /// ããã­ã¹ã¿ã³ã¹ãåå¾ãã
        /// </summary>
        /// <returns></returns>
        private ISharedPreferences GetSharedPreferences(string name)
        {
            var fileName = name ?? DefaultName;
            FileCreationMode fileCreationMode = FileCreationMode.Private;
            // Uses the context that is current when the call is made, not one saved at Initialize.
            // It yields null when no context service is set or when the current object is not a
            // Context.
            return (_contextService?.Current as Context)?.GetSharedPreferences(fileName, fileCreationMode);
        }
    }
}
