/*
 * Drives the QR code editing panel: assigning QrCodeItem fills the option lists once and picks a
 * starting mode, URL input if the item has no URL and the settings view otherwise. Each change of
 * SettingMode runs ApplySettingMode, which hides the keyboard, recomputes the panel height and
 * reloads UrlText and the selected size from the item. The commands check the typed URL before
 * storing it or opening it in a browser. When a size is picked, the item validates it against the
 * URL, and a size that cannot hold the URL is refused with a single warning.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Resources.Localize;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    ///  QRCode設定表示用データソース
    /// </summary>
    public class QrCodeSettingDataSource : BindableBase
    {
        /// <summary>
        /// Base panel height. In URL input mode it is added to TextViewBottom.
        /// </summary>
        const float DefaultSettingAreaHeight = 56f;  // Qrコードの設定部分の高さ
        /// <summary>
        /// Used only to build a fallback QrCodeItem when the mode is set while no item is assigned.
        /// Replaced by UpdatePrintSettings.
        /// </summary>
        PrintSettings defaultPrintSettings;          // 現在のプリント設定

        /// <summary>
        /// QrCodeItem
        /// </summary>
        QrCodeItem _qrCodeItem;
        /// <summary>設定QRコードデータ</summary>
        public QrCodeItem QrCodeItem
        {
            get => _qrCodeItem;
            set
            {
                SetProperty(ref _qrCodeItem, value);
                // InitializeDataSource must run before the mode change, because ApplySettingMode
                // looks up the size item in LayoutQrCodeSizeItems and would find nothing in an
                // empty list.
                if (_qrCodeItem != null)
                {
                    InitializeDataSource();

                    if (string.IsNullOrEmpty(_qrCodeItem.UrlString))
                    {
                        ChangeSettingMode(QrCodeSettingMode.UrlInput);
                    }
                    else
                    {
                        ChangeSettingMode(QrCodeSettingMode.QrCodeSetting);
                    }
                }
                else
                {
                    ChangeSettingMode(QrCodeSettingMode.None);
                }
            }
        }

        /// <summary>
        /// モードを変更する
        /// </summary>
        /// <param name="mode">設定モード</param>
        private void ChangeSettingMode(QrCodeSettingMode mode)
        {
            SettingMode = mode;
        }

        /// <summary>設定モード</summary>
        public QrCodeSettingMode SettingMode
        {
            get { return _settingMode; }
            set
            {
                // ApplySettingMode runs even when the value did not change, so reassigning the
                // current mode still reloads UrlText and the size selection.
                SetProperty(ref _settingMode, value);
                ApplySettingMode(_settingMode);
            }
        }
        QrCodeSettingMode _settingMode;

        /// <summary>編集モード</summary>
        public bool IsEditQrCode
        {
            get { return _isEditQrCode; }
            set { SetProperty(ref _isEditQrCode, value); }
        }
        bool _isEditQrCode;

        DelegateCommand<QrCodeSettingMode> _changeSettingModeCommand;
        public DelegateCommand<QrCodeSettingMode> ChangeSettingModeCommand
        {
            get
            {
                return _changeSettingModeCommand ?? (_changeSettingModeCommand = new DelegateCommand<QrCodeSettingMode>(ChangeSettingMode));
            }
        }

        public ICommand OnUrlEditOkCommand
        {
            get
            {
                return _onUrlEditOkCommand ?? (_onUrlEditOkCommand = new AsyncDelegateCommand(OnUrlEditOKAsync));
            }
        }
        ICommand _onUrlEditOkCommand;
        /// <summary>
        /// Order matters: the URL is stored on the item before the size check, because the check is
        /// made against the new URL. If the current size cannot hold it, the size drops to Small
        /// after the alert. Returning to QrCodeSetting then reloads UrlText and the size selection
        /// from the item.
        /// </summary>
        private async Task OnUrlEditOKAsync()
        {
            var errorMessage = ValidateUrl();
            if (!string.IsNullOrEmpty(errorMessage))
            {
                await NavigationService.Instance.DisplayAlertAsync(errorMessage, LocalizeStrings.gl_OK);
                return;
            }

            QrCodeItem.UrlString = UrlText;
            if (!_qrCodeItem.ValidateQrCodeSize(_qrCodeItem.UrlString, _qrCodeItem.SelectQrCodeSize))
            {
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_QRCode_Change_Small, LocalizeStrings.gl_OK);
                _qrCodeItem.SelectQrCodeSize = QrCodeSize.Small;
            }
            SettingMode = QrCodeSettingMode.QrCodeSetting;
        }
        /// <summary>
        /// Urlをバリデートする
        /// </summary>
        /// <returns>エラー文</returns>
        private string ValidateUrl()
        {
            string errorMessage = string.Empty;

            if (string.IsNullOrEmpty(UrlText))
            {
                errorMessage = LocalizeStrings.ms_QRCode_Edit_Error_Invalid_URL;
            }
            else if (!UrlText.StartsWith(@"http://") && !UrlText.StartsWith(@"https://"))
            {
                errorMessage = LocalizeStrings.ms_QRCode_Edit_Error_Invalid_URL;
            }
            else if (256 < UrlText.Length)
            {
                errorMessage = LocalizeStrings.ms_QRCode_Edit_Error_Too_Long_URL;
            }
            else if (!Regex.IsMatch(UrlText, @"^[ -~]+$"))      // アスキーコードのみ（2バイト文字は非対応）
            {
                errorMessage = LocalizeStrings.ms_QRCode_Edit_Error_Unsupported_DoubleByte_Char;
            }
            else
            {
                try
                {
                    // The parse result is discarded; only whether the constructor throws matters.
                    var uri = new Uri(UrlText);
                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                    errorMessage = LocalizeStrings.ms_QRCode_Edit_Error_Invalid_Format_URL;
                }
            }
            return errorMessage;
        }

        /// <summary>
        /// Urlキャンセル時
        /// </summary>
        private void OnUrlEditCancel()
        {
            // Discards the edit by restoring the URL stored on the item.
            UrlText = QrCodeItem.UrlString;
            SettingMode = QrCodeSettingMode.QrCodeSetting;
        }

        public DelegateCommand OnUrlEditCancelCommand
        {
            get
            {
                return _onUrlEditCancelCommand ?? (_onUrlEditCancelCommand = new DelegateCommand(OnUrlEditCancel));
            }
        }
        DelegateCommand _onUrlEditCancelCommand;

        /// <summary>SettingMode設定時に呼ばれる</summary>
        /// <param name="mode">設定モード</param>
        private void ApplySettingMode(QrCodeSettingMode mode)
        {
            switch (mode)
            {
                case QrCodeSettingMode.UrlInput:
                    break;

                case QrCodeSettingMode.QrCodeSetting:
                    AppInfo.AppInfo.HideKeyboard();
                    break;

                case QrCodeSettingMode.QrCodeSize:
                    AppInfo.AppInfo.HideKeyboard();
                    break;

                case QrCodeSettingMode.None:
                    AppInfo.AppInfo.HideKeyboard();
                    break;

                default:
                    break;
            }

            // Runs after SettingMode is stored, so UpdateSettingAreaHeight reads the new mode.
            UpdateSettingAreaHeight();
            switch (mode)
            {
                case QrCodeSettingMode.None:
                    IsEditQrCode = false;
                    UrlText = string.Empty;
                    break;
                default:
                    IsEditQrCode = true;
                    // With no item assigned, a temporary item built from the current print
                    // attributes supplies the default URL and size. Nothing is stored on it.
                    var qrCodeItem = QrCodeItem??new QrCodeItem(new PrintAttributes(defaultPrintSettings.Attributes));
                    // Clears the backing field directly, so no change notification is raised for
                    // the settings selection here.
                    _selectQrCodeSettingItem = null;
                    UrlText = qrCodeItem.UrlString;
                    // Matches a size entry whose ItemKey equals the enum name of the item's size.
                    // The size setter then ignores null, the already selected entry, or the case
                    // where no item is assigned.
                    SelectQrCodeSizeItem = LayoutQrCodeSizeItems?.FirstOrDefault(item => item.ItemKey == qrCodeItem.SelectQrCodeSize.ToString());
                    break;
            }
        }

        //QRコードの設定部分の高さ
        public float SettingAreaHeight
        {
            get { return _settingAreaHeight; }
            set { SetProperty(ref _settingAreaHeight, value); }
        }
        float _settingAreaHeight;

        /// <summary>
        /// プロパティ：テキストビューの下
        /// </summary>
        public float TextViewBottom
        {
            get
            {
                return _textViewBottom;
            }
            set
            {
                // The height depends on this value in URL input mode, so it is recomputed on every
                // change.
                SetProperty(ref _textViewBottom, value);
                UpdateSettingAreaHeight();
            }
        }
        float _textViewBottom;

        /// <summary>SettingAreaHeight更新</summary>
        private void UpdateSettingAreaHeight()
        {
            switch (SettingMode)
            {
                case QrCodeSettingMode.UrlInput:
                    // Example: with TextViewBottom at 120, the height becomes 176. Every other
                    // mode uses 56.
                    SettingAreaHeight = TextViewBottom + DefaultSettingAreaHeight;
                    break;

                default:
                    SettingAreaHeight = DefaultSettingAreaHeight;
                    break;
            }
        }

        /// <summary>テキスト</summary>
        public string UrlText
        {
            get { return _urlText; }
            set { SetProperty(ref _urlText, value); }
        }
        string _urlText = "";

        /// <summary>
        /// プロパティ：Qrコード設定項目の項目リスト
        /// </summary>
        public ObservableCollection<LayoutOperationItem> LayoutQrCodeSettingItems
        {
            get => _layoutQrCodeSettingItems;
            set => SetProperty(ref _layoutQrCodeSettingItems, value);
        }
        ObservableCollection<LayoutOperationItem> _layoutQrCodeSettingItems;

        LayoutOperationItem _selectQrCodeSettingItem;
        /// <summary>
        /// プロパティ：選択しているQrコード設定項目
        /// </summary>
        public LayoutOperationItem SelectQrCodeSettingItem
        {
            get => _selectQrCodeSettingItem;
            // Only ItemKeys equal to the UrlInput or QrCodeSize enum names change the mode, and
            // the mode changes before the selection is stored. Any other key, and null, is stored
            // without a mode change.
            set
            {
                if (value != null)
                {
                    QrCodeSettingMode mode;
                    if(value.ItemKey == QrCodeSettingMode.UrlInput.ToString())
                    {
                        mode = QrCodeSettingMode.UrlInput;

                    }
                    else if(value.ItemKey == QrCodeSettingMode.QrCodeSize.ToString())
                    {
                        mode = QrCodeSettingMode.QrCodeSize;
                    }
                    else
                    {
                        mode = QrCodeSettingMode.None;
                    }
                    if(mode != QrCodeSettingMode.None)
                    {
                        ChangeSettingMode(mode);
                    }
                }
                SetProperty(ref _selectQrCodeSettingItem, value);
            }
        }

        /// <summary>
        /// プロパティ：QRコードサイズを設定する際、設定可能なサイズの一覧
        /// </summary>
        public ObservableCollection<LayoutOperationItem> LayoutQrCodeSizeItems
        {
            get => _layoutQrCodeSizeItems;
            set => SetProperty(ref _layoutQrCodeSizeItems, value);
        }
        ObservableCollection<LayoutOperationItem> _layoutQrCodeSizeItems;

        LayoutOperationItem _selectQrCodeSizeItem;
        /// <summary>
        /// プロパティ：QRコードサイズを設定した値
        /// </summary>
        public LayoutOperationItem SelectQrCodeSizeItem
        {
            get => _selectQrCodeSizeItem;
            set
            {
                // A null value, the current entry, or a missing item is ignored. The Enum.Parse
                // below throws if ItemKey is not a QrCodeSize member name.
                if (value == null || value == _selectQrCodeSizeItem || _qrCodeItem == null)
                {
                    return;
                }
                QrCodeSize qrCodeSize = (QrCodeSize)Enum.Parse(typeof(QrCodeSize), value.ItemKey);
                if (_qrCodeItem.ValidateQrCodeSize(_urlText, qrCodeSize))
                {
                    //バリデート通過
                    QrCodeItem.SelectQrCodeSize = qrCodeSize;
                    QrCodeSizeSelection(value.ItemKey);
                    SetProperty(ref _selectQrCodeSizeItem, value);
                    invalidQrCodeSizeItem = null;
                }
                else if (invalidQrCodeSizeItem != value) // 警告メッセージを一度表示したら、前回と異なるアイテムが選択されるまでは表示しない。
                {
                    invalidQrCodeSizeItem = value;
                    AlertTooLargeQrCode();
                }
            }
        }

        /// <summary>
        /// These two tables supply the items shown in the size list and the settings list.
        /// </summary>
        QrCodeSizeList qrCodeSizeList;         // QRコードサイズテーブル
        SelectedQrCodeList selectedQrCodeList; // QRコードサイズ設定テーブル

        /// <summary>
        /// The last refused size entry. It keeps the warning from repeating for that entry.
        /// </summary>
        LayoutOperationItem invalidQrCodeSizeItem;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="printSetting"></param>
        public QrCodeSettingDataSource(PrintSettings printSetting)
        {
            // Both tables are initialized here, but their items are copied into the bound
            // collections only on the first QrCodeItem assignment.
            LayoutQrCodeSizeItems = new ObservableCollection<LayoutOperationItem>();
            qrCodeSizeList = new QrCodeSizeList("QrCodeSizeList");
            qrCodeSizeList.Initialize(null);

            LayoutQrCodeSettingItems = new ObservableCollection<LayoutOperationItem>();
            selectedQrCodeList = new SelectedQrCodeList("SelectedQrCodeList");
            selectedQrCodeList.Initialize(null);
            defaultPrintSettings = printSetting;
        }

        /// <summary>ブラウザから確認ボタン</summary>
        public ICommand OnViewLinkInBrowserCommand
        {
            get
            {
                return _onViewLinkInBrowserCommand ?? (_onViewLinkInBrowserCommand = new AsyncDelegateCommand(ViewLinkInBrowserCommand));
            }
        }
        ICommand _onViewLinkInBrowserCommand;
        /// <summary>
        /// ブラウザで確認する
        /// </summary>
        /// <returns></returns>
        private async Task ViewLinkInBrowserCommand()
        {
            string errorMessage = ValidateUrl();
            if (!string.IsNullOrEmpty(errorMessage))
            {
                await NavigationService.Instance.DisplayAlertAsync(errorMessage, LocalizeStrings.gl_OK);
                return;
            }

            try
            {
                // External mode opens the URL in the device browser rather than in the app.
                await Browser.OpenAsync(UrlText, BrowserLaunchMode.External);
            }
            catch (UriFormatException e)
            {
                DebugLog.Error(this, e);
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_QRCode_Edit_Error_Invalid_Format_URL, LocalizeStrings.gl_OK);
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_No_Available_Web_Browser, LocalizeStrings.gl_OK);
            }
        }

        /// <summary>
        /// プリント設定更新
        /// </summary>
        /// <param name="printSetting"></param>
        public void UpdatePrintSettings(PrintSettings printSetting)
        {
            defaultPrintSettings = printSetting;
        }

        /// <summary>
        /// インスタンス破棄
        /// </summary>
        public void ReleaseQrSettingDataSource()
        {
            // Emptying the lists lets the next InitializeDataSource call fill them again.
            LayoutQrCodeSizeItems.Clear();
            LayoutQrCodeSettingItems.Clear();
        }

        /// <summary>
        /// QrCode設定データソース初期化
        /// </summary>
        private void InitializeDataSource()
        {
            // Fills each list only while it is empty, so assigning QrCodeItem again does not add
            // duplicates. Entries with no caption, no image name and no image stream are skipped.
            if (LayoutQrCodeSizeItems.Count == 0)
            {
                foreach (var item in qrCodeSizeList.Items)
                {
                    if (!string.IsNullOrEmpty(item.Caption) || !string.IsNullOrEmpty(item.ImageName) || item.ImageStream != null)
                    {
                        // Tapping an entry calls back into this class through SelectedAction.
                        item.SelectedAction = new Action<LayoutOperationItem>(OnSelectedSizeItem);
                        LayoutQrCodeSizeItems.Add(item);
                    }
                }
            }

            if (LayoutQrCodeSettingItems.Count == 0)
            {
                foreach (var item in selectedQrCodeList.Items)
                {
                    if (!string.IsNullOrEmpty(item.Caption) || !string.IsNullOrEmpty(item.ImageName) || item.ImageStream != null)
                    {
                        item.SelectedAction = new Action<LayoutOperationItem>(OnSelectedSettingItem);
                        LayoutQrCodeSettingItems.Add(item);
                    }
                }
            }
        }


        /// <summary>
        /// Qrコードサイズ表示リストの選択状態切り替え
        /// </summary>
        /// <param name="selectItemKey"></param>
        private void QrCodeSizeSelection(string selectItemKey)
        {
            if (qrCodeSizeList == null)
            {
                return;
            }
            // Exclusive selection: only the entry with the matching key keeps IsSelected set.
            foreach (var item in qrCodeSizeList.Items)
            {
                if (item.ItemKey == selectItemKey)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
        }


        /// <summary>
        /// 設定アイテムの選択状態切り替え
        /// </summary>
        /// <param name="item"></param>
        private void OnSelectedSettingItem(LayoutOperationItem item)
        {
            if (item == null)
            {
                return;
            }
            // Assigning null before the item means the value is set anew even when the same entry
            // is tapped again.
            SelectQrCodeSettingItem = null;
            SelectQrCodeSettingItem = item;
        }


        /// <summary>
        /// QRコードサイズが指定されたアイテムの選択状態切り替え
        /// </summary>
        /// <param name="item"></param>
        private void OnSelectedSizeItem(LayoutOperationItem item)
        {
            if (item == null)
            {
                return;
            }
            SelectQrCodeSizeItem = null;
            SelectQrCodeSizeItem = item;
        }

        /// <summary>指定サイズでは画像生成不可の警告を表示</summary>
        private void AlertTooLargeQrCode()
        {
            // The alert runs later on the UI thread without being awaited, so the setter returns
            // at once. Clearing the marker after the alert closes lets the same size warn again.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_QRCode_Not_Change_Size, LocalizeStrings.gl_OK);
                invalidQrCodeSizeItem = null;
            });
        }
    }
}
