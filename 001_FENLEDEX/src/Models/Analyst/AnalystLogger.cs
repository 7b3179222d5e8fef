/*
 * Gates every analytics call on a consent state stored through PreferenceUtil under
 * "AnalyticsAgreement" and cached in _agreement, and forwards allowed calls to the IFirebaseLogger
 * service from DependencyService. LogEvent and SetUserProperty send only when the cache is Agree
 * and IsAnalystAvailable is true. GetAgreement or SetAgreement, plus LoadAnalystAvailable, must
 * therefore run before any event goes out. The *String helpers turn printer, layout, finish and
 * count values into fixed labels. The SendLogAnalyst* methods wrap those labels in small
 * dictionaries under fixed event names. Print preview parameters build up in the shared static
 * dictionaries until SendLogAnalystPreviewInfo sends them.
 */
using System.Collections.Generic;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Preference;
using FENLEDEX.Models.Printer;
using FENLEDEX.Resources.Localize;
using Xamarin.Forms;

namespace FENLEDEX.Models.Analyst
{
    public static class AnalystLogger
    {
        // プリントプレビューパネルに遷移するタイミングで毎回SendLogAnalystPreviewInfoで送るので、
        // ユーザー側が選択解除などで元に戻したときにアプリとして、
        // OFFに「値遷移しちゃった」状態で送信準備していると、ちょっとおかしな統計になっちゃうので、
        // fenledex_printのは「最後にプリントプレビューかブックマメニューあたりに到達したときの状態」
        // fenledex_print2のは「ダイアログ画面が開くまでの状態」
        // という扱いににします（決め）
        public static Dictionary<string, object> PrintPreviewInfo = new Dictionary<string, object>();
        /// <summary>
        /// Holds the parameters for "fenledex_print2"; SendLogAnalystPreviewInfo sends it alongside
        /// PrintPreviewInfo.
        /// </summary>
        public static Dictionary<string, object> PrintPreviewInfo2 = new Dictionary<string, object>();

        // NG対象国リスト
        public static List<string> AnalystNosupport = new List<string>() { "CN" };

        // BLE接続エラーリトライ数("fenledex_wifi_failure")
        public static int WiFi_Failure { get; set; }

        // 印刷を履歴から起動したか("fenledex_print_from")
        public static bool PrintFromHistory { get; set; }

        // 分析機能を利用可能かどうか
        public static bool IsAnalystAvailable { get; private set; }

        // 分析利用同意ステータス
        public enum AgreementStatus
        {
            /// <summary>
            /// Unknown is 0, so both default(AgreementStatus) and the initial cached value mean no
            /// choice is known, and LogEvent blocks it just as it blocks Disagree.
            /// </summary>
            Unknown = 0,
            Agree,
            Disagree,
        }

        /// <summary>
        /// Resolved once, when the class is first used, so the platform implementation has to be
        /// registered with DependencyService by then for any method below that calls through it.
        /// </summary>
        private static IFirebaseLogger _firebaseLogger = DependencyService.Get<IFirebaseLogger>();
        /// <summary>
        /// Read by LogEvent and SetUserProperty. It stays Unknown, which blocks every send, until
        /// GetAgreement, SetAgreement or AnalystForceDisable assigns it.
        /// </summary>
        private static AgreementStatus _agreement = AgreementStatus.Unknown;

        /// <summary>
        /// These three strings are the only values written under "AnalyticsAgreement"; GetAgreement
        /// maps any other stored text to Unknown.
        /// </summary>
        private const string AgreementStatusValueUnknown = "Unknown";
        private const string AgreementStatusValueAgree = "Agree";
        private const string AgreementStatusValueDisagree = "Disagree";

        // Print2 DeviceImage
        private const int MaxDeviceImageCount1 = 1;
        /// <summary>
        /// Lower bounds of the buckets in MaxDeviceImageCountTypeString, which tests them from the
        /// largest down.
        /// </summary>
        private const int MaxDeviceImageCount500 = 500;
        private const int MaxDeviceImageCount1000 = 1000;
        private const int MaxDeviceImageCount2000 = 2000;
        private const int MaxDeviceImageCount3000 = 3000;
        private const int MaxDeviceImageCount5000 = 5000;
        private const int MaxDeviceImageCount10000 = 10000;

