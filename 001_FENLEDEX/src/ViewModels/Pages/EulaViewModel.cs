/*
 * Backs a page that shows one of four texts (the EULA, the analytics survey, the licence text or
 * the cloud-link terms), chosen by the "Mode" entry of the dictionary passed to Initialize. The
 * EULA and survey texts carry a version number on their last line: GetVersion reads it and
 * RemoveVersionText strips it before display. That number is compared with the last version saved
 * in preferences, both by the static IsNeedDisplay checks and by AgreeButtonStatus. The agree and
 * disagree commands decide where navigation goes next, per mode, and save the newly displayed
 * version. A shared busy flag keeps one command from running inside another.
 */
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.ContextService;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.Preference;
using FENLEDEX.Resources.Licence;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Resources.Survey;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.Views.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Models.Photo;
using FENLEDEX.Library.CloudLinkService;
using FENLEDEX.Resources.Eula;
using FENLEDEX.Common;

namespace FENLEDEX.ViewModels.Pages
{
    public class EulaViewModel : ApplicationViewModelBase
    {
        #region Constants

        /// <summary>
        /// Keys and values of the string dictionary read by Initialize; ToAgreeCommand builds the
        /// same kind of dictionary to reopen this view model in survey mode.
        /// </summary>
        public const string InitializeParamModeKey = "Mode";
        public const string InitializeParamModeEula = "Eula";
        public const string InitializeParamModeAnalytics = "Analytics";
        public const string InitializeParamModeLicense = "License";
        public const string InitializeParamModeCloudLinkTerms = "CloudLinkTerms";

        /// <summary>
        /// Only the exact value "1" shows the agree button; any other value, or a missing
        /// dictionary, hides it.
        /// </summary>
        public const string InitializeParamIsVisibleButtonKey = "IsVisibleButton";
        public const string InitializeParamIsVisibleButtonTrue = "1";
        public const string InitializeParamIsVisibleButtonFalse = "0";

        /// <summary>
        /// Only the survey commands read this. "Home" makes them replace the root with the home
        /// page; any other value returns to the previous page through OnBack.
        /// </summary>
        public const string InitializeParamDistTransitionKey = "DistTransition";
        public const string InitializeParamDistTransitionHome = "Home";
        public const string InitializeParamDistTransitionBack = "Back";

        #endregion

        #region Member

        private string _eulaText;
        private HtmlWebViewSource _htmlText;
        private bool _isVisibleAgreeButton;
        private bool _isUseWebView;

        private DelegateCommand _toAgree;
        private DelegateCommand _toDisagree;

        /// <summary>
        /// Counts from the end of the split text, so 1 selects the last line, which holds the
        /// version number.
        /// </summary>
        private const int VersionLineFromLast = 1;
        /// <summary>
        /// Used when no version has been saved yet, so any positive version in the text counts as
        /// newer.
        /// </summary>
        private const string DefaultRecentVersion = "0";

        private string _eulaMode;
        private string _distTransition;
        /// <summary>
        /// Set for the duration of a command and cleared in its finally block, so it only stops a
        /// command that starts while another is still running synchronously.
        /// </summary>
        private bool _isExecuteDone = false;

        #endregion

        #region Propertys

        /// <summary>
        /// 文言
        /// </summary>
        public string EulaText
        {
            get { return _eulaText; }
            set { SetProperty(ref _eulaText, value); }
        }

        /// <summary>
        /// HTML表示の場合のテキスト
        /// </summary>
        public HtmlWebViewSource WebSource
        {
            get { return _htmlText; }
            set { SetProperty(ref _htmlText, value); }
        }

        /// <summary>
        /// 同意ボタンの表示
        /// </summary>
        public bool IsVisibleAgreeButton
        {
            get { return _isVisibleAgreeButton; }
            set { SetProperty(ref _isVisibleAgreeButton, value); }
        }
        /// <summary>
        /// true : Web表示, false : Text表示
        /// </summary>
        public bool IsUseWebView
        {
            get { return _isUseWebView; }
            set { SetProperty(ref _isUseWebView, value); }
        }

