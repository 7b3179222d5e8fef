/*
 * Backs the layout settings page by holding the operation-item list on screen, the stamp list, and
 * a print-settings object synced with stored preferences. Navigation works by replacing
 * CurrentOperationList. Its setter empties LayoutOperationItems and refills it with the
 * displayable items, wiring each one's tap callbacks to OnSelectedItem, OnSelectStartItem and
 * OnDeselectItem. A tap reaches SelectOperationItem, which marks the item in the list and queues
 * NextOperation on the main thread. NextOperation then loads the printer-specific root list or a
 * single nested list, pushing the previous key onto _operationStack. LayoutStreamImageSource is a
 * StreamImageSource that carries a Key string and logs its construction and finalization.
 */
#region usinng

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Models.Preference;


#endregion

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// 印刷設定：レイアウト設定ページのデータソースクラスです
    /// </summary>
    public class LayoutSettingDataSource : BindableBase
    {
        #region プロパティ変更通知対象

        /// <summary>
        /// The constructor overwrites this initial value with None, so IsCurrentOperationRoot is
        /// false until SetRootAttributeItems loads a root list.
        /// </summary>
        private OperationItemKey _currentListKey = OperationItemKey.OperationListCP;
        /// <summary>
        /// 表示中のオペレーションアイテムリストのキーを取得/設定します
        /// </summary>
        public OperationItemKey CurrentListKey
        {
            get { return _currentListKey; }
            set
            {
                SetProperty(ref _currentListKey, value);
                // Recomputed on every assignment, even when SetProperty found the key unchanged,
                // so the root flag always matches the current key.
                IsCurrentOperationRoot = CheckCurrentOperationRoot();
            }
        }

        private bool _isCurrentOperationRoot = true;
        /// <summary>
        /// 表示中のオペレーションアイテムリストがルートかどうかを取得/設定します
        /// </summary>
        public bool IsCurrentOperationRoot
        {
            get { return _isCurrentOperationRoot; }
            set { SetProperty(ref _isCurrentOperationRoot, value); }
        }


        private ObservableCollection<LayoutOperationItem> _layoutOperationItems;
        /// <summary>
        /// オペレーションアイテムのリストを取得/設定します
        /// </summary>
        public ObservableCollection<LayoutOperationItem> LayoutOperationItems
        {
            get { return _layoutOperationItems; }
            set { SetProperty(ref _layoutOperationItems, value); }
        }

        private ObservableCollection<LayoutOperationItem> _stampItems;
        /// <summary>
        /// スタンプアイテムのリストを取得/設定します
        /// </summary>
        public ObservableCollection<LayoutOperationItem> StampItems
        {
            get { return _stampItems; }
            set { SetProperty(ref _stampItems, value); }
        }

        private LayoutOperationItem _selectOperationItem;
        /// <summary>
        /// 選択されたオペレーションアイテムを取得/設定します
        /// </summary>
        public LayoutOperationItem SelectOperationItem
        {
            get { return _selectOperationItem; }
            set
            {
                // A null value or the already-stored item skips selection and navigation, but
                // still reaches SetProperty, so assigning null clears the selection.
                // OnSelectedItem relies on this to make a re-tap of the same item count as new.
                if (value != null && (value != _selectOperationItem))
                {
                    // IsOperationSkip is a one-shot flag. It is reset and the setter returns
                    // before SetProperty, so that tap neither selects, navigates nor changes the
                    // stored selection.
                    if (value.IsOperationSkip)
                    {
                        value.IsOperationSkip = false;
                        return;
                    }
                    // Requires CurrentOperationList to be loaded, for example by
                    // SetRootAttributeItems, before any item can be selected.
                    CurrentOperationList.SelectItem(value);
                    NextOperation(value);
                }
                SetProperty(ref _selectOperationItem, value);
            }
        }

        private LayoutOperationItem _selectStampOperationItem;
        /// <summary>
        /// 選択されたスタンプアイテムを取得/設定します
        /// </summary>
        public LayoutOperationItem SelectStampOperationItem
        {
            get { return _selectStampOperationItem; }
            set
            {
                if (value != null && (value != _selectStampOperationItem))
                {
                    // The stamp is marked through the currently shown operation list. Unlike
                    // SelectOperationItem, there is no skip flag and no navigation.
                    CurrentOperationList.SelectItem(value);
                }
                SetProperty(ref _selectStampOperationItem, value);
            }
        }

        /// <summary>
        /// 属性項目リストを取得/設定します
        /// </summary>
        public PrintSettings PrintSettings { get; private set; }

        #endregion

        #region スタックオブジェクト

        /// <summary>
        /// オペレーションイベントで押下されたアイテムからオペラレーション項目へネストした際、戻れるように
        /// アイテム履歴スタックを保持する
        /// </summary>
        /// <remarks>
        /// BackToRootで初期化
        /// </remarks>
        private Stack<OperationItemKey> _operationStack = new Stack<OperationItemKey>();

        #endregion

        /// <summary>
        /// オペレーションアイテムのブラックリストキー
        /// </summary>
        private IEnumerable<string> _blackListItemKey;


        /// <summary>
        /// LayoutSettingDataSourceクラス・コンストラクタ
        /// </summary>
        /// <param name="printSetting">属性項目リスト</param>
        /// <param name="blackListKeys">オペレーションアイテムのブラックリストキー</param>
        public LayoutSettingDataSource(PrintSettings printSetting, IEnumerable<string> blackListKeys = null)
        {
            // 用紙吸着更新をいれないと渡される前の属性項目の設定が渡されることがあるので、最新の設定を取得して渡す
            this.PrintSettings = this.GetCurrentPrintSettings(printSetting);

            // Must exist before any list is loaded, because the CurrentOperationList setter
            // empties and fills this collection.
            this.LayoutOperationItems = new ObservableCollection<LayoutOperationItem>();
            // Leaves the page on no list, so IsCurrentOperationRoot becomes false here.
            CurrentListKey = OperationItemKey.None;

            this._blackListItemKey = blackListKeys;

            // The stamp list is fetched once with the constructor's blacklist and is never
            // assigned to CurrentOperationList. Its items therefore get no tap callbacks, and
            // StampItems refers to that list's own Items collection.
            var layoutList = LayoutOperationListGetter.GetList(this.PrintSettings, OperationItemKey.StampList.ToString(), _blackListItemKey);
            this.StampItems = layoutList.Items;
        }


        /// <summary>
        /// LayoutSettingDataSourceを開放します
        /// </summary>
        public void ReleaseLayoutSettingDataSource()
        {
            // Releases the list on screen first, then empties the shared collections and the
            // navigation history. Because StampItems refers to the stamp list's Items, that
            // collection itself is emptied.
            LayoutOperationListGetter.ReleaseList(CurrentOperationList);
            _layoutOperationItems.Clear();
            _stampItems.Clear();
            _operationStack.Clear();
        }

        /// <summary>
        /// 印刷設定を初期化します
        /// </summary>
        public void InitializePrintSetting()
        {
            // Reset is followed by a fresh preference sync on the same instance, since
            // GetCurrentPrintSettings modifies and returns the object it receives.
            this.PrintSettings.Reset();
            this.PrintSettings = this.GetCurrentPrintSettings(this.PrintSettings);
        }

        /// <summary>
        /// 印刷設定を更新します
        /// </summary>
        /// <param name="printSetting">属性項目リスト</param>
        public void UpdatePrintSettings(PrintSettings printSetting)
        {
            // Only lists fetched afterwards via GetList see the new settings; the list already on
            // screen is not reloaded here.
            this.PrintSettings = this.GetCurrentPrintSettings(printSetting);
        }


        #region public メソッド

        /// <summary>
        /// 枠属性項目のデフォルトページへ遷移させます
        /// </summary>
        public void SetRootAttributeItems()
        {
            // 印刷機種ごとにRootのオペレーションレイアウトを変えます
            var printerType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
            // The root list depends on the printer type: QX gives OperationListQX, CP 2nd G gives
            // OperationListCP2ndG, and every other type falls back to OperationListCP.
            if (printerType == PrinterTypeConstans.PrinterType.ELVAVEL_QX)
            {
                CurrentListKey = OperationItemKey.OperationListQX;
            }
            else if (printerType == PrinterTypeConstans.PrinterType.ELVAVEL_CP_2ND_G)
            {
                CurrentListKey = OperationItemKey.OperationListCP2ndG;
            }
            else
            {
                CurrentListKey = OperationItemKey.OperationListCP;
            }
            // The old list is released before the new one replaces it. The root list always uses
            // the blacklist given to the constructor.
            LayoutOperationListGetter.ReleaseList(CurrentOperationList);
            CurrentOperationList = LayoutOperationListGetter.GetList(this.PrintSettings, CurrentListKey.ToString(), _blackListItemKey);
        }

        /// <summary>
        /// 指定したオペレーションアイテムリストへ移動します
        /// </summary>
        /// <param name="itemKey">アイテムリストキー</param>
        /// <param name="onetimeBrackListItemKey">オペレーションアイテムのブラックリストキー</param>
        public void SetOperationItemKey(OperationItemKey itemKey, IEnumerable<string> onetimeBrackListItemKey)
        {
            //現在のオペレーションアイテムリストキーを保存しておく
            _operationStack.Push(CurrentListKey);
            // The target list is loaded with the one-time blacklist passed in, not the stored
            // _blackListItemKey; that choice applies to this load only.
            LayoutOperationListGetter.ReleaseList(CurrentOperationList);
            CurrentOperationList = LayoutOperationListGetter.GetList(this.PrintSettings, itemKey.ToString(), onetimeBrackListItemKey);
            // The key is assigned after the list so the root flag reflects the new list. The Clear
            // that follows discards the key pushed above, so this jump leaves an empty history.
            CurrentListKey = itemKey;
            // スタックをクリアする
            _operationStack.Clear();
        }

        /// <summary>
        /// 選択済みオブジェクトオペレーションページにいる場合はTrueを返す
        /// </summary>
        /// <returns>
        /// True：選択済みオブジェクトオペレーションページにいる場合
        /// </returns>
        public bool IsSelectDecorationItemMode()
        {
            // These four keys are the pages for an already-selected text, image, stamp or QR code
            // object.
            if ((CurrentListKey == OperationItemKey.SelectedTextList) ||
               (CurrentListKey == OperationItemKey.SelectedImageList) ||
               (CurrentListKey == OperationItemKey.SelectedStampList) ||
               (CurrentListKey == OperationItemKey.SelectedQrCodeList))
            {
                // 選択済みオブジェクトオペレーションページの場合はTrue
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// 次のオペレーションアクションを実行します
        /// </summary>
        /// <param name="selectItem">操作を行ったオペレーションアイテム</param>
        private void NextOperation(LayoutOperationItem selectItem)
        {
            // 確認ダイアログ等の描画前に項目へ遷移するとダイアログの下にページが描画されてしまうので、メインスレッドで処理させる
            Device.BeginInvokeOnMainThread(() =>
            {
                // オブジェクトの選択解除やBackTagetアクション以下のNextListKeysがある場合
                if (selectItem.NextListKeys?.Any() == true)
                {
                    // Navigation happens only when there is exactly one next key. With two or more
                    // keys nothing is loaded, and only the root check below runs.
                    if (selectItem.NextListKeys.Count == 1)
                    {
                        // ルートページへ戻る
                        if (selectItem.NextListKeys[0] == OperationItemKey.BackToRoot.ToString())
                        {
                            // A BackToRoot key reloads the printer-specific root list; the stack
                            // is then cleared by the root check below.
                            SetRootAttributeItems();
                        }
                        // 指定したネストされている項目へ遷移する
                        else
                        {
                            // BackToRootアクションの前のページへ戻る為、元のListキーをstackで保存しておく
                            _operationStack.Push(CurrentListKey);

                            // Enum.Parse throws ArgumentException if the key is not an
                            // OperationItemKey name. Here the key is set before the list is
                            // loaded, the reverse of SetOperationItemKey.
                            CurrentListKey = (OperationItemKey)Enum.Parse(typeof(OperationItemKey), selectItem.NextListKeys[0]);
                            LayoutOperationListGetter.ReleaseList(CurrentOperationList);
                            // Nested lists use the stored constructor blacklist.
                            CurrentOperationList = LayoutOperationListGetter.GetList(this.PrintSettings, CurrentListKey.ToString(), _blackListItemKey);
                        }
                    }

                }
                // ルートページへきていたらスタックをクリアする
                if (CheckCurrentOperationRoot())
                {
                    // Reaching any root list ends the nesting, so the history is discarded.
                    _operationStack.Clear();
                }
            });
        }


        /// <summary>
        /// 現在のオペレーションアイテムリストのキーがオペレーションアイテムのルートキーかどうかを返します
        /// </summary>
        /// <returns>
        /// TRUE ： オペレーションアイテムのルートキー
        /// FALSE ： オペレーションアイテムのルートキーではない
        /// </returns>
        private bool CheckCurrentOperationRoot()
        {
            // Only the three printer-specific root keys count. For example, SelectedTextList,
            // StampList or None all give false.
            bool result = false;

            if (CurrentListKey == OperationItemKey.OperationListQX ||
                 CurrentListKey == OperationItemKey.OperationListCP ||
                 CurrentListKey == OperationItemKey.OperationListCP2ndG)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 表示中のオペレーションアイテムリストを取得/設定します
        /// </summary>
        private ILayoutOperationList<LayoutOperationItem> _currentOperationList;
        /// <summary>
        /// Every list change goes through this setter, which decides what appears in
        /// LayoutOperationItems and wires the tap callbacks.
        /// </summary>
        private ILayoutOperationList<LayoutOperationItem> CurrentOperationList
        {
            get { return _currentOperationList; }
            set
            {
                _currentOperationList = value;
                // The new value is stored before this check, so assigning null keeps null but
                // leaves the displayed items as they were.
                if (_currentOperationList == null) return;

                // スタンプアイテムの場合は項目選択時の動作を登録しない
                if (CurrentOperationList.ListKey == OperationItemKey.StampList.ToString())
                {
                    // The stamp list is stored as current, but the displayed operation items and
                    // their callbacks are left untouched.
                    return;
                }
                // 表示中のアイテムをクリアする
                UIUtils.RemoveAll(this._layoutOperationItems);

                // 表示対象のアイテムに選択時の動作を登録して追加する
                foreach (LayoutOperationItem item in _currentOperationList.Items)
                {
                    // An item with no caption, no image name and no image stream is not shown, but
                    // stays in the list's Items. The touch-enable loops in the callbacks therefore
                    // still reach it.
                    if (!string.IsNullOrEmpty(item.Caption)
                        || !string.IsNullOrEmpty(item.ImageName)
                        || (item.ImageStream != null))
                    {
                        // The callbacks are assigned rather than added, so reloading a list does
                        // not stack up duplicate handlers on its items.
                        item.SelectedAction = OnSelectedItem;
                        item.SelectStartAction = OnSelectStartItem;
                        item.DeselectAction = OnDeselectItem;
                        LayoutOperationItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 現在の印刷設定オブジェクトを設定する
        /// </summary>
        /// <param name="printSettings">印刷設定</param>
        /// <returns>印刷設定</returns>
        private PrintSettings GetCurrentPrintSettings(PrintSettings printSettings)
        {
            // The same object that was passed in is modified and returned, not a copy.
            PrintSettings resultPS = printSettings;

            // 用紙関連の設定値取得 (for LayoutCategory the values are the names of the current paper's attribute keys)
            var paperSettingParamList = resultPS.GetStringValueList(AttributeKey.LayoutCategory);

            // Each LayoutCategory value names an attribute whose stored preference is reconciled
            // with the current setting.
            foreach (var settingParam in paperSettingParamList)
            {
                AttributeKey attKey = CoreUtils.EnumParse<AttributeKey>(settingParam);

                // Keys found in PaperSettingDictionaryKey are excluded from this sync, and
                // attributes missing from Attributes are skipped.
                if (!PaperSettingDictionaryKey.ContainsKey(attKey))
                {
                    if (!resultPS.Attributes.ContainsKey(attKey)) continue;

                    string currentPrintSettingValue = resultPS.Attributes[attKey];

                    // プリファレンスから値を取得
                    string printSettingValue = PrintSettingsPreference.Get(resultPS.Category, attKey, currentPrintSettingValue);

                    // プリファレンスから取得できた値が正しい値かチェック
                    bool isValidValue = resultPS.GetStringValueList(attKey).Contains(printSettingValue);

                    // 現在の印刷設定値とプリファレンスの値が同じであれば後続処理をスキップ
                    if (currentPrintSettingValue != printSettingValue)
                    {
                        // プリファレンスから取得できた値が正しい値かつ現在の印刷設定値とプリファレンスの値が異なれば印刷設定の値を更新
                        if (isValidValue)
                        {
                            // A stored preference that differs and is one of the attribute's
                            // allowed values replaces the current setting.
                            resultPS.SetStringValue(attKey, printSettingValue);
                        }
                        else
                        {
                            // 印刷設定から値取得
                            var PrintSettingCurrentValue = resultPS.GetValue(attKey);
                            // When the stored preference differs but is not an allowed value, the
                            // preference is rewritten with the current setting, so the next sync
                            // finds them equal.
                            PrintSettingsPreference.Set(resultPS.Category, attKey, PrintSettingCurrentValue);
                        }
                    }
                }
            }

            // Conflict adjustments are accepted after the preference sync, so values applied from
            // preferences are included.
            if (resultPS.ConflictAttribute != AttributeKey.NULL)
            {
                // 矛盾項目がある場合、矛盾項目の調整を受け入れる
                resultPS.AcceptConflictAttributeChange();
            }

            return resultPS;
        }


        /// <summary>
        /// オペレーションアイテムがTapされたときの際に呼び出されるメソッドです
        /// </summary>
        /// <param name="item"></param>
        /// <remarks>
        /// LayoutOperationItemViewから呼び出されます
        /// </remarks>
        private void OnSelectedItem(LayoutOperationItem item)
        {
            if (item == null)
            {
                return;
            }
            // Setting null first makes the next assignment differ from the stored item. A re-tap
            // of the same item therefore still runs selection and navigation.
            SelectOperationItem = null;
            SelectOperationItem = item;
            // Touch was disabled on the other items by OnSelectStartItem, so it is restored once
            // the tap completes.
            var denyTouchItems = this.CurrentOperationList.Items.Where((a) => { return a.TouchEnabled == false; });
            foreach (LayoutOperationItem i in denyTouchItems)
            {
                i.TouchEnabled = true;
            }
        }

        /// <summary>
        /// オペレーションアイテムが選択し始まった時に呼び出されるメソッドです
        /// </summary>
        /// <param name="item"></param>
        /// <remarks>
        /// LayoutOperationItemViewから呼び出されます
        /// </remarks>
        private void OnSelectStartItem(LayoutOperationItem item)
        {
            if (item == null)
            {
                return;
            }
            // While one item is being pressed, every other item in the list is made untouchable,
            // so only one press can proceed at a time.
            var innerItems = this.CurrentOperationList.Items.Where((a) => { return a != item; });
            foreach (LayoutOperationItem i in innerItems)
            {
                i.TouchEnabled = false;
            }
        }

        /// <summary>
        /// オペレーションアイテムが選択し終わった時に呼び出されるメソッドです
        /// </summary>
        /// <param name="item"></param>
        /// <remarks>
        /// LayoutOperationItemViewから呼び出されます
        /// </remarks>
        private void OnDeselectItem(LayoutOperationItem item)
        {
            if (item == null)
            {
                return;
            }

            // ハイライト中の項目がなかったら選択できるようにする
            if (!this.CurrentOperationList.Items.Any((a) => { return a.Highlighted == true; }))
            {
                // Touch is restored only when no item in the list is still highlighted. This runs
                // after the null check and the highlight check above.
                var innerItems = this.CurrentOperationList.Items.Where((a) => { return a.TouchEnabled == false; });
                foreach (LayoutOperationItem i in innerItems)
                {
                    i.TouchEnabled = true;
                }
            }
        }

        /// <summary>
        /// アイテムを取得します
        /// </summary>
        /// <param name="itemKey"></param>
        /// <returns></returns>
        public LayoutOperationItem GetItem(OperationItemKey listKey, string itemKey)
        {
            // Null is returned when the list is empty, has no matching key, or fetching fails.
            LayoutOperationItem result = default(LayoutOperationItem);
            try
            {
                // The list is fetched through GetList with the stored blacklist, independently of
                // CurrentOperationList, which is not changed here.
                var items = LayoutOperationListGetter.GetList(this.PrintSettings, listKey.ToString(), _blackListItemKey)?.Items;
                if (items?.Any() == true)
                {
                    // First throws InvalidOperationException when no item has this key; the catch
                    // below logs it and the result stays null.
                    result = items.First((n => n.ItemKey == itemKey));
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
            return result;
        }

    }

    /// <summary>
    /// スタンプの画像を保持・比較を行うための派生クラス
    /// </summary>
    public class LayoutStreamImageSource : StreamImageSource
    {
        /// <summary>
        /// Logs construction only; no other state is set.
        /// </summary>
        public LayoutStreamImageSource()
        {
            DebugLog.Verbose(this, "Called Constructor");
        }


        /// <summary>
        /// The finalizer logs when the garbage collector finalizes the instance.
        /// </summary>
        ~LayoutStreamImageSource()
        {
            DebugLog.Verbose(this, "Called Destructor");
        }


        /// <summary>
        /// A free string set by callers; nothing in this class reads it.
        /// </summary>
        public string Key
        {
            get; set;
        }
    }
}