        // 分析利用状態を取得
        public static AgreementStatus GetAgreement()
        {
            AgreementStatus ret = AgreementStatus.Unknown;
            // A key that was never saved yields "Unknown", so a fresh install reads as Unknown
            // rather than Disagree.
            string status = PreferenceUtil.Load("AnalyticsAgreement", AgreementStatusValueUnknown);
            switch (status)
            {
                case AgreementStatusValueAgree:
                    ret = AgreementStatus.Agree;
                    break;
                case AgreementStatusValueDisagree:
                    ret = AgreementStatus.Disagree;
                    break;
                case AgreementStatusValueUnknown:
                default:
                    ret = AgreementStatus.Unknown;
                    break;
            }

            // Refreshing the cache here is what lets LogEvent see a stored Agree, so this has to
            // run before the first event is sent.
            _agreement = ret;
            return ret;
        }
        // 分析利用状態を設定
        public static void SetAgreement(AgreementStatus agreement)
        {
            string agreementValue = AgreementStatusValueDisagree;
            bool collectionEnabled = false;

            // Any value other than Agree, including Unknown, is applied and stored as Disagree.
            switch (agreement)
            {
                case AgreementStatus.Agree:
                    _agreement = AgreementStatus.Agree;
                    collectionEnabled = true;
                    agreementValue = AgreementStatusValueAgree;
                    break;

                case AgreementStatus.Disagree:
                default:
                    _agreement = AgreementStatus.Disagree;
                    collectionEnabled = false;
                    // Declining also zeroes the WiFi_Failure counter, so a later Agree starts
                    // counting from zero.
                    agreementValue = AgreementStatusValueDisagree;

                    // BLE接続失敗回数をクリアする
                    WiFi_Failure = 0;
                    break;
            }

            // The stored text is what GetAgreement reads next time; SetCollectionEnabled then
            // switches the platform logger's collection to match the new choice.
            PreferenceUtil.Save("AnalyticsAgreement", agreementValue);
            _firebaseLogger.SetCollectionEnabled(collectionEnabled);
        }

        // 分析利用可能かを設定
        public static void LoadAnalystAvailable()
        {
            // Until this runs, IsAnalystAvailable is false and LogEvent and SetUserProperty drop
            // everything, even with consent given.
            IsAnalystAvailable = _firebaseLogger.IsAnalystAvailable();
        }

        // 分析機能を端末から削除するあるいはOS、言語の設定変更で不要になった場合はAgreementを未設定に戻す
        public static void AnalystForceDisable()
        {
            // The cache becomes Disagree so sending stops at once, but the stored value goes back
            // to Unknown, so the next GetAgreement returns Unknown rather than Disagree.
            _agreement = AgreementStatus.Disagree;
            _firebaseLogger.SetCollectionEnabled(false);
            PreferenceUtil.Save("AnalyticsAgreement", AgreementStatusValueUnknown);
        }

        // ログイベントを送る
        public static void LogEvent(string name, Dictionary<string, object> parameter)
        {
            // When either check fails the event is dropped without queuing; nothing is sent later.
            if (_agreement == AgreementStatus.Agree && IsAnalystAvailable)
            {
                _firebaseLogger.LogEvent(name, parameter);

                // string.Join over a dictionary uses each KeyValuePair's ToString, giving one
                // "[key, value]" line per entry; this text goes only to the debug log.
                string paramKV = string.Join(System.Environment.NewLine, parameter);
                DebugLog.Info(null, $"name = {name} parameter = {paramKV}");
            }
        }