        /// <summary>
        /// Analyst用ダイアログの同意ボタンステータス
        /// </summary>
        public AnalystLogger.AgreementStatus AgreeButtonStatus
        {
            // Only survey mode reports a stored answer. If the survey text's version is newer than
            // the last one saved (for example text version 3 against saved "2"), the earlier
            // answer belongs to an older survey and Unknown is returned.
            get
            {
                // Analyst用のダイアログの場合
                if (_eulaMode == InitializeParamModeAnalytics)
                {
                    long recentSurveyVersion = Int32.Parse(PreferenceUtil.Load("RecentDisplaySurveyVersion", DefaultRecentVersion));
                    long displayVersion = GetVersion(Survey.Get());

                    // 画面に表示しているアンケートバージョンが最後に表示したアンケートバージョンより新しい場合
                    if (displayVersion > recentSurveyVersion)
                    {
                        return AnalystLogger.AgreementStatus.Unknown;
                    }

                    return AnalystLogger.GetAgreement();
                }

                return AnalystLogger.AgreementStatus.Unknown;
            }
        }

        public DelegateCommand ToAgree
        {
            get
            {
                if (_toAgree == null)
                {
                    _toAgree = new DelegateCommand(ToAgreeCommand);
                }

                return _toAgree;
            }
        }

        public DelegateCommand ToDisagree
        {
            get
            {
                if (_toDisagree == null)
                {
                    _toDisagree = new DelegateCommand(ToDisagreeCommand);
                }

                return _toDisagree;
            }
        }

        #endregion

        /// <summary>
        /// All three keys must be present when a string dictionary is passed, because the indexer
        /// is used. A parameter of any other type leaves the mode and destination null, which falls
        /// to the EULA branch below.
        /// </summary>
        public override void Initialize(object param)
        {
            base.Initialize(param);

            // 画面表示前のパラメータ読み込むように項目を設定
            if (param != null)
            {
                Dictionary<string, string> dict = param as Dictionary<string, string>;
                _eulaMode = dict?[InitializeParamModeKey];
                _isVisibleAgreeButton = dict?[InitializeParamIsVisibleButtonKey] == InitializeParamIsVisibleButtonTrue;
                _distTransition = dict?[InitializeParamDistTransitionKey];
            }

            IsVisibleAgreeButton = _isVisibleAgreeButton;

            // The default branch covers the "Eula" mode as well as a null or unknown mode. The
            // survey and EULA texts have their version line removed; the licence and terms texts
            // are shown as they are.
            switch (_eulaMode)
            {
                case InitializeParamModeAnalytics:
                    Title = LocalizeStrings.gl_Extended_Survey_Title;
                    EulaText = RemoveVersionText(Survey.Get());
                    IsUseWebView = false;
                    break;
                case InitializeParamModeLicense:
                    Title = LocalizeStrings.gl_AboutApp_LicenseInfo_Title;
                    // On iOS the licence is escaped and wrapped in the HTML template for a web
                    // view; other platforms show the same text as plain text.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        WebSource = new HtmlWebViewSource
                        {
                            Html = ConvertHtml(Licence.Get())
                        };
                        IsUseWebView = true;
                    }
                    else
                    {
                        EulaText = Licence.Get();
                        IsUseWebView = false;
                    }
                    break;
                case InitializeParamModeCloudLinkTerms:
                    Title = LocalizeStrings.gl_WebService_Terms_Title;
                    EulaText = CloudLinkTerm.GetTerms();
                    IsUseWebView = false;
                    break;
                default:
                    Title = LocalizeStrings.gl_Eula;
                    EulaText = RemoveVersionText(Resources.Eula.Eula.Get());
                    IsUseWebView = false;
                    break;
            }
        }

