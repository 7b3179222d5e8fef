/*
 * Singleton that holds the photo selection state shared across screens and checks candidate photos
 * before they are accepted. Photos are first gathered in TempSelectedPhotos and are copied into
 * SelectedPhotos, or into SwappingPhoto when one is being replaced, only by ConfirmSelectedPhotos.
 * That method first downloads cloud photos that have no local path, then re-runs Check on every
 * cloud photo, drops those that fail, and sends the rejected list to registered listeners. Check
 * and MaxSelectableNum read the current printer type and SelectedLayoutCategory, so the layout
 * category must be set before photos are checked. A separate per-album count dictionary tracks how
 * many photos are selected from each album.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Library.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.AppInfo;
using static FENLEDEX.App;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Models.Photo
{
    public class PhotoSelectionService
    {
        #region Constant
        public const int MaxSelectableNumCP = 60;
        public const int MaxSelectableNumCPIdPhoto = 1; // IDフォトはこの数だけ指定
        public const int MaxSelectableNumQX10Single = 10;
        public const int MaxSelectableNumQX10Nup = 12;
        public const int MaxSelectableNumSwapping = 1;

        /// <summary>
        /// Size bounds applied by orientation in Check: the short side must be at least 64 pixels
        /// and the long side at most 35000.
        /// </summary>
        public const int MaxPhotoPixels = 35000;
        public const int MinPhotoPixels = 64;

        /// <summary>
        /// 読み込める限界サイズ値
        /// </summary>
        public const long LimitImageSizeFor1024 = 36000000;
        /// <summary>
        /// On iOS, Check compares these two limits with Width × Height. The 2048 limit applies when
        /// physical memory is at least PhysicalMemory2G, and the 1024 limit applies otherwise.
        /// </summary>
        public const long LimitImageSizeFor2048 = 100000000;
        public const long PhysicalMemory2G = 2000000000;

        /// <summary>
        /// Panorama ratio limit used by the panorama check in Check.
        /// </summary>
        private const int MaxAspect = 3;

        #endregion

        private static PhotoSelectionService _instance;
        private readonly MessagingManager<object, object> _messaging;

        public ObservableCollection<IPhoto> SelectedPhotos { get; set; }

        public IPhoto SwappingPhoto { get; set; }

        public ObservableCollection<IPhoto> TempSelectedPhotos { get; set; }

        public LayoutCategory SelectedLayoutCategory { get; set; }

        /// <summary>
        /// Example: with a swap in progress the result is 1 regardless of printer. A Qx10 printer
        /// returns 10 for QX10_SINGLE and 12 for QX10_NUP, and any other Qx10 category falls
        /// through to 60. Any other printer type returns 1 for CP_ID_PHOTO and 60 otherwise.
        /// </summary>
        public int MaxSelectableNum
        {
            get
            {
                if (SwappingPhoto != null) return MaxSelectableNumSwapping;

                if (ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == PrinterType.Qx10)
                {
                    if (SelectedLayoutCategory == LayoutCategory.QX10_SINGLE) return MaxSelectableNumQX10Single;

                    if (SelectedLayoutCategory == LayoutCategory.QX10_NUP) return MaxSelectableNumQX10Nup;
                }
                else // CP
                {

                    if (SelectedLayoutCategory == LayoutCategory.CP_ID_PHOTO) return MaxSelectableNumCPIdPhoto;

                }

                return MaxSelectableNumCP;
            }
        }

        #region PhotoCountInAlbumBySelected

        /// <summary>
        /// アルバムIDと選択済みの写真枚数Pair辞書
        /// </summary>
        private Dictionary<string, int> _photoCountInAlbum = new Dictionary<string, int>();

        /// <summary>
        /// 指定したアルバムIDの選択済み写真枚数辞書更新する(写真を選択直後、または、選択していた状態で選択画面を開いた時に更新)
        /// </summary>
        /// <param name="albumId"></param>
        /// <param name="photoCount"></param>
        public void UpdatePhotoCountInAlbumBySelected(string albumId, int photoCount)
        {
            // Null or empty album IDs are ignored. An existing entry is overwritten rather than
            // added to.
            if (!string.IsNullOrEmpty(albumId))
            {
                if (_photoCountInAlbum.ContainsKey(albumId))
                {
                    _photoCountInAlbum[albumId] = photoCount;
                }
                else
                {
                    _photoCountInAlbum.Add(albumId, photoCount);
                }
            }
        }

        /// <summary>
        /// 指定したアルバムIDの選択済み写真枚数辞書更新する(写真を選択解除直後)
        /// </summary>
        /// <param name="albumId"></param>
        /// <param name="photoCount"></param>
        public void UpdatePhotoCountInAlbumByDeSelected(string albumId, int photoCount)
        {
            // Only albums that already have an entry are updated. The entry is removed once no
            // photo in TempSelectedPhotos belongs to the album, whatever photoCount says.
            if (!string.IsNullOrEmpty(albumId) && _photoCountInAlbum.ContainsKey(albumId))
            {
                var existPhotoInAlbum = TempSelectedPhotos.Any(photo => photo.AlbumId == albumId);

                if (existPhotoInAlbum)
                {
                    _photoCountInAlbum[albumId] = photoCount;
                }
                else
                {
                    _photoCountInAlbum.Remove(albumId);
                }
            }
        }

        /// <summary>
        /// アルバムIDと選択済み写真枚数Pair辞書をクリアする
        /// </summary>
        public void ClearPhotoCountInAlbum()
        {
            _photoCountInAlbum.Clear();
        }

        /// <summary>
        /// 選択されたアルバムに所属する写真の選択済み枚数の最大値を返す
        /// </summary>
        public int MaxPhotoCountInSelectedAlbum
        {
            get
            {
                // Looks up the count for the album of each confirmed photo and returns the largest
                // one. Example: photos from album A (count 3) and album B (count 5) give 5. It
                // returns 0 when no selected photo has a recorded album.
                var maxPhotoCount = 0;

                var photoCountInAlbumList = new List<int>();

                foreach (var photo in SelectedPhotos)
                {
                    if (!string.IsNullOrEmpty(photo.AlbumId) && _photoCountInAlbum.ContainsKey(photo.AlbumId))
                    {
                        photoCountInAlbumList.Add(_photoCountInAlbum[photo.AlbumId]);
                    }
                }

                if (photoCountInAlbumList.Count != 0)
                {
                    maxPhotoCount = photoCountInAlbumList.Max();
                }

                return maxPhotoCount;
            }
        }

        #endregion

        private static object _instanceCreateLocker = new object();

        public static PhotoSelectionService Instance
        {
            get
            {
                lock (_instanceCreateLocker)
                {
                    if (_instance == null)
                    {
                        _instance = new PhotoSelectionService();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Private so that Instance is the only way to get the service. Both collections start
        /// empty and the layout category starts as NONE.
        /// </summary>
        private PhotoSelectionService()
        {
            SelectedPhotos = new ObservableCollection<IPhoto>();
            TempSelectedPhotos = new ObservableCollection<IPhoto>();
            SelectedLayoutCategory = LayoutCategory.NONE;
            _messaging = new MessagingManager<object, object>();
        }

        public void AddListener(object view, Action<object> action)
        {
            _messaging.AddListener(view, action);
        }

        public void RemoveListener(object view)
        {
            _messaging.RemoveListener(view);
        }

        public void NotifyAll(object arg)
        {
            // The predicate accepts every view, so each registered listener is called with arg.
            _messaging.Notify(arg, view => true);
        }

        public enum CheckResult
        {
            NoError = 0,
            MaxNumError,
            InvalidPhotoError,
            LimitSizeError
        }

        public bool IsSupportImageType(string mimeType)
        {
            var supportMimeTypes = new List<string>()
            {
                "image/jpeg",
                "image/png",
                "image/heif",
                "image/heic"
            };

            // Matching is an exact string comparison, so a differently cased MIME type or null
            // returns false.
            if (supportMimeTypes.Contains(mimeType))
            {
                return true;
            }

            return false;
        }
        
        public async Task<bool> IsEmptySize(IPhoto photo)
        {
            // Any exception thrown while reading Width or Height counts as an empty size.
            var checkResult = await Task.Run(() => { 
                            try
                            {
                                return photo.Width <= 0 || photo.Height <= 0;
                            }
                            catch
                            {
                                return true;
                            }
                        });

            return checkResult;
        }
        
        /// <summary>
        /// Returns the first failing rule in this order: pixel bounds, the iOS memory limit, the
        /// panorama ratio, then the selection count. Passing isSkipSizeCheck skips all but the
        /// count rule. Any exception becomes InvalidPhotoError.
        /// </summary>
        public async Task<CheckResult> Check(IPhoto photo, bool isSkipSizeCheck = false)
        {
            var checkResult = await Task.Run(() =>
            {
                try
                {
                    if (!isSkipSizeCheck)
                    {
                        // Example: 40000×3000 is landscape, so its width is compared with 35000
                        // and it fails. A square photo takes the portrait branch.
                        if (photo.Width > photo.Height)
                        {
                            if (photo.Height < MinPhotoPixels || photo.Width > MaxPhotoPixels)
                            {
                                return CheckResult.InvalidPhotoError;
                            }
                        }
                        else
                        {
                            if (photo.Width < MinPhotoPixels || photo.Height > MaxPhotoPixels)
                            {
                                return CheckResult.InvalidPhotoError;
                            }
                        }
                        
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            var GetPhysicalMemorySize = DependencyService.Get<IAppInfo>().GetPhysicalMemorySize();
                            long limitSize = 0;

                            if (GetPhysicalMemorySize >= PhysicalMemory2G)
                            {
                                limitSize = LimitImageSizeFor2048;
                            }
                            else
                            {
                                limitSize = LimitImageSizeFor1024;
                            }

                            // Both sides are at most 35000 at this point, so the int product is at
                            // most 1,225,000,000 and does not overflow. Example: 8000×6000 =
                            // 48,000,000 fails on a device below PhysicalMemory2G but passes on
                            // one at or above it.
                            if (limitSize < photo.Height * photo.Width)
                            {
                                return CheckResult.LimitSizeError;
                            }
                        }

                        // CP or CP&QX
                        if (ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == PrinterType.Cp || ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == PrinterType.CpAndQx10)
                        {
                            if (SelectedLayoutCategory == LayoutCategory.CP_PANO_SINGLE)
                            {
                                // Example with MaxAspect 3: 3100×1000 fails because 3100 > 3000,
                                // and 1000×2900 passes.
                                if (photo.Width > (MaxAspect * photo.Height) || (MaxAspect * photo.Width) < photo.Height)
                                {
                                    return CheckResult.InvalidPhotoError;
                                }
                            }
                        }
                    }

                    // A photo whose Id is already in TempSelectedPhotos passes even when the limit
                    // is reached, so re-checking an already chosen photo does not report
                    // MaxNumError.
                    if (TempSelectedPhotos.Count >= MaxSelectableNum)
                    {
                        if (!TempSelectedPhotos.Any(i => i.Id == photo.Id))
                        {
                            return CheckResult.MaxNumError;
                        }
                    }

                    return CheckResult.NoError;
                }
                catch
                {
                    return CheckResult.InvalidPhotoError;
                }
            }).ConfigureAwait(false);

            return checkResult;
        }

        public async Task<bool> ConfirmSelectedPhotos(CancellationToken cancelToken)
        {
            // Works on a copy so that removals do not touch TempSelectedPhotos until the final
            // assignment.
            var tmpOutdatedPhotos     = TempSelectedPhotos?.ToList();
            var unConfirmedPhotos     = new List<IPhoto>();
            // Cloud photos are those whose LocationId differs from the local storage ID. Only
            // these are downloaded and re-checked, and local photos are kept as they are.
            var cloudPhotos           = tmpOutdatedPhotos?.Where(i => i?.LocationId != StorageMediaStatus.StorageMediaLocalId).ToList();
            var blockedImportedPhotos = cloudPhotos?.Where(photo => string.IsNullOrEmpty(photo?.Path)).ToList();
            if (blockedImportedPhotos.Any())
            {
                foreach (var photo in blockedImportedPhotos)
                {
                    // Checked before each download, so cancelling stops between downloads with
                    // OperationCanceledException and leaves the selection unchanged.
                    cancelToken.ThrowIfCancellationRequested();
                    await DownloadCloudPhoto(photo);
                }
            }

            cancelToken.ThrowIfCancellationRequested();

            foreach (var photo in cloudPhotos)
            {
                
                // TempSelectedPhotos still holds the old selection here, so each checked photo's
                // Id is present and the count rule passes for it.
                var result = await PhotoSelectionService.Instance.Check(photo);
                if (result != CheckResult.NoError)
                {
                    tmpOutdatedPhotos?.RemoveAll(i => i?.Id == photo?.Id);
                    unConfirmedPhotos.Add(photo);
                }
            }

            // New collections are assigned instead of changing the old ones, so code holding a
            // previous instance keeps its old contents.
            TempSelectedPhotos = new ObservableCollection<IPhoto>(tmpOutdatedPhotos);
            // During a swap SelectedPhotos is left unchanged, and only the first surviving photo
            // becomes the swapping photo.
            if (PhotoSelectionService.Instance.SwappingPhoto != null)
            {
                // Keeps the current swapping photo when no photo survived.
                SwappingPhoto = tmpOutdatedPhotos.FirstOrDefault() ?? SwappingPhoto;
            }
            else
            {
                SelectedPhotos = new ObservableCollection<IPhoto>(tmpOutdatedPhotos);
            }

            // Listeners always get the rejected list, even when it is empty.
            NotifyAll(unConfirmedPhotos);

            return unConfirmedPhotos.Any();
        }

       
        public async Task DownloadCloudPhoto(IPhoto photo)
        {
            // Runs the download on a worker thread. Exceptions from DownloadFullImage are rethrown
            // and reach the caller when it awaits this task.
            await Task.Run(() =>
                {
                    try
                    {
                        var cp          = new CloudPhotoProvider();
                        cp?.DownloadFullImage(photo);
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                    }
                }); // run
        }
    }
}