        // ユーザープロパティを登録する
        public static void SetUserProperty(string name, string value)
        {
            // Same consent and availability gate as LogEvent; the debug line is written only when
            // the property was actually passed on.
            if (_agreement == AgreementStatus.Agree && IsAnalystAvailable)
            {
                _firebaseLogger.SetUserPropertyString(name, value);

                DebugLog.Info(null, $"name = {name} parameter = {value}");
            }
        }

        // "fenledex_printer"キーの整形
        public static string PrinterTypeString(PrinterTypeConstans.PrinterType type)
        {
            // None and any type not listed leave an empty string, and callers send that empty
            // string as the parameter value.
            string ret = "";
            switch (type)
            {
                case PrinterTypeConstans.PrinterType.CP900:
                    // CP900 is labelled "CP" here, whereas the change-password and firmware
                    // helpers give CP900 an empty string.
                    ret = "CP";
                    break;
                case PrinterTypeConstans.PrinterType.CP1500:
                    ret = "CP1500";
                    break;
                case PrinterTypeConstans.PrinterType.QX10:
                    ret = "QX10";
                    break;
                case PrinterTypeConstans.PrinterType.None:
                default:
                    break;
            }
            return ret;
        }

        // "str_change_pass"キーの整形
        public static string ChangePassPrinterTypeString(PrinterTypeConstans.PrinterType type)
        {
            // Only CP1500 and QX10 get a label; CP900 and None fall through to "".
            string ret = "";
            switch (type)
            {
                case PrinterTypeConstans.PrinterType.CP1500:
                    ret = "CP1500";
                    break;
                case PrinterTypeConstans.PrinterType.QX10:
                    ret = "QX10";
                    break;
                case PrinterTypeConstans.PrinterType.None:
                case PrinterTypeConstans.PrinterType.CP900:
                default:
                    break;
            }
            return ret;
        }

        // "str_firmup"キーの整形
        public static string FirmupPrinterTypeString(PrinterTypeConstans.PrinterType type)
        {
            // Same mapping as ChangePassPrinterTypeString, kept separate for the "str_firmup" key.
            string ret = "";
            switch (type)
            {
                case PrinterTypeConstans.PrinterType.CP1500:
                    ret = "CP1500";
                    break;
                case PrinterTypeConstans.PrinterType.QX10:
                    ret = "QX10";
                    break;
                case PrinterTypeConstans.PrinterType.None:
                case PrinterTypeConstans.PrinterType.CP900:
                default:
                    break;
            }
            return ret;
        }

        // "fenledex_layout_type"キーの整形（ダイアログ画面が開くときのレイアウト）
        public static string LayoutString(LayoutCategory type)
        {
            // Maps the layout category to its label; None and unlisted categories give "".
            string ret = "";
            switch (type)
            {
                case LayoutCategory.LayoutFixed:
                    ret = "Select";
                    break;
                case LayoutCategory.LayoutNup:
                    ret = "N-up";
                    break;
                case LayoutCategory.LayoutBookmark:
                    ret = "Bookmark";
                    break;
                case LayoutCategory.LayoutShuffle:
                    ret = "Shuffle";
                    break;
                case LayoutCategory.LayoutCombination:
                    ret = "Combination";
                    break;
                case LayoutCategory.LayoutID:
                    ret = "Id_Photo";
                    break;
                case LayoutCategory.LayoutSquareLabel:
                    ret = "Label";
                    break;
                case LayoutCategory.LayoutFixed_QX10:
                    ret = "Select_QX10";
                    break;
                case LayoutCategory.LayoutNup_QX10:
                    ret = "N-up_QX10";
                    break;
                case LayoutCategory.None:
                default:
                    break;
            }
            return ret;
        }

