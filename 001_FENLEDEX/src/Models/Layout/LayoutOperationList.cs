/*
 * Builds the item lists for layout operation screens from embedded JSON resources, filtered by a
 * white list and an optional black list, and ties item selection to print settings.
 * LayoutOperationListGetter creates a list by reflection from its key, then calls Initialize;
 * ReleaseList calls Terminate. Initialize reads the JSON named after a namespace and the list key,
 * keeps allowed items, and hands them to SetItems. The print-settings subclass takes its white
 * list from the values for TargetAttributeKey and marks the stored preference after loading. On
 * SelectItem it writes the chosen key to the settings and the preference store and deselects every
 * other item.
 */
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Models.Preference;
using FENLEDEX.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Library = FENLEDEX.Library;
using Resources = FENLEDEX.Resources;


namespace FENLEDEX.Models.Layout
{
    public static class LayoutOperationListGetter
    {
        public static ILayoutOperationList<Models.Layout.LayoutSettingItem.LayoutOperationItem> GetList(Library.PrintSettings.PrintSettings printSettings, string listKey, IEnumerable<string> blackListKeys = null)
        {
            // <EXEC_SEQ_FLOW>１．レイアウト設定画面表示中
            var list = (ILayoutOperationList<Models.Layout.LayoutSettingItem.LayoutOperationItem>)Activator.CreateInstance(Type.GetType(typeof(Models.Layout.LayoutOperationListGetter).Namespace + "." + listKey), listKey, printSettings);
            // listKey must name a class in this namespace with a constructor taking the key and
            // the print settings. Type.GetType returns null for an unknown name, and
            // CreateInstance then throws. Items are filled only by this Initialize call.
            list.Initialize(blackListKeys);
            // </EXEC_SEQ_FLOW>

            return list;
        }

        public static void ReleaseList(ILayoutOperationList<Models.Layout.LayoutSettingItem.LayoutOperationItem> list)
        {
            if(list != null)
            {
                // Terminate sets Items to null, so the list is not usable afterwards.
                list.Terminate();
            }
        }
    }

    /// <summary>
    /// レイアウト設定画面データの基底クラス
    /// </summary>
    public abstract class AbstractBaseLayoutSettingList<T> : ILayoutOperationList<T>
    {
        public string ListKey { get; protected set; }     
        /// <summary>
        /// Assigned only through SetItems during Initialize and set to null by Terminate. The base
        /// SetItems does nothing, so Items stays null unless a subclass overrides it.
        /// </summary>
        public ObservableCollection<T> Items { get; protected set; }

        /// <summary>
        /// A null or empty jsonNameSpace keeps the default empty namespace, which makes the
        /// resource name "." + listKey + ".json".
        /// </summary>
        protected AbstractBaseLayoutSettingList(string listKey, string jsonNameSpace = "", object reserved = null)
        {
            ListKey = listKey;

            if(!string.IsNullOrEmpty(jsonNameSpace))
            {
                // JSONリソース取得先名前空間の設定
                _jsonResouceNameSpace = jsonNameSpace;
            }
        }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public virtual void Initialize(IEnumerable<string> blackListKeys = null)
        {
            InitializeItems(blackListKeys);
        }
        /// <summary>
        /// 終了メソッド
        /// </summary>
        public virtual void Terminate()
        {
            TerminateItems();
        }

        /// <summary>
        /// アイテム選択後のリアクターメソッド
        /// </summary>
        public virtual void SelectItem(T item)
        {

        }

        //プライベート
        /// <summary>
        /// Itemsの初期化
        /// </summary>
        private void InitializeItems(IEnumerable<string> blackListKeys)
        {
            // jsonファイルを読み込む
            var itemList = ReadItemList();

            // ホワイトリストのアイテムキー取得
            HashSet<string> whiteItemKeyList = null;
            // A null list means no white-list filtering, while an empty list filters out every
            // item.
            var whiteKeyList = GetWhiteItemKeyList();
            if (whiteKeyList != null)
            {
                whiteItemKeyList = new HashSet<string>(whiteKeyList);
            }

            // 初期化
            var items = new ObservableCollection<LayoutSettingItem.LayoutOperationItem>();

            // ホワイトリストに登録されているアイテムだけ追加
            foreach (var item in itemList)
            {
                // An item is kept only if it is on the white list, when one exists, and not on the
                // black list. The black list may be any sequence and is searched once per item.
                if ((whiteItemKeyList == null || whiteItemKeyList.Contains(item.ItemKey))
                  && (blackListKeys == null || !blackListKeys.Contains(item.ItemKey)))
                {
                    items.Add(item);
                }
            }

            SetItems(items);
        }