        /// <summary>
        /// EULA画面の表示が必要かを判定する
        /// </summary>
        /// <returns></returns>
        public static bool IsNeedDisplayEula()
        {
            // EULA表示バージョンを判定(現在起動しているアプリのバージョンが最後に起動したバージョンより新しい場合のみチェック)
            bool isUpdatedApp = AppInfo.NewerThenLastLaunchVersion();
            // The EULA check runs only when the app reports it is newer than the last launched
            // version. Otherwise the EULA is never requested, whatever the stored number.
            if (!isUpdatedApp)
            {
                return false;
            }

            // Example: stored "RecentDisplayEulaVersion" is "3" and the EULA text ends with the
            // line "4", so 4 > 3 and the EULA must be shown. A stored "4" would return false.
            long displayVersion = GetVersion(Resources.Eula.Eula.Get());
            long recentVersion = Int32.Parse(PreferenceUtil.Load("RecentDisplayEulaVersion", DefaultRecentVersion));

            if (displayVersion > recentVersion)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Survey画面の表示が必要かを判定する
        /// </summary>
        /// <returns></returns>
        public static bool IsNeedDisplaySurvey()
        {
            // A survey that was never answered is always requested. Otherwise it is requested only
            // when the survey text's version is newer than the last one saved.
            if (AnalystLogger.GetAgreement() == AnalystLogger.AgreementStatus.Unknown)
            {
                return true;
            }

            // 最後に表示したバージョンを判定
            long recentSurveyVersion = Int32.Parse(PreferenceUtil.Load("RecentDisplaySurveyVersion", DefaultRecentVersion));
            long displayVersion = GetVersion(Survey.Get());

            if (displayVersion > recentSurveyVersion)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 同意するボタン制御
        /// </summary>
        private void ToAgreeCommand()
        {
            // A second call made while this command is still running returns at once.
            if (_isExecuteDone)
            {
                return;
            }
            try
            {
                _isExecuteDone = true;

                // EulaPage以外からのアクセスは破棄
                if (NavigationService.Instance.CurrentPage.GetType() != typeof(EulaPage))
                {
                    return;
                }

                switch (_eulaMode)
                {
                    case InitializeParamModeEula:
                        // After the EULA is accepted, the survey page replaces the root only when
                        // no survey answer is stored and analytics is available. Its "Home"
                        // destination sends the user on to the home page once the survey is
                        // answered.
                        if (AnalystLogger.GetAgreement() == AnalystLogger.AgreementStatus.Unknown && AnalystLogger.IsAnalystAvailable)
                        {
                            // アンケート表示
                            Dictionary<string, string> param = new Dictionary<string, string> {
                                { InitializeParamModeKey, InitializeParamModeAnalytics },
                                { InitializeParamIsVisibleButtonKey, InitializeParamIsVisibleButtonTrue },
                                { InitializeParamDistTransitionKey, InitializeParamDistTransitionHome }
                            };
                            NavigationService.Instance.ReplaceRoot<EulaViewModel>(param);
                        }
                        else
                        {
                            NavigationService.Instance.ReplaceRoot<HomeViewModel>(null);
                        }

                        // 表示したバージョンを保存
                        PreferenceUtil.Save("RecentDisplayEulaVersion", GetVersion(Resources.Eula.Eula.Get()).ToString());
                        // Androidの場合通知の有効判定処理
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            // The notification prompt is queued on the main thread and not
                            // awaited, so the command's finally block runs before the prompt
                            // finishes.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // 通知を有効にしますかの判定
                                await UIUtils.AccessNotification();
                            });
                        }

                        break;
                    case InitializeParamModeAnalytics:
                        // 同意する
                        AnalystLogger.SetAgreement(AnalystLogger.AgreementStatus.Agree);
                        SendLogAnalystAgree();
                        if (_distTransition == InitializeParamDistTransitionHome)
                        {
                            NavigationService.Instance.ReplaceRoot<HomeViewModel>(null);
                        }
                        else
                        {
                            OnBack(null, true);
                        }

                        // 表示したバージョンを保存
                        PreferenceUtil.Save("RecentDisplaySurveyVersion", GetVersion(Survey.Get()).ToString());

                        break;

                    case InitializeParamModeCloudLinkTerms:

                        // The caller receives the terms result through OnBack: "1" for agree here
                        // and "0" in the disagree command, with SourcePage set to "Terms".
                        Dictionary<string, object> prm = new Dictionary<string, object>();
                        prm["SourcePage"] = "Terms";
                        prm["TermsResult"] = "1";

                        OnBack(prm, true);

                        break;

                    default:
                        // The licence mode and any unknown mode only go back.
                        OnBack(null, true);
                        break;
                }
            }
            finally
            {
                _isExecuteDone = false;
            }
        }

        /// <summary>
        /// 同意しないボタン制御
        /// </summary>
        private void ToDisagreeCommand()
        {
            if (_isExecuteDone)
            {
                return;
            }

            try
            {
                _isExecuteDone = true;

                // EulaPage以外からのアクセスは破棄
                if (NavigationService.Instance.CurrentPage.GetType() != typeof(EulaPage))
                {
                    return;
                }

                switch (_eulaMode)
                {
                    case InitializeParamModeEula:
                        // アプリを終了
                        ContextService.Get().FinishApp();
                        break;

                    case InitializeParamModeAnalytics:
                        // 同意しない
                        AnalystLogger.SetAgreement(AnalystLogger.AgreementStatus.Disagree);
                        if (_distTransition == InitializeParamDistTransitionHome)
                        {
                            NavigationService.Instance.ReplaceRoot<HomeViewModel>(null);
                        }
                        else
                        {
                            // 前の画面に戻る
                            OnBack(null, true);
                        }

                        // 表示したバージョンを保存
                        PreferenceUtil.Save("RecentDisplaySurveyVersion", GetVersion(Survey.Get()).ToString());

                        break;

                    case InitializeParamModeCloudLinkTerms:

                        Dictionary<string, object> prm = new Dictionary<string, object>();
                        prm["SourcePage"] = "Terms";
                        prm["TermsResult"] = "0";

                        OnBack(prm, true);
                        break;

                    // The licence mode and any unknown mode only go back.
                    default:
                        OnBack(null, true);
                        break;
                }
            }
            finally
            {
                _isExecuteDone = false;
            }
        }

        /// <summary>
        /// Analystロギングの「アンケート回答（同意）」「アンケート回答（言語選択）」送信処理
        /// </summary>
        private void SendLogAnalystAgree()
        {
            // アンケート回答（同意）送信
            Dictionary<string, object> sendDict = new Dictionary<string, object>
            {
                { "num_agree", 1 }
            };
            // Sends the agreement count first, then the language answer through AnalystLogger.
            AnalystLogger.LogEvent("fenledex_analytics", sendDict);

            // アンケート回答（言語選択）送信
            AnalystLogger.SendLogAnalystLang();
        }

        /// <summary>
        /// 文言内の最終行のバージョンを取得する
        /// </summary>
        /// <param name="fromText">文言</param>
        /// <returns>バージョン(アンケート、eula)</returns>
        private static int GetVersion(string fromText)
        {
            // Null or empty text has version 0, which is never greater than a stored version, so
            // nothing is asked for.
            if (string.IsNullOrEmpty(fromText))
            {
                return 0;
            }

            // Splits on "\n" only. Text that ends with "\n" has an empty last element and so gets
            // version 0. A last line that does not parse as an integer, such as "v2", also gets
            // version 0.
            var lines = fromText.Split('\n');

            if (lines.Length == 0)
            {
                return 0;
            }

            int lastVersion = 0;

            // Example: "Terms\nBody\n5" splits into three elements, and index 3 − 1 = 2 holds "5",
            // so the version is 5.
            var lastText = lines[lines.Length - VersionLineFromLast];
            if (!string.IsNullOrEmpty(lastText))
            {
                try
                {
                    lastVersion = Int32.Parse(lastText);
                }
                catch (Exception)
                {
                    lastVersion = 0;
                }
            }

            return lastVersion;
        }

        /// <summary>
        /// 文言内の最終行のバージョンを除去する
        /// </summary>
        /// <param name="fromText">文言</param>
        /// <returns>バージョン除去後の文言</returns>
        private string RemoveVersionText(string fromText)
        {
            // Null or empty input gives an empty string, which is what Initialize then shows.
            if (string.IsNullOrEmpty(fromText))
            {
                return string.Empty;
            }

            var lines = fromText.Split('\n');
            if (lines.Length == 0)
            {
                return string.Empty;
            }
            // Drops the last element, the version line. Example: "Terms\nBody\n5" becomes
            // "Terms\nBody". Text of a single line becomes empty.
            lines = lines.Take(lines.Length - VersionLineFromLast).ToArray();

            return string.Join("\n", lines);
        }

        /// <summary>
        /// WebViewに表示するフォーマット文字
        /// </summary>
        string HtmlFormat =
            "<!doctype html>" +
            "<html>" +
            "<meta charset=\"UTF-8\">" +
            "<style type=\"text/css\">" +
            "body{{font-size:32px; margin:24px; font-family:sans-serif; -webkit-text-size-adjust:100%; color:#3f4046; background-color:#eeeff0;}}" +
            "</style>" +
            "<body>" +
            "{0}" +
            "</body>" +
            "</html>";

        /// <summary>
        /// WebViewに表示するHTMLに変換する
        /// </summary>
        private string ConvertHtml(string text)
        {
            // The text is escaped before it goes into the template, so characters in it are shown
            // literally and its line breaks become "<br>".
            return string.Format(HtmlFormat, EscapeHtmlTags(text));
        }

        private string EscapeHtmlTags(string text)
        {
            // "&" is replaced first so the entities added by later replacements are not escaped a
            // second time. "\n" is replaced last so the "<br>" it inserts is not turned into
            // "&lt;br&gt;".
            return text.Replace("&", "&amp;")
                .Replace("\"", "&quot;")
                .Replace("'", "&#39;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;")
                .Replace("\n", "<br>");
        }

    }
}