        // "fenledex_layout_detail"キーの整形（プリントプレビューのレイアウト）
        public static string DetailLayoutString(LayoutType type)
        {
            // Labels share a family prefix (single, Nup, bookmark, shuffle, id_photo, label,
            // square, combination) so related LayoutType values group together; LayoutTypeUnknown
            // and unlisted types give "".
            string ret = "";
            switch (type)
            {
                case LayoutType.LayoutType9_13:
                    ret = "single";
                    break;
                case LayoutType.LayoutType2up:
                    ret = "2up";
                    break;
                case LayoutType.LayoutType4up:
                    ret = "4up";
                    break;
                case LayoutType.LayoutType8up:
                    ret = "8up";
                    break;
                case LayoutType.LayoutType5UpIndex_9_13_SAL:
                    ret = "bookmark_top";
                    break;
                case LayoutType.LayoutType6x7Index:
                    ret = "bookmark_bottom";
                    break;


                case LayoutType.LayoutType7UpIndex_4_16_INDEX_PHOTO:
                    ret = "shuffle_8";
                    break;
                case LayoutType.LayoutType9UpIndex_4_16_INDEX_PHOTO:
                    ret = "shuffle_20";
                    break;


                // The id_photo suffixes follow the size digits in each LayoutType name, e.g.
                // LayoutType7U3557 becomes "id_photo_35_45".
                case LayoutType.LayoutType4x5ID:
                    ret = "id_photo_2i_2i";
                    break;
                case LayoutType.LayoutType_4x5_1ID:
                    ret = "id_photo_40_50";
                    break;
                case LayoutType.LayoutType7U3557:
                    ret = "id_photo_35_45";
                    break;
                case LayoutType.LayoutType7U3040:
                    ret = "id_photo_30_40";
                    break;
                case LayoutType.LayoutType8U2535:
                    ret = "id_photo_25_35";
                    break;
                case LayoutType.LayoutType10U2530:
                    ret = "id_photo_25_30";
                    break;

                case LayoutType.LayoutType_4x7_2:
                    ret = "label_square";
                    break;
                case LayoutType.LayoutTypeMiniLabel:
                    ret = "label_mini";
                    break;


                case LayoutType.LayoutTypeStampSquare:
                    ret = "square_single";
                    break;
                case LayoutType.LayoutTypeStampSquare1x2:
                    ret = "square_1x2";
                    break;
                case LayoutType.LayoutTypeStampSquare2x1:
                    ret = "square_2x1";
                    break;
                case LayoutType.LayoutType1x2_T0:
                    ret = "square_T0";
                    break;
                case LayoutType.LayoutType1x2_T90:
                    ret = "square_T90";
                    break;
                case LayoutType.LayoutType1x2_T180:
                    ret = "square_T180";
                    break;
                case LayoutType.LayoutType1x2_T270:
                    ret = "square_T270";
                    break;
                case LayoutType.LayoutType1x3:
                    ret = "square_1x3";
                    break;
                case LayoutType.LayoutType3x1:
                    ret = "square_3x1";
                    break;
                case LayoutType.LayoutType2x2:
                    ret = "square_2x2";
                    break;
                case LayoutType.LayoutType2x3:
                    ret = "square_2x3";
                    break;
                case LayoutType.LayoutType3x2:
                    ret = "square_3x2";
                    break;

                case LayoutType.LayoutType4_3:
                    ret = "combination_4_3";
                    break;
                case LayoutType.LayoutType4_4:
                    ret = "combination_square";
                    break;

                case LayoutType.LayoutTypeUnknown:
                default:
                    break;
            }
            return ret;
        }

        // "str_surface"キーの整形
        public static string SurfaceFinishTypeString(PrinterTypeConstans.PrinterType printer, PrintFinishType finish)
        {
            string ret = "";
            // Only CP1500 gets a gloss label; every other printer yields "Not_Applicable" whatever
            // finish is passed.
            if (printer == PrinterTypeConstans.PrinterType.CP1500)
            {
                // A finish other than the three listed leaves ret as "", even for CP1500.
                switch (finish)
                {
                    case PrintFinishType.PrintFinishHigh:
                        ret = "Gloss100";
                        break;
                    case PrintFinishType.PrintFinishMid:
                        ret = "Gloss50";
                        break;
                    case PrintFinishType.PrintFinishLow:
                        ret = "Gloss20";
                        break;
                }
            }
            else
            {
                ret = "Not_Applicable";
            }
            return ret;
        }

