/*
 * Keeps the print history as JPEG files, each with a sibling JSON file of print settings, in a
 * history directory, and mirrors them in an in-memory LRU cache of up to 500 entries keyed by
 * image id. Reprint images use the same save path but go to a separate temporary directory and are
 * never cached. Saving writes the image and the current PrintSettingAttributes to disk, then reads
 * the JSON back to build a HistoryImage whose rectangles come from a LayoutCreator page.
 * Enumeration rebuilds the same objects from the files on disk. The cache is given RemoveCallback,
 * which deletes an entry's two files, and registered listeners hear from this class only through
 * NotifyAll.
 */
using FENLEDEX.Library;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Resources.Overcoat;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Threading;
using Xamarin.Forms;

namespace FENLEDEX.Models.PrintHistory
{
    /// <summary>
    /// 印刷履歴サービスクラスです。
    /// </summary>
    public class PrintHistoryService
    {
        /// <summary>
        /// Exposes whatever EnumHistoryImages, AddImage and the removals last left in the cache.
        /// </summary>
        public IEnumerable<HistoryImage> HistoryImageList
        {
            get {
                return _lruCache.Values;
            }
        }
        /// <summary>
        /// Settings written into the JSON of the next saved image; UpdateHistoryImage overwrites
        /// this with the re-saved image's own settings and leaves them set afterwards.
        /// </summary>
        public IReadOnlyDictionary<AttributeKey, string> PrintSettingAttributes { get; set; }
        public bool IsSelectMode;
        public HashSet<string> SelectedIds;

        // MARK: Properties

        /// <summary>
        /// 履歴イメージ格納先パス
        /// </summary>
        private string _historyDirPath;

        /// <summary>
        /// リプリント用画像格納先パス
        /// </summary>
        private string _tmpDirPath;

        /// <summary>
        /// 履歴最大格納枚数
        /// </summary>
        private const int MaxHistoryNum = 500;
        
        /// <summary>
        /// 排他オブジェクト
        /// </summary>
        private static object _instanceCreateLocker = new object();
        
        /// <summary>
        /// シングルトン
        /// </summary>
        private static PrintHistoryService _instance;
       
        /// <summary>
        /// Creates the single instance on first use; the lock is taken on every access, so threads
        /// racing on first use still get one shared instance.
        /// </summary>
        public static PrintHistoryService Instance
        {
            get
            {
                lock (_instanceCreateLocker)
                {
                    if (_instance == null)
                    {
                        _instance = new PrintHistoryService();
                    }
                    
                }
                return _instance;
            }
        }
        
        /// <summary>
        /// 履歴LRUキャッシュ
        /// </summary>
        private LRUCache<string, HistoryImage> _lruCache;
        
        /// <summary>
        /// メッセージ通知
        /// </summary>
        private MessagingManager<object, object> _messaging;

        // MARK: Constructor

        /// <summary>
        /// PrintHistoryServiceクラスのインスタンスを生成するための初期化をします。
        /// </summary>
        private PrintHistoryService()
        {
            _messaging = new MessagingManager<object, object>();
            // Both directory paths are resolved once here, when the singleton is built.
            _historyDirPath = PathEx.GetDirectoryPath(DirectoryKey.PrintHistory);
            _tmpDirPath = PathEx.GetDirectoryPath(DirectoryKey.TmpHistory);
            PrintSettingAttributes = new Dictionary<AttributeKey, string>();
            // RemoveCallback is the cache's removal hook; when it is called it deletes that
            // entry's jpg and json files.
            _lruCache = new LRUCache<string, HistoryImage>(MaxHistoryNum, RemoveCallback);
        }

        // MARK: Method

        /// <summary>
        /// 履歴画像を追加します。
        /// </summary>
        /// <param name="imageStream">イメージストリーム</param>
        public void AddHistoryImage(Stream imageStream)
        {
            // Also added to the cache, because AddImage caches only when the destination is
            // _historyDirPath.
            AddImage(imageStream, _historyDirPath);
        }

