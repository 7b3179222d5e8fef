using System;
using System.IO;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Preference;

namespace FENLEDEX.Library.CloudLinkService
{
    /// <summary>
    /// Terms of use of the cloud photo service: the version the user agreed to (preference
    /// CloudLinkAgreedTermsVersion) and the links of the current terms, kept in a file.
    /// </summary>
    public static class CloudLinkTerm
    {
        private const string TermsFileName = "CloudLinkTerms.txt";

        public static bool IsTermsAgreed => !string.IsNullOrEmpty(AgreedVersion);

        private static string AgreedVersion => PreferenceUtil.Load(PreferenceKey.CloudLinkAgreedTermsVersion, string.Empty);

        /// <summary>
        /// The terms need agreeing to when the service names a version other than the agreed one.
        /// </summary>
        public static bool NeedsTermsUpdate(string termsVersion)
        {
            return !string.IsNullOrEmpty(termsVersion) && termsVersion != AgreedVersion;
        }

        public static void Agreed(string termsVersion)
        {
            PreferenceUtil.Save(PreferenceKey.CloudLinkAgreedTermsVersion, termsVersion ?? string.Empty);
        }

        /// <summary>
        /// Saves the links of the terms of use and of the privacy policy for GetTerms.
        /// </summary>
        public static void SaveTermsToFile(string eula, string privacyPolicy)
        {
            try
            {
                var directoryPath = PathEx.GetDirectoryPath(DirectoryKey.CloudLinkTerms);
                Directory.CreateDirectory(directoryPath);
                File.WriteAllText(Path.Combine(directoryPath, TermsFileName),
                    (eula ?? string.Empty) + Environment.NewLine + Environment.NewLine + (privacyPolicy ?? string.Empty));
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
            }
        }

        /// <summary>
        /// Text of the saved terms (empty when none were saved).
        /// </summary>
        public static string GetTerms()
        {
            try
            {
                var filePath = Path.Combine(PathEx.GetDirectoryPath(DirectoryKey.CloudLinkTerms), TermsFileName);
                return File.Exists(filePath) ? File.ReadAllText(filePath) : string.Empty;
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                return string.Empty;
            }
        }
    }
}