        /// <summary>
        /// Itemsの終了処理
        /// </summary>
        private void TerminateItems()
        {
            // Requires Items to be non-null, meaning Initialize ran with a SetItems override and
            // Terminate has not run yet.
            Items.Clear();
            Items = null;
        }

        /// <summary>
        /// リストアイテム読み込み
        /// </summary>
        /// <returns>リストアイテム</returns>
        private IEnumerable<LayoutOperationItem> ReadItemList()
        {
            // JSONリソース取得先
            string jsonResouceName = _jsonResouceNameSpace + "." + ListKey + ".json";

            // For AbstractLayoutOperationList with list key X, the name is
            // "FENLEDEX.Resources.Layout.Operations.X.json".
            var items = LayoutOperationItemReader.ReadItemList(jsonResouceName);
            return items;
        }

        /// <summary>
        /// Hook that receives the filtered items; the base version does nothing, and
        /// AbstractLayoutOperationList assigns them to Items.
        /// </summary>
        protected virtual void SetItems(ObservableCollection<LayoutSettingItem.LayoutOperationItem> items)
        {

        }

        /// <summary>
        /// Returning null turns off white-list filtering; the print-settings subclass overrides
        /// this.
        /// </summary>
        protected virtual IEnumerable<string> GetWhiteItemKeyList()
        {
            return null;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so a non-empty jsonNameSpace passed
        /// to the constructor replaces this default.
        /// </summary>
        private string _jsonResouceNameSpace = "";

    }
    /// <summary>
    /// レイアウト設定画面データの基底ベースクラス
    /// </summary>
    public abstract class AbstractLayoutOperationList : AbstractBaseLayoutSettingList<LayoutOperationItem>
    {
        /// <summary>
        /// Namespace of the embedded JSON resources read for every list derived from this class.
        /// </summary>
        private const string OperationJsonResourceNameSpace = "FENLEDEX.Resources.Layout.Operations";

        protected AbstractLayoutOperationList(string listKey, object reserved = null) : base(listKey, OperationJsonResourceNameSpace)
        {
        }

        /// <summary>
        /// Optionally replaces text in baseName, only when both replaceOld and replaceNew are
        /// non-null, then prefixes nameSpace and a dot. For example, "a_b.png" with "_" replaced by
        /// "." and nameSpace "N" gives "N.a.b.png". A null or empty baseName is returned unchanged,
        /// and an empty replaceOld makes Replace throw.
        /// </summary>
        protected String ConvertToEmbeddedResourceID(String baseName, String nameSpace, String replaceOld = null, String replaceNew = null)
        {
            var resourceFileName = baseName;
            if (!string.IsNullOrEmpty(resourceFileName))
            {
                if(replaceOld!=null && replaceNew!=null)
                {
                    resourceFileName = resourceFileName.Replace(replaceOld, replaceNew);
                }

                resourceFileName = nameSpace + "." + resourceFileName;
            }

            return resourceFileName;
        }

        protected override void SetItems(ObservableCollection<LayoutOperationItem> items)
        {
            Items = items;
        }
    }

    /// <summary>
    /// レイアウト設定画面データの基底ベースクラス
    /// </summary>
    public abstract class AbstractLayoutOperationListWithPrintSettings : AbstractLayoutOperationList
    {
        protected const string ResourceString_BorderNarrow = "768";
        protected const string ResourceString_BorderNormal = "732";
        protected const string ResourceString_BorderWide = "702";

        protected Library.PrintSettings.PrintSettings _printSettings;

        /// <summary>
        /// Setting key that supplies the white list and receives the selected item key.
        /// AttributeKey.Invalid makes SelectItem skip the settings and preference writes.
        /// </summary>
        protected abstract AttributeKey TargetAttributeKey { get; }

        /// <summary>
        /// Icon side length before scaling; GetNoneIconStream multiplies it by the screen scale.
        /// </summary>
        private const int IconWidth = 40;
        private const int IconHeight = 40;