        // "str_max_device_image_count"キーの整形
        public static string MaxDeviceImageCountTypeString(int maxCount)
        {
            string ret = "";
            // Thresholds are tested from largest to smallest, so the first match is the highest
            // bucket reached. For example, 750 fails 10000, 5000, 3000, 2000 and 1000 but passes
            // 500, giving "500more", and 1 gives "1more".
            if (MaxDeviceImageCount10000 <= maxCount)
            {
                ret = "10000more";
            }
            else if (MaxDeviceImageCount5000 <= maxCount)
            {
                ret = "5000more";
            }
            else if (MaxDeviceImageCount3000 <= maxCount)
            {
                ret = "3000more";
            }
            else if (MaxDeviceImageCount2000 <= maxCount)
            {
                ret = "2000more";
            }
            else if (MaxDeviceImageCount1000 <= maxCount)
            {
                ret = "1000more";
            }
            else if (MaxDeviceImageCount500 <= maxCount)
            {
                ret = "500more";
            }
            else if (MaxDeviceImageCount1 <= maxCount)
            {
                ret = "1more";
            }
            else if (maxCount == 0)
            {
                // Zero maps to "Not_Applicable"; a negative count matches no branch and returns
                // "".
                ret = "Not_Applicable";
            }

            return ret;
        }