        /// <summary>
        /// リプリント用画像を追加します。
        /// </summary>
        /// <param name="imageStream">イメージストリーム</param>
        public void AddTmpImage(Stream imageStream)
        {
            // Written to disk only; AddImage skips the cache for this directory, so EnumTmpImages
            // is how these are listed.
            AddImage(imageStream, _tmpDirPath);
        }

        /// <summary>
        /// リプリント用画像をクリアします。
        /// </summary>
        public void ClearTmpImages()
        {
            try {
                // Deletes the whole temporary directory recursively; failures are logged, not
                // thrown, so callers can't tell whether anything remains.
                if (FileEx.Exists(_tmpDirPath)) {
                    FileEx.DeleteDirectory(_tmpDirPath, true);
                }
            } catch (Exception e) {
                DebugLog.Error(this, e);
            }
        }

        /// <summary>
        /// 履歴を列挙します。
        /// </summary>
        /// <returns>履歴列挙</returns>
        public IEnumerable<HistoryImage> EnumHistoryImages(CancellationToken? cancelToken = null)
        {
            // The cache is emptied first, so entries for files that no longer exist don't survive
            // the reload.
            _lruCache.Clear(true);
            try {
                // EnumImages returns names in descending order, and AddImage names files by UTC
                // timestamp, so reversing adds the oldest first and the newest last. EnumImages
                // builds its whole list before returning, so a failure there, including
                // cancellation, leaves the cache empty; the error is only logged.
                foreach (HistoryImage image in EnumImages(_historyDirPath, cancelToken).Reverse()) {
                    _lruCache.Add(image.Id, image);
                }
            } catch (Exception e) {
                DebugLog.Error(this, e);
            }
            return _lruCache.Values;
        }

        /// <summary>
        /// リプリント用画像を列挙します。
        /// </summary>
        /// <returns>リプリント用画像列挙</returns>
        public IEnumerable<HistoryImage> EnumTmpImages(CancellationToken? cancelToken = null)
        {
            // Starts as an empty list, so a failure or cancellation returns no items rather than
            // null.
            IEnumerable<HistoryImage> tmpImageList = new List<HistoryImage>();
            try {
                tmpImageList = EnumImages(_tmpDirPath, cancelToken);
            } catch (Exception e) {
                DebugLog.Error(this, e);
            }
            return tmpImageList;
        }

        /// <summary>
        /// 履歴画像を削除します。
        /// </summary>
        /// <param name="historyImage">履歴画像</param>
        public void RemoveHistoryImage(HistoryImage historyImage)
        {
            if (historyImage is null) {
                return;
            }
            // Removes the entry from the cache only; its files are deleted only through the
            // cache's removal callback.
            _lruCache.Remove(historyImage.Id);
        }

        public void RemoveOld(int removeCount)
        {
            // Clamped to the cache size. For example, removeCount 10 with 3 cached entries calls
            // RemoveLast 3 times, and zero or a negative count removes nothing.
            int size = Math.Min(removeCount, _lruCache.Count);
            for (int i = 0; i < size; i++) {
                _lruCache.RemoveLast();
            }
        }

        /// <summary>
        /// 履歴画像の画像サイズ、印刷設定属性を更新する。
        /// </summary>
        /// <param name="historyImage">履歴画像</param>
        public void UpdateHistoryImage(HistoryImage historyImage)
        {
            if (historyImage is null) {
                return;
            }

            // Loads the image's own saved settings, so the re-save below writes the same settings
            // into its new JSON.
            PrintSettingAttributes = CreateSettingAttributes(historyImage.JSONPath);
            // The stream is opened before the removal because removing the entry can delete the
            // image file.
            using (Stream stream = historyImage.LoadImage()) {
                RemoveHistoryImage(historyImage);
                // Saved again under a fresh timestamp name, so the entry gets a new id and goes
                // back into the cache.
                AddHistoryImage(stream);
                stream.Close();
            }
        }