        /// <summary>
        /// The preference item can only be marked after base.Initialize has filled Items, hence
        /// this order.
        /// </summary>
        public override void Initialize(IEnumerable<string> blackListKeys = null)
        {
            base.Initialize(blackListKeys);
            // プリファレンスのアイテム選択
            SelectPrefarenceItem();
        }

        /// <summary>
        /// Only replaces the settings reference; the item list and its selection are not rebuilt.
        /// </summary>
        public virtual void UpdatePrintSettings(Library.PrintSettings.PrintSettings printSettings)
        {
            _printSettings = printSettings;
        }

        public override void SelectItem(LayoutOperationItem item)
        {
            // The settings value is written first, then the selection is narrowed to the chosen
            // item, then the preference is stored.
            if (TargetAttributeKey != AttributeKey.Invalid)
            {
                _printSettings.SetStringValue(TargetAttributeKey, item.ItemKey);

                ExclusiveSelection(item.ItemKey);

                PrintSettingsPreference.Set(_printSettings.Category, TargetAttributeKey, item.ItemKey);
            }

            base.SelectItem(item);
        }

        /// <summary>
        /// Stores the settings before Initialize runs, since GetWhiteItemKeyList and
        /// SelectPrefarenceItem read them.
        /// </summary>
        protected AbstractLayoutOperationListWithPrintSettings(string listKey, Library.PrintSettings.PrintSettings printSettings) : base(listKey)
        {
            _printSettings = printSettings;

        }


        /// <summary>
        /// ホワイトリストのアイテムキー取得
        /// </summary>
        /// <returns>アイテムキー</returns>
        protected override IEnumerable<string> GetWhiteItemKeyList()
        {
            // The values the settings list for TargetAttributeKey become the item keys allowed
            // into Items.
            var stringList = _printSettings.GetStringValueList(TargetAttributeKey);
            return stringList;
        }

        /// <summary>
        /// ホワイトリストアイテム取得（「設定をチェックするアイテムリスト」作成）
        /// </summary>
        /// <param name="keys">アイテムキーと判定に使用する属性キー</param>
        /// <returns>フィルタ後のアイテム</returns>
        protected IEnumerable<string> GetWhiteItemKeyListWithCheckAttribute(IEnumerable<Tuple<string, AttributeKey>> keys)
        {
            // ホワイトリストにするアイテムキー
            List<string> result = new List<string>();

            // Each tuple pairs an item key with the attribute that decides whether it is kept. The
            // result keeps the input order and repeats keys that repeat in the input.
            foreach (var key in keys)
            {
                var itemKey = key.Item1;
                var attributeKey = key.Item2;

                if (attributeKey != AttributeKey.Invalid)
                {
                    // キーが指定されている場合はチェックする
                    var selectedValues = _printSettings.GetStringValueList(AttributeKey.PrintLayout);
                    // The attribute's enumeration name must appear among the PrintLayout setting
                    // values, or the item is dropped.
                    if (!selectedValues.Contains(attributeKey.ToString()))
                    {
                        continue;
                    }

                    // アイテム取得して判定する
                    if (_printSettings.GetStringValueList(attributeKey).Count() < 2)
                    {
                        continue;
                    }
                }
                else
                {
                    // 個別対応
                    if (itemKey != OperationItemKey.Stamp.ToString()
                        && itemKey != OperationItemKey.Text.ToString()
                        && itemKey != OperationItemKey.Paint.ToString()
                        && itemKey != OperationItemKey.Frame.ToString()
                        && itemKey != OperationItemKey.SelectPhotos.ToString()
                        && itemKey != OperationItemKey.DeletePage.ToString()
                        && itemKey != OperationItemKey.QrCode.ToString()
                        && itemKey != OperationItemKey.PaperSetting.ToString()
                        && itemKey != OperationItemKey.Corner.ToString())
                    {
                        // Items without an attribute key are kept only if their key is one of
                        // these nine fixed operation names.
                        continue;
                    }
                }

                result.Add(itemKey);
            }

            return result;
        }

