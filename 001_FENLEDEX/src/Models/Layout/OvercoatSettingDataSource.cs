/*
 * Backs the overcoat settings page with two choices, coat type and coat color, each taken from a
 * list object built from the print settings. Initialize fills the displayable item collections
 * once and stores the current type, color and related attributes. It then refreshes every coat
 * item's preview and print image names, marks the matching items selected, and switches the mode
 * to Selecting. Selecting an item parses its ItemKey into the matching enum. A color change also
 * recomputes the image names, because those names depend on the color. SettingMode drives
 * IsSelecting.
 */
#region usinng

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Resources.Overcoat;

#endregion

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// 印刷設定：ラミネート設定ページのデータソースクラスです
    /// </summary>
    public class OvercoatSettingDataSource : BindableBase
    {
        #region プロパティ変更通知対象

        /// <summary>
        /// ラミネート設定画面の操作区分（TRUE：横に項目一覧表示状態(GAT以降のUI)　 FALSE：横に項目一覧表示されていない状態(FCの状態)）
        /// </summary>
        private bool _isSelecting;
        /// <summary>
        /// Written only by ApplySettingMode, so it always mirrors SettingMode.
        /// </summary>
        public bool IsSelecting
        {
            get {return _isSelecting;}
            set {SetProperty(ref _isSelecting, value); }
        }

        /// <summary>
        /// 現在のオーバーコート（コート）種別
        /// </summary>
        private OvercoatType _currentOvercoatType;
        public OvercoatType CurrentOvercoatType
        {
            get { return _currentOvercoatType; }
            set { SetProperty(ref _currentOvercoatType, value); }
        }

        /// <summary>
        /// 現在のオーバーコート（コート）色種別
        /// </summary>
        private OvercoatColorType _currentOvercoatColorType;
        public OvercoatColorType CurrentOvercoatColorType
        {
            get { return _currentOvercoatColorType; }
            set { SetProperty(ref _currentOvercoatColorType, value); }
        }

        /// <summary>
        /// ラミネート設定画面のモード保持
        /// </summary>
        private OvercoatSettingMode _settingMode;
        public OvercoatSettingMode SettingMode
        {
            get { return _settingMode; }
            set
            {
                SetProperty(ref _settingMode, value);
                // The mode is applied on every assignment, even when SetProperty found the value
                // unchanged.
                ApplySettingMode(_settingMode);
            }
        }

        /// <summary>
        /// ラミネートモードを切り替えるコマンド
        /// </summary>
        private DelegateCommand<OvercoatSettingMode> _changeSettingModeCommand;
        /// <summary>
        /// The command is created on first access and routes to ChangeSettingMode, which sets
        /// SettingMode through its setter.
        /// </summary>
        public DelegateCommand<OvercoatSettingMode> ChangeSettingModeCommand
        {
            get
            {
                if (_changeSettingModeCommand == null)
                {
                    _changeSettingModeCommand = new DelegateCommand<OvercoatSettingMode>(this.ChangeSettingMode);
                }
                return _changeSettingModeCommand; 
            }
        }

        private ObservableCollection<LayoutOperationItem> _layoutOvercoatItems;
        /// <summary>
        /// オペレーションアイテムのリストを取得/設定します
        /// </summary>
        public ObservableCollection<LayoutOperationItem> LayoutOvercoatItems
        {
            get { return _layoutOvercoatItems; }
            set { SetProperty(ref _layoutOvercoatItems, value); }
        }

        private LayoutOperationItem _selectOvercoatItem;
        /// <summary>
        /// 選択されたオペレーションアイテムを取得/設定します
        /// </summary>
        public LayoutOperationItem SelectOvercoatItem
        {
            get { return _selectOvercoatItem; }
            set
            {
                // Null or the already-selected item is ignored entirely. Because SetProperty sits
                // inside this block, assigning null cannot clear the selection.
                if (value != null && (value != _selectOvercoatItem))
                {
                    overcoatList.SelectItem(value);
                    // オーバーコート（コート）種別更新
                    OvercoatType selectedOvercoatType = (OvercoatType)Enum.Parse(typeof(OvercoatType), value.ItemKey);
                    // Image names are not recomputed here, since UpdateOvercoatImageName derives
                    // each item's names from its own type, the current color and the related
                    // attributes.
                    this.CurrentOvercoatType = selectedOvercoatType;
                    SetProperty(ref _selectOvercoatItem, value);
                }
            }
        }

        private ObservableCollection<LayoutOperationItem> _layoutOvercoatColorItems;
        /// <summary>
        /// オペレーションアイテムのリストを取得/設定します
        /// </summary>
        public ObservableCollection<LayoutOperationItem> LayoutOvercoatColorItems
        {
            get { return _layoutOvercoatColorItems; }
            set { SetProperty(ref _layoutOvercoatColorItems, value); }
        }

        private LayoutOperationItem _selectOvercoatColorItem;
        /// <summary>
        /// 選択されたオペレーションアイテムを取得/設定します
        /// </summary>
        public LayoutOperationItem SelectOvercoatColorItem
        {
            get { return _selectOvercoatColorItem; }
            set
            {
                if (value != null && (value != _selectOvercoatColorItem))
                {
                    overcoatColorTypeList.SelectItem(value);
                    // オーバーコート（コート）色種類更新
                    OvercoatColorType selectedOvercoatColorType = (OvercoatColorType)Enum.Parse(typeof(OvercoatColorType), value.ItemKey);
                    this.CurrentOvercoatColorType = selectedOvercoatColorType;

                    // Every coat item's images depend on the color, so all of them are refreshed
                    // before the selection is stored.
                    UpdateOvercoatImageName();
                    SetProperty(ref _selectOvercoatColorItem, value);
                }
            }
        }

        #endregion

        #region 各属性以下へのプロパティ

        /// <summary>
        /// 属性[コート]のリストを取得
        /// </summary>
        private OvercoatList overcoatList;

        /// <summary>
        /// 属性[コート色種類]のリストを取得
        /// </summary>
        private OvercoatColorTypeList overcoatColorTypeList;

        /// <summary>
        /// オーバーコート関連属性値
        /// </summary>
        private IReadOnlyDictionary<AttributeKey, string> _relatedAttributes;
        #endregion


        /// <summary>
        /// OvercoatSettingDataSourceクラス・コンストラクタ
        /// </summary>
        /// <param name="printSetting">属性項目リスト</param>
        /// <param name="blackListKeys">オペレーションアイテムのブラックリストキー</param>
        public OvercoatSettingDataSource(PrintSettings printSetting, IEnumerable<string> blackListKeys = null)
        {
            // Created empty so Initialize fills them on its first call.
            LayoutOvercoatItems = new ObservableCollection<LayoutOperationItem>();
            LayoutOvercoatColorItems = new ObservableCollection<LayoutOperationItem>();

            // コートリスト情報を取得
            overcoatList = new OvercoatList("OvercoatList", printSetting);
            // The blacklist filters only the coat list; the color list below is initialized
            // without one.
            overcoatList.Initialize(blackListKeys);
            // コート色種類リスト情報を取得
            overcoatColorTypeList = new OvercoatColorTypeList("OvercoatColorTypeList", printSetting);
            overcoatColorTypeList.Initialize(null);

            // This is a starting value only; Initialize replaces it with the attributes it is
            // given.
            _relatedAttributes = printSetting.Attributes;
        }

        /// <summary>
        /// ラミネート料設置画面　初期化処理
        /// </summary>
        /// <param name="ocType">現在設定されているコート種別</param>
        /// <param name="ocColorType">現在設定されているコート色種別</param>
        /// <param name="relatedAttributes">関連属性項目（コンプレックス絵柄属性判定用）</param>
        public void Initialize(OvercoatType ocType, OvercoatColorType ocColorType, IReadOnlyDictionary<AttributeKey, string> relatedAttributes)
        {
            // コート種別のアイテムリストを生成
            if (LayoutOvercoatItems.Count == 0)
            {
                // The collections are filled only while empty, so repeated Initialize calls keep
                // the existing items. After ReleaseOvercoatSettingDataSource, the next call
                // refills them.
                foreach (LayoutOperationItem item in overcoatList.Items)
                {
                    // Items with no caption, image name or stream are not shown, but they remain
                    // in overcoatList.Items and still get image names.
                    if (!string.IsNullOrEmpty(item.Caption)
                        || !string.IsNullOrEmpty(item.ImageName)
                        || (item.ImageStream != null))
                    {
                        LayoutOvercoatItems.Add(item);
                    }
                }
            }
            // コート色種別のアイテムリストを生成
            if (LayoutOvercoatColorItems.Count == 0)
            {
                foreach (LayoutOperationItem item in overcoatColorTypeList.Items)
                {
                    if (!string.IsNullOrEmpty(item.Caption)
                        || !string.IsNullOrEmpty(item.ImageName)
                        || (item.ImageStream != null))
                    {
                        LayoutOvercoatColorItems.Add(item);
                    }
                }
            }

            // Must be stored before UpdateOvercoatImageName, which reads these attributes.
            _relatedAttributes = relatedAttributes;
            this.CurrentOvercoatType = ocType;
            this.CurrentOvercoatColorType = ocColorType;
            UpdateOvercoatImageName();

            // Itemを選択状態にする
            foreach (LayoutOperationItem overcoatItem in LayoutOvercoatItems)
            {
                if (overcoatItem.ItemKey == CurrentOvercoatType.ToString())
                {
                    // The item is marked in the list directly, because the setter below skips
                    // everything when this item is already selected.
                    overcoatList.SelectItem(overcoatItem);
                    // 選択アイテムは初期化結果を反映する
                    SelectOvercoatItem = overcoatItem;
                    // If no displayed item matches ocType, the previous selection stays, while
                    // CurrentOvercoatType keeps ocType.
                    break;
                }
            }
            foreach (LayoutOperationItem overcoatColorItem in LayoutOvercoatColorItems)
            {
                if (overcoatColorItem.ItemKey == CurrentOvercoatColorType.ToString())
                {
                    overcoatColorTypeList.SelectItem(overcoatColorItem);
                    // 選択アイテムは初期化結果を反映する
                    SelectOvercoatColorItem = overcoatColorItem;
                    break;
                }
            }

            // Every Initialize ends in Selecting mode, which sets IsSelecting to true.
            ChangeSettingMode(OvercoatSettingMode.Selecting);
        }

        /// <summary>
        /// OvercoatSettingDataSourceを開放します
        /// </summary>
        public void ReleaseOvercoatSettingDataSource()
        {
            // Only the displayed collections are emptied. The list objects are kept, so Initialize
            // can rebuild from them.
            LayoutOvercoatItems.Clear();
            LayoutOvercoatColorItems.Clear();
        }

        /// <summary>
        /// 印刷設定を更新します
        /// </summary>
        /// <param name="printSetting">印刷設定</param>
        public void UpdatePrintSettings(PrintSettings printSetting)
        {
            // Both lists are updated, but image names are not recomputed until the next color
            // selection or Initialize.
            overcoatList.UpdatePrintSettings(printSetting);
            overcoatColorTypeList.UpdatePrintSettings(printSetting);
        }


        #region private メソッド

        /// <summary>
        /// オペレーションモード変換
        /// </summary>
        /// <param name="mode">オペレーションモード</param>
        private void ChangeSettingMode(OvercoatSettingMode mode)
        {
            // Goes through the property setter so ApplySettingMode runs and IsSelecting is
            // updated.
            SettingMode = mode;
        }

        /// <summary>
        /// ラミネートモード適用
        /// </summary>
        /// <param name="mode">ラミネートモード</param>
        private void ApplySettingMode(OvercoatSettingMode mode)
        {
            IsSelecting = (mode == OvercoatSettingMode.Selecting);
        }

        /// <summary>
        /// 表示する画像ファイル名を更新する
        /// </summary>
        private void UpdateOvercoatImageName()
        {
            // コート種別毎のプレビュー＆印刷画像名を設定
            foreach (LayoutOperationItem item in overcoatList.Items)
            {
                // Every item in overcoatList.Items must have an OvercoatType name as its key,
                // including items that are not displayed. For example, with type T and color C,
                // the preview name comes from (false, T, C, attributes) and the print name from
                // (true, T, C, attributes).
                OvercoatType listItemOvercoatType = (OvercoatType)Enum.Parse(typeof(OvercoatType), item.ItemKey);
                item.PreviewImageName = OvercoatResource.GetOvercoatImageResource(false, listItemOvercoatType, this._currentOvercoatColorType, this._relatedAttributes);
                item.PrintImageName = OvercoatResource.GetOvercoatImageResource(true, listItemOvercoatType, this._currentOvercoatColorType, this._relatedAttributes);
            }
        }

        #endregion
    }
}