        /// <summary>
        /// 印刷履歴キャッシュ変化時のイベントハンドラを登録します。
        /// </summary>
        public void AddListener(object view, Action<object> action)
        {
            _messaging.AddListener(view, action);
        }

        /// <summary>
        /// イベントハンドラを登録を解除します。
        /// </summary>
        public void RemoveListener(object view)
        {
            _messaging.RemoveListener(view);
        }

        /// <summary>
        /// 登録している全イベントハンドラに通知を送信します。
        /// </summary>
        public void NotifyAll(object arg = null)
        {
            // The filter accepts every listener, so all registered views receive arg.
            _messaging.Notify(arg, view => true);
        }
        // MARK: Private Method

        /// <summary>
        /// イメージを追加する。
        /// </summary>
        /// <param name="imageStream">イメージストリーム</param>
        /// <param name="destDirPath">格納先ディレクトリパス</param>
        private void AddImage(Stream imageStream, string destDirPath)
        {
            // A null stream is ignored without logging.
            if (imageStream is null) {
                return;
            }
            try {
                // Creates the destination directory on first use, so callers don't have to prepare
                // it.
                if (!FileEx.Exists(destDirPath)) {
                    FileEx.CreateDirectory(destDirPath);
                }

                var now = DateTime.UtcNow;
                string fileName = "";
                try {
                    // Formats UTC time as year, month, day, hour, minute, second and hundredths in
                    // 16 digits; if the current culture's formatting throws, the invariant culture
                    // is used instead.
                    fileName = now.ToString("yyyyMMddHHmmssff");
                } catch (Exception) {
                    fileName = now.ToString("yyyyMMddHHmmssff", CultureInfo.InvariantCulture);
                }
                // Base path without extension; the jpg and json paths are both built from it.
                string imageFilename = Path.Combine(destDirPath, fileName);
                // Each path passes through PathEx.UniquePath separately, and a file is written
                // only when that returns a non-empty path.
                string imagePath = PathEx.UniquePath(imageFilename + ".jpg");
                if (!string.IsNullOrEmpty(imagePath)) {
                    FileEx.CreateFile(imagePath, imageStream);
                }

                var jsonPath = PathEx.UniquePath(imageFilename + ".json");
                if (!string.IsNullOrEmpty(jsonPath)) {
                    // The saved settings are the current PrintSettingAttributes plus the printer
                    // type currently selected in the app's data model.
                    var attributes = new PrintAttributes(PrintSettingAttributes, App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType);
                    if (attributes != null) {
                        // Adjusted before serialization, so the JSON holds the adjusted value that
                        // CreateHistoryImage reads back.
                        attributes.AdjustOvercoatColorType();
                        JSonUtils.SerializeToFile(jsonPath, attributes);
                    }
                }

                // The id is the timestamp name without extension; building the object reads back
                // the JSON just written.
                var historyImage = CreateHistoryImage(fileName, imagePath, imageStream.Length, jsonPath);
                // Only history images enter the cache; reprint images stay on disk only.
                if (destDirPath == _historyDirPath) {
                    _lruCache.Add(historyImage.Id, historyImage);
                }
            } catch (Exception e) {
                DebugLog.Error(this, e);
                // Logged and rethrown, so the caller sees the failure, unlike ClearTmpImages and
                // RemoveCallback, which only log.
                throw;
            }
        }