        protected string ResourceStringFromBorderWidth()
        {
            var borderWidth = _printSettings.GetValue<BorderWidthType>(AttributeKey.BorderWidth);
            // Starts with the Normal string, so any border width other than Narrow or Wide yields
            // it.
            var borderResourceString = ResourceString_BorderNormal;
            switch (borderWidth)
            {
                case BorderWidthType.Narrow:
                    borderResourceString = ResourceString_BorderNarrow;
                    break;

                case BorderWidthType.Normal:
                    borderResourceString = ResourceString_BorderNormal;
                    break;

                case BorderWidthType.Wide:
                    borderResourceString = ResourceString_BorderWide;
                    break;
            }

            return borderResourceString;
        }

        protected Stream GetNoneIconStream()
        {
            Stream stream = new MemoryStream();

            float scale = Common.UIUtils.ScreenScale();
            // Pixel size is the icon size times the screen scale, truncated to an int; a scale of
            // 2.5 gives a 100 by 100 bitmap.
            int width = (int)(IconWidth * scale);
            int height = (int)(IconHeight * scale);

            using (var bitmap = new SkiaSharp.SKBitmap(width: width, height: height, colorType: SkiaSharp.SKColorType.Rgba8888, alphaType: SkiaSharp.SKAlphaType.Opaque))
            {
                var canvas = new SkiaSharp.SKCanvas(bitmap);
                // The bitmap is opaque, so it is cleared to white before the none icon is drawn on
                // it.
                canvas.Clear(SkiaSharp.SKColors.White);

                Views.Controls.LayoutOperation.NoneIconRenderer.DrawNonIcon(canvas, width, height);

                using (var nonecircleimage = SkiaSharp.SKImage.FromBitmap(bitmap))
                {
                    // Encoded as JPEG at quality 100. The caller receives the stream and is
                    // responsible for disposing it.
                    stream = nonecircleimage.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 100).AsStream();
                }
            }

            return stream;
        }


        protected List<string> GetB2BFrameFilePathList()
        {
            var fileList = new List<string>();
            try
            {
                var paperType = _printSettings.GetValue<PaperType>(AttributeKey.PaperTypeLU);
                var inputpaperType = Resources.Frame.PaperType.None;
                // CC2 maps to C, PC to P, LC to L, and the four CC sizes listed to S. Any other
                // paper type leaves the file list empty.
                switch (paperType)
                {
                    case PaperType.CC2:
                        inputpaperType = Resources.Frame.PaperType.C;
                        break;
        
                    case PaperType.PC:
                        inputpaperType = Resources.Frame.PaperType.P;
                        break;
        
                    case PaperType.LC:
                        inputpaperType = Resources.Frame.PaperType.L;
                        break;
        
                    case PaperType.CC3_3:
                    case PaperType.CC1_4:
                    case PaperType.CC2_3:
                    case PaperType.CC2_2:
                        inputpaperType = Resources.Frame.PaperType.S;
                        break;
        
                    default:
                        inputpaperType = Resources.Frame.PaperType.None;
                        break;
                }
        
                if (inputpaperType != Resources.Frame.PaperType.None)
                {
                    fileList = Resources.Frame.B2BFrame.EnumPath(inputpaperType);
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading the setting or enumerating paths is logged, and the
                // empty list is returned instead of the exception propagating.
                DebugLog.Error(this, ex);
            }

            return fileList;
        }


        /// <summary>
        /// プリファレンスの選択値をチェック状態にする
        /// </summary>
        private void SelectPrefarenceItem()
        {
            // プリファレンスの選択値をチェック状態にする
            if(_printSettings.Attributes.ContainsKey(TargetAttributeKey))
            {
                // The lookup runs only for a key already present in the settings. The item whose
                // key equals the returned value is marked, nothing is marked if none matches, and
                // other items are left as they are.
                var prefarenceValue = PrintSettingsPreference.Get(_printSettings.Category, TargetAttributeKey, _printSettings.Attributes[TargetAttributeKey]);
                var selectedItem = Items.FirstOrDefault(a => a.ItemKey == prefarenceValue);
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// 選択をシングルモードにする
        /// </summary>
        /// <param name="selectItemKey"></param>
        protected void ExclusiveSelection(string selectItemKey)
        {
            // Sets IsSelected on every item, so only items with the matching key end up selected,
            // and an unknown key clears every selection.
            foreach (var item in Items)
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
    }
}