        // "num_frame"、"num_filter"、"num_stamp"、"num_text"、"num_paint"、"num_overcote"、"num_overcoat_white"、"num_overcoat_color"を算出
        public static void DecorationItemDict(List<LayoutPreviewItem> previewItem, out Dictionary<string, object> decoParam, out Dictionary<string, object> decoParam2)
        {
            // Both out parameters are assigned up front, and the finally block replaces them with
            // the filled dictionaries whatever happens in the loop.
            decoParam = new Dictionary<string, object>();
            decoParam2 = new Dictionary<string, object>();

            // Each counter is a 0/1 flag rather than a count: it becomes 1 if any page has the
            // feature, so three pages with stamps still report num_stamp as 1.
            int frame = 0;
            int filter = 0;
            int stamp = 0;
            int text = 0;
            int paint = 0;
            int overcote = 0;
            int overcoat_white = 0;
            int overcoat_color = 0;
            int qr_stamp = 0;
            int corner = 0;
            try
            {
                foreach (LayoutPreviewItem item in previewItem)
                {
                    string str;
                    // An absent key leaves str null, which the null check treats as no frame.
                    // Because str is an out argument, each TryGetValue below overwrites it, so no
                    // value carries over from the previous lookup.
                    item.PagePrintSettings.TryGetValue(AttributeKey.FrameType, out str);
                    if (str != null)
                    {
                        // Settings are compared as enum names, so any stored name other than
                        // FrameNone's counts as a frame.
                        if (str != FrameType.FrameNone.ToString())
                        {
                            frame = 1;
                        };
                    };

                    item.PagePrintSettings.TryGetValue(AttributeKey.FilterType, out str);
                    if (str != null)
                    {
                        if (str != FilterType.FilterNone.ToString())
                        {
                            filter = 1;
                        };
                    };

                    item.PagePrintSettings.TryGetValue(AttributeKey.OvercoatType, out str);
                    if (str != null)
                    {
                        // The colour type is read only when some overcoat is set, and its name
                        // decides which of the three overcoat flags is raised; an unlisted colour
                        // raises none.
                        if (str != OvercoatType.OvercoatNone.ToString())
                        {
                            item.PagePrintSettings.TryGetValue(AttributeKey.OvercoatColorType, out str);
                            if (str != null)
                            {
                                // Enum.Parse throws on a name that isn't an OvercoatColorType
                                // member. The catch below logs it and the loop stops there, so
                                // later pages are not examined, but flags already raised are still
                                // reported.
                                switch ((OvercoatColorType)System.Enum.Parse(typeof(OvercoatColorType), str))
                                {
                                    case OvercoatColorType.OvercoatLuster:
                                        overcote = 1;
                                        break;
                                    case OvercoatColorType.OvercoatGlossyWhite:
                                        overcoat_white = 1;
                                        break;
                                    case OvercoatColorType.OvercoatGlossyBlack:
                                        overcoat_color = 1;
                                        break;
                                    default:
                                        break;
                                }
                            };
                        };
                    };

                    // The type checks run in else-if order, so an item that matches more than one
                    // type counts only under the first.
                    foreach (ILayerModel lm in item.DecorationItems)
                    {
                        if (lm is StampItem)
                        {
                            stamp = 1;
                        }
                        else if (lm is TextItem)
                        {
                            text = 1;
                        }
                        else if (lm is PaintItem)
                        {
                            PaintItem pi = lm as PaintItem;
                            // A paint layer with a null or empty polyline list does not count as
                            // paint.
                            if (pi.Polylines != null && pi.Polylines.Count > 0)
                            {
                                paint = 1;
                            }
                        }
                        else if (lm is QrCodeItem)
                        {
                            qr_stamp = 1;
                        }
                        else if (lm is CornerItem)
                        {
                            corner = 1;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors are logged and swallowed, so callers always receive both dictionaries,
                // filled with whatever flags were set before the failure.
                DebugLog.Error(null, e);
            }
            finally
            {
                // These keys and their 0/1 values are the parameters for "fenledex_print".
                decoParam = new Dictionary<string, object>
                {
                    { "num_frame", frame },
                    { "num_filter", filter },
                    { "num_stamp", stamp },
                    { "num_text", text },
                    { "num_paint", paint },
                    { "num_overcote", overcote },
                    { "num_overcoat_white", overcoat_white },
                    { "num_overcoat_color", overcoat_color }
                };

                // QR and corner flags go into a separate dictionary, the one intended for
                // "fenledex_print2".
                decoParam2 = new Dictionary<string, object>
                {
                    { "num_qr_stamp", qr_stamp },
                    { "num_corner", corner }
                };
            }
        }

        // "str_use_history"キー
        public static bool IsHistorySave()
        {
            // Defaults to true when the preference was never saved.
            bool ret = PreferenceUtil.Load("IsSavePrintHistory", true);
            return ret;
        }

        // プリンタからおき忘れが送られてきているかチェック
        public static bool IsRecoverErr(PrinterStatus status)
        {
            bool ret = false;
            // Only returnable errors count, and among them PaperPickWait is excluded; any other
            // status gives false.
            if (status.Status == PrinterStatus.StatusType.ReturnableError)
            {
                if (status.ReturnableError != PrinterStatus.ReturnableErrorType.PaperPickWait)
                {
                    ret = true;
                }
            }
            return ret;
        }

        // "fenledex_manual_select"キーの整形
        public static string ManualSelectString(PrinterTypeConstans.PrinterType printerType, int id)
        {
            // id is a position whose meaning depends on the printer: 0 is "QX10_Paper" for QX10
            // but "CP1500_Ink" for CP1500. Other printers, or ids outside 0–3, give "".
            string ret = "";
            if (printerType == PrinterTypeConstans.PrinterType.QX10)
            {
                switch (id)
                {
                    case 0:
                        ret = "QX10_Paper";
                        break;
                    case 1:
                        ret = "QX10_Ink";
                        break;
                    case 2:
                        ret = "QX10_Print";
                        break;
                    case 3:
                        ret = "QX10_Charge";
                        break;
                    default:
                        break;
                }
            }
            else if (printerType == PrinterTypeConstans.PrinterType.CP1500)
            {
                switch (id)
                {
                    case 0:
                        ret = "CP1500_Ink";
                        break;
                    case 1:
                        ret = "CP1500_Paper";
                        break;
                    case 2:
                        ret = "CP1500_QR";
                        break;
                    case 3:
                        ret = "CP1500_ManualURL";
                        break;
                    default:
                        break;
                }
            }

            return ret;
        }

        // 印刷分析ログ　CP1500のシリ登録送信
        public static void SendLogAnalystAddToSiri()
        {
            // Uses the same "fenledex_manual_select" event and "str_manual" key as the
            // ManualSelectString labels, with a fixed value.
            var paramAddToSiri = new Dictionary<string, object>
                {
                    { "str_manual", "CP1500_AddToSiri" }
                };
            LogEvent("fenledex_manual_select", paramAddToSiri);
        }

        // 印刷分析ログ　CP1500のシリ登録キャンセル送信
        public static void SendLogAnalystCancelAddToSiri()
        {
            // Same event and key as SendLogAnalystAddToSiri, with the cancel label.
            var paramCancelAddToSiri = new Dictionary<string, object>
                {
                    { "str_manual", "CP1500_CancelAddToSiri" }
                };
            LogEvent("fenledex_manual_select", paramCancelAddToSiri);
        }

        // 印刷分析ログ　アプリ起動送信
        public static void SendLogAnalystLang()
        {
            // LocaleIdentifer is read at send time, so the current UI language is reported.
            var param = new Dictionary<string, object>
                {
                    { "str_lang", LocalizeStrings.LocaleIdentifer }
                };
            LogEvent("fenledex_app_launch", param);
        }

        // 印刷分析ログ　プリントプレビュー送信
        public static void SendLogAnalystPreviewInfo()
        {
            // ここで送る（最後のプリペレで到着した値に上書きしているので、アプリ的に最終確定になる）
            LogEvent("fenledex_print", PrintPreviewInfo);
            // Both dictionaries go out as they stand and are not cleared here, so their entries
            // stay until overwritten. Each one passes the LogEvent gate on its own.
            LogEvent("fenledex_print2", PrintPreviewInfo2);
        }

        // 印刷分析ログ　印刷遷移経路送信
        public static void SendLogAnalystPrintFrom()
        {
            // The flag goes out as 1 or 0 and is not reset here; whoever sets PrintFromHistory
            // must also clear it.
            int printFromNum = AnalystLogger.PrintFromHistory ? 1 : 0;
            var printer = new Dictionary<string, object>
                {
                    { "num_from_history", printFromNum }
                };
            LogEvent("fenledex_print_from", printer);
        }

        // 印刷分析ログ　プリンタ送信
        public static void SendLogAnalystPrinterSelect(PrinterTypeConstans.PrinterType type)
        {
            // For None the parameter value is "", and CP900 is reported as "CP".
            var printer = new Dictionary<string, object>
                {
                    { "str_printer", AnalystLogger.PrinterTypeString(type) }
                };
            LogEvent("fenledex_printer_select", printer);
        }

        // 印刷分析ログ　SelnevelIDとのリンク送信
        public static void SendLogAnalystSelnevelIdLink()
        {
            // The value is always the constant 1, so only the event's occurrence carries
            // information.
            var selnevelId = new Dictionary<string, object>
                {
                    { "num_selnevel_id_link", 1 }
                };
            LogEvent("fenledex_selnevel_id_link", selnevelId);
        }

        // 印刷分析ログ　パスワード変更送信
        public static void SendLogAnalystChangePassword(PrinterTypeConstans.PrinterType type)
        {
            // CP900 and None send an empty "str_change_pass" value.
            var change_pass = new Dictionary<string, object>
                {
                    { "str_change_pass", AnalystLogger.ChangePassPrinterTypeString(type) }
                };
            LogEvent("fenledex_change_pass", change_pass);
        }

        // 印刷分析ログ　ファームアップ送信
        public static void SendLogAnalystFirmup(PrinterTypeConstans.PrinterType type)
        {
            // CP900 and None send an empty "str_firmup" value.
            var firmup = new Dictionary<string, object>
                {
                    { "str_firmup", AnalystLogger.FirmupPrinterTypeString(type) }
                };
            LogEvent("fenledex_firmup", firmup);
        }
    }
}