        /// <summary>
        /// 履歴イメージオブジェクトを生成する。
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="imagePath">イメージパス</param>
        /// <param name="imageSize">イメージサイズ</param>
        /// <param name="jsonPath">JSONパス</param>
        /// <returns>履歴イメージ</returns>
        private HistoryImage CreateHistoryImage(string id, string imagePath, long imageSize, string jsonPath)
        {
            // Null when the JSON can't be deserialized; the dictionary lookups below then throw,
            // and EnumImages catches that per file.
            var attributes = CreateSettingAttributes(jsonPath);
            var history = new HistoryImage {
                Id = id,
                Path = imagePath,
                ImageSize = imageSize,
                JSONPath = jsonPath,
                PrintSettingAttributes = attributes,
            };
            history.OverCoartImagePath = GetOverCoartResourceName(attributes);
            history.CPOvercoatImageSize = OvercoatResource.GetCPOvercoatImageSize(attributes);

            // A separate HistoryImage with a fixed 100 by 100 size goes to the layout creator, so
            // the rectangles below come from that size and not from the real image.
            var image = new HistoryImage {
                Id = id,
                Path = imagePath,
                Width = 100,
                Height = 100,
            };

            // GetLayoutPage returns null on failure, and reading LayoutMap on null then throws a
            // NullReferenceException.
            var layoutPage = GetLayoutPage(attributes, image);
            history.DrawPaperClipRect = layoutPage.LayoutMap.PrintingRect;
            history.PaperSize = layoutPage.LayoutMap.PaperSize;
            history.DecorationRect = layoutPage.LayoutMap.DecorationClipRect;

            // Compares with the enum's name because CreateSettingAttributes stores values through
            // ToString. For landscape paper the printing rectangle and paper size are transposed:
            // for example, rect (10, 20, 300, 200) becomes (20, 10, 200, 300). DecorationRect is
            // kept as computed.
            if (history.PrintSettingAttributes[AttributeKey.PaperTypeLandscape] == PaperTypeLandscape.On.ToString()) {
                var rect = layoutPage.LayoutMap.PrintingRect;
                history.DrawPaperClipRect = new System.Drawing.RectangleF(rect.Y, rect.X, rect.Height, rect.Width);
                history.PaperSize = new SizeF(layoutPage.LayoutMap.PaperSize.Height, layoutPage.LayoutMap.PaperSize.Width);
            }

            return history;
        }

        /// <summary>
        /// LRUキャッシュ用の削除時のコールバック関数。
        /// </summary>
        /// <param name="historyImage">履歴画像</param>
        private void RemoveCallback(HistoryImage historyImage)
        {
            if (historyImage is null) {
                return;
            }

            try {
                // Each file is deleted only if it exists; errors are logged and not rethrown, so a
                // failed delete can leave files on disk.
                if (FileEx.Exists(historyImage.Path)) {
                    FileEx.DeleteFile(historyImage.Path);
                }

                if (FileEx.Exists(historyImage.JSONPath)) {
                    FileEx.DeleteFile(historyImage.JSONPath);
                }
            }
            catch (Exception e) {
                DebugLog.Error(this, e);
            }
        }

        /// <summary>
        /// ディレクトリ配下のイメージを列挙します。
        /// </summary>
        private IEnumerable<HistoryImage> EnumImages(string destDirPath, CancellationToken? token = null)
        {
            var imageList = new List<HistoryImage>();

            // A null token means the enumeration can't be cancelled.
            CancellationToken cancelToken = token ?? CancellationToken.None;

            // A missing directory gives an empty list, not an error.
            if (!FileEx.Exists(destDirPath)) {
                return imageList;
            }

            try {
                string[] extensions = { "jpg" };
                // Includes subdirectories and only jpg files, ordered by file name descending;
                // EnumHistoryImages reverses this to add the oldest first.
                var fileList = FileEx.EnumFilesInfo(destDirPath, SearchOption.AllDirectories, extensions, OrderBy.FileNameDesc);
                if (fileList is null) {
                    return imageList;
                }

                foreach (var file in fileList) {
                    // Checked once per file; cancellation throws OperationCanceledException, which
                    // the outer catch logs and rethrows.
                    cancelToken.ThrowIfCancellationRequested();
                    // The settings file is found by replacing .jpg with .json in the full path;
                    // images without that file are skipped.
                    var jsonPath = file.FullName.Replace(".jpg", ".json");
                    if (FileEx.Exists(jsonPath)) {
                        try {
                            // The id here is the name FileInfo reports. Per-file failures, such as
                            // unreadable settings or a layout that can't be built, are logged and
                            // that file is skipped.
                            var history = CreateHistoryImage(file.Name, file.FullName, file.Length, jsonPath);
                            imageList.Add(history);
                        } catch (Exception ex) {
                            DebugLog.Error(this, ex);
                        }
                    }
                }
            } catch (Exception e) {
                DebugLog.Error(this, e);
                throw;
            }

            return imageList;
        }

