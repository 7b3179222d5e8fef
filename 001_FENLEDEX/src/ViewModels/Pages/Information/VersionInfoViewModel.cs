using FENLEDEX.Common.Binding;
using FENLEDEX.ViewModels.ModelBase;
using Xamarin.Essentials;

namespace FENLEDEX.ViewModels.Pages.Information
{
    public class VersionInfoViewModel : ApplicationViewModelBase
    {
        public const string CopyeightFromYear = "2018";
        public const string CopyeightToYear = "2024";

        /// <summary>
        /// Backing field of 'VersionText' property.
        /// </summary>
        private string _versionText;

        /// <summary>
        /// Backing field of 'CopylightText' property.
        /// </summary>
        private string _copylightText;

        /// <summary>
        /// Backing field of 'OnDoubleTapVersionText' property.
        /// </summary>
        private DelegateCommand _onDoubleTapVersionText;

        /// <summary>
        /// False while the version string is shown and true while the build string is shown.
        /// </summary>
        private bool _showVersionCode;

        public string VersionText
        {
            get => _versionText;
            set => SetProperty(ref _versionText, value);
        }

        public string CopylightText
        {
            get => _copylightText;
            set => SetProperty(ref _copylightText, value);
        }

        /// <summary>
        /// Command of double tap event on Version.
        /// </summary>
        public DelegateCommand OnDoubleTapVersionText
        {
            get
            {
                // Created on first access and reused afterwards.
                return _onDoubleTapVersionText ?? (_onDoubleTapVersionText = new DelegateCommand(OnDoubleTapVersionTextCommand));
            }
        }

        public VersionInfoViewModel() : base()
        {
            VersionText = Resources.Localize.LocalizeStrings.gl_AboutApp_Version + " " + AppInfo.VersionString;
            CopylightText = string.Format(Resources.Localize.LocalizeStrings.gl_AboutApp_Copyright, CopyeightFromYear, CopyeightToYear);
        }

        /// <summary>
        /// Double tap event method.
        /// </summary>
        private void OnDoubleTapVersionTextCommand()
        {
            // The first double tap shows the build string and the next one restores the version
            // string. The flag flips after each swap.
            if (_showVersionCode)
            {
                VersionText = Resources.Localize.LocalizeStrings.gl_AboutApp_Version + " " + AppInfo.VersionString;
            }
            else
            {
                VersionText = Resources.Localize.LocalizeStrings.gl_AboutApp_Build + " " + AppInfo.BuildString;
            }

            _showVersionCode = !_showVersionCode;
        }
    }
}
