/*
 * Key-value settings store set up from a context service. Reads take a default value, writes
 * return a bool, and an optional fileName defaults to null.
 */
using FENLEDEX.Library.Common;

namespace FENLEDEX.Library.Preference
{
    public interface IPreference
    {
        void Initialize(IContextService context);
        bool GetBool(string key, bool defaultValue, string fileName = null);
        string GetString(string key, string defaultValue, string fileName = null);

        bool SetBool(string key, bool value, string fileName = null);
        bool SetString(string key, string value, string fileName = null);
        void RemoveObject(string key, string fileName = null);
    }
}