        /// <summary>
        /// JSONファイルパスより印刷設定属性辞書を生成します。
        /// </summary>
        /// <param name="JSONPath">JSONファイルパス</param>
        private Dictionary<AttributeKey, string> CreateSettingAttributes(string JSONPath) {
            // Returns null when deserialization gives null; otherwise every value is stored as the
            // property's ToString, so enum values appear by name.
            var printAttributes = JSonUtils.DeserializeFromFile<PrintAttributes>(JSONPath);
            if (printAttributes is null) {
                return null;
            }
            return new Dictionary<AttributeKey, string>() {
                {AttributeKey.BorderColor, printAttributes.BorderColor.ToString()},
                {AttributeKey.Borderless, printAttributes.Borderless.ToString()},
                {AttributeKey.FillDots, printAttributes.FillDots.ToString()},
                {AttributeKey.FittingMethod, printAttributes.FittingMethod.ToString()},
                {AttributeKey.LayoutOrientation, printAttributes.LayoutOrientation.ToString()},
                {AttributeKey.LayoutType, printAttributes.LayoutType.ToString()},
                {AttributeKey.PaperType, printAttributes.PaperType.ToString()},
                {AttributeKey.PaperTypeLandscape, printAttributes.PaperTypeLandscape.ToString()},
                {AttributeKey.BorderWidthType, printAttributes.BorderWidthType.ToString()},
                {AttributeKey.FilterType, printAttributes.FilterType.ToString()},
                {AttributeKey.FrameType, printAttributes.FrameType.ToString()},
                {AttributeKey.OvercoatType, printAttributes.OvercoatType.ToString()},
                {AttributeKey.DateType, printAttributes.DateType.ToString()},
                {AttributeKey.OvercoatColorType, printAttributes.OvercoatColorType.ToString()},
                {AttributeKey.PrintFinishType, printAttributes.PrintFinishType.ToString()},
                {AttributeKey.PrinterType, printAttributes.PrinterType.ToString()},
                {AttributeKey.AutoCorrectionOnPrinterSide, printAttributes.AutoCorrectionOnPrinterSide.ToString()},
            };
        }

        /// <summary>
        /// 印刷領域に対する装飾領域の比を計算します。
        /// </summary>
        /// <param name="attributes">印刷設定属性</param>
        /// <param name="image">印刷対象画像</param>
        /// <returns>印刷領域に対する装飾領域の比</returns>
        private (double ratioWidth, double ratioHeight) GetDecorationAreaRatio(Dictionary<AttributeKey, string> attributes, HistoryImage image)
        {
                // Stays (0, 0) when the decoration area is empty or building the layout fails.
                var ratio = (ratioWidth: (double)0, ratioHeight: (double)0);
            try {
                var layoutCreator = new LayoutCreator();
                // Enum.Parse throws for an unknown name, and the indexer throws for a missing key;
                // both are caught below.
                LayoutType layoutType = (LayoutType)Enum.Parse(typeof(LayoutType), attributes[AttributeKey.LayoutType]);
                PaperType paperType = (PaperType)Enum.Parse(typeof(PaperType), attributes[AttributeKey.PaperType]);
                layoutCreator.Initialize(layoutType, paperType, new List<IBaseImage> { image }, null);
                LayoutPage layoutPage = layoutCreator.CreateLayoutPage(0, attributes);

                RectangleF printingRect = layoutPage.LayoutMap.PrintingRect;
                RectangleF decorationRect = layoutPage.LayoutMap.DecorationClipRect;

                // Computes decoration size over printing size on each axis. For example, a 50 by
                // 30 decoration over a 100 by 60 printing area gives (0.5, 0.5).
                if (0 < decorationRect.Width && 0 < decorationRect.Height) {
                    ratio.ratioWidth = decorationRect.Width / printingRect.Width;
                    ratio.ratioHeight = decorationRect.Height / printingRect.Height;
                }
            }
            catch (Exception e) {
                DebugLog.Error(this, e);
            }

            return ratio;
        }

        /// <summary>
        /// クリッピング領域を取得します。
        /// </summary>
        /// <param name="attributes">印刷設定属性</param>
        /// <param name="image">印刷対象画像</param>
        /// <returns>クリッピング領域</returns>
        private Xamarin.Forms.Rectangle GetClippingRect(Dictionary<AttributeKey, string> attributes, HistoryImage image)
        {
            // Converts the layout's printing rectangle to a Xamarin.Forms rectangle without
            // changing its values.
            RectangleF printingRect = GetLayoutPage(attributes, image).LayoutMap.PrintingRect;
            return new Xamarin.Forms.Rectangle(printingRect.X, printingRect.Y, printingRect.Width, printingRect.Height);
        }

        /// <summary>
        /// レイアウト定義を取得する。
        /// </summary>
        /// <param name="attributes">印刷設定属性</param>
        /// <param name="image">印刷対象画像</param>
        /// <returns>レイアウト定義</returns>
        private LayoutPage GetLayoutPage(Dictionary<AttributeKey, string> attributes, HistoryImage image)
        {
            LayoutPage layoutPage = null;
            try {
                var layoutCreator = new LayoutCreator();
                // LayoutType and PaperType are parsed from their stored names; any failure here or
                // in CreateLayoutPage is logged and null is returned.
                LayoutType layoutType = (LayoutType)Enum.Parse(typeof(LayoutType), attributes[AttributeKey.LayoutType]);
                PaperType paperType = (PaperType)Enum.Parse(typeof(PaperType), attributes[AttributeKey.PaperType]);
                layoutCreator.Initialize(layoutType, paperType, new List<IBaseImage> { image }, null);

                // Asks for page index 0 of the one-image list.
                layoutPage = layoutCreator.CreateLayoutPage(0, attributes);
            } catch (Exception e) {
                DebugLog.Error(this, e);
            }
            return layoutPage;
        }

        /// <summary>
        /// CPソフトオーバーコートのリソースファイル名を取得する。
        /// </summary>
        /// <param name="attributes">印刷設定属性</param>
        /// <returns>オーバーコートのリソースファイル名</returns>
        private string GetOverCoartResourceName(Dictionary<AttributeKey, string> attributes)
        {
            string resourceName = null;

            // A missing key leaves its string null, which skips the resource lookup below.
            attributes.TryGetValue(AttributeKey.OvercoatType, out string ovcType);
            attributes.TryGetValue(AttributeKey.OvercoatColorType, out string ovcColType);

            if (ovcType != null && ovcColType != null) {
                // A failed parse leaves the enum's default value, which then goes through the
                // check below.
                Enum.TryParse(ovcType, out OvercoatType overcoatType);
                Enum.TryParse(ovcColType, out OvercoatColorType overcoatColorType);

                // オーバーコート設定 かつ OvercoatColorType.MATTE 指定時のみ
                if (overcoatType != OvercoatType.OFF && overcoatColorType == OvercoatColorType.MATTE) {
                    resourceName = OvercoatResource.GetOvercoatImageResource(false, overcoatType, overcoatColorType, attributes);
                }
            }
            return resourceName;
        }
    }
}
