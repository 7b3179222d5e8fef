/*
 * Feeds a shared GridView's ItemsSource to an Android RecyclerView, with one GridNativeCellLayout
 * per cell. ItemCount and GetItem read the source live on every call, and when SortOrder is not
 * Ascending the adapter position is mirrored, so the last source item is shown first. Binding
 * resets the recycled cell, starts an FFImageLoading thumbnail load chosen by item type (Photo or
 * HistoryImage), and marks the cell checked from the matching selection service. Taps, long
 * presses and the zoom button route through GridHolder back to GridView events. Because nothing is
 * cached, a change of source or sort order needs only NotifyDataSetChanged, as GridViewRenderer
 * does.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using FFImageLoading;
using FFImageLoading.Work;
using FENLEDEX.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Photo;
using FENLEDEX.Models.PrintHistory;
using static FENLEDEX.Views.Controls.GridView.GridView;

namespace FENLEDEX.Android.Views.Controls.GridView {
    using GridView = FENLEDEX.Views.Controls.GridView.GridView;
    using Photo = FENLEDEX.Android.Models.Photo.Photo;

    public class GridNativeViewAdapter : RecyclerView.Adapter {
        /// <summary>
        /// Adapts a C# delegate to Android's Java click interface; deriving from Java.Lang.Object
        /// lets it be passed to SetOnClickListener.
        /// </summary>
        private class OnClickListener : Java.Lang.Object, global::Android.Views.View.IOnClickListener {
            private readonly Action<View> _clickDelegate;

            public OnClickListener(Action<View> clickDelegate) : base() {
                _clickDelegate = clickDelegate;
            }

            public void OnClick(View view) {
                _clickDelegate?.Invoke(view);
            }
        }

        private class OnLongClickListener : Java.Lang.Object, global::Android.Views.View.IOnLongClickListener {
            private readonly Action<View> _longClickDelegate;

            public OnLongClickListener(Action<View> longClickDelegate) : base() {
                _longClickDelegate = longClickDelegate;
            }

            /// <summary>
            /// Returning true marks the long press as consumed, so Android does not also deliver a
            /// click for the same touch.
            /// </summary>
            public bool OnLongClick(View view) {
                _longClickDelegate?.Invoke(view);
                return true;
            }
        }

        /// <summary>
        /// Passes BindingAdapterPosition as read at event time, not bind time, so a recycled or
        /// moved holder reports its current position; a holder no longer bound reports -1, which
        /// GetItem rejects, so no event is raised.
        /// </summary>
        private class GridHolder : RecyclerView.ViewHolder {
            private readonly Action<View, int> _clickDelegate;
            private readonly Action<View, int> _longClickDelegate;

            public GridHolder(View itemView, Action<View, int> clickDelegate, Action<View, int> longClickDelegate) : base(itemView) {
                _clickDelegate = clickDelegate;
                _longClickDelegate = longClickDelegate;
                itemView?.SetOnClickListener(new OnClickListener(OnClick));
                itemView?.SetOnLongClickListener(new OnLongClickListener(OnLongClick));
            }

            private void OnClick(View view) {
                _clickDelegate?.Invoke(view, BindingAdapterPosition);
            }
            private void OnLongClick(View view) {
                _longClickDelegate?.Invoke(view, BindingAdapterPosition);
            }
        }

        /// <summary>
        /// The application context is used to build every cell, and the shared GridView supplies
        /// ItemsSource, SortOrder and Aspect; both are set once in the constructor.
        /// </summary>
        private Context? _appContext = null;
        private GridView? _element = null;

        private bool _disposed = false;

        /// <summary>
        /// Counts through the non-generic ICollection, so a null source, or one that does not
        /// implement ICollection, gives 0 items and an empty grid.
        /// </summary>
        public override int ItemCount => (_element?.ItemsSource as ICollection)?.Count ?? 0;

        public GridNativeViewAdapter(Context appContext, GridView element) : base() {
            _appContext = appContext;
            _element = element;
        }

        /// <summary>
        /// Every cell is the same GridNativeCellLayout whatever the viewType; its content is filled
        /// in later by OnBindViewHolder.
        /// </summary>
        public override RecyclerView.ViewHolder? OnCreateViewHolder(ViewGroup parent, int viewType) {
            return ExceptionUtils.Catch<RecyclerView.ViewHolder?>(
                exec: () => {
                    var layer = new GridNativeCellLayout(_appContext!);
                    return new GridHolder(layer, ItemSelected, ItemLongPressed);
                }
            );
        }

        /// <summary>
        /// An out-of-range position returns before anything is touched; otherwise the cell is
        /// hidden and every per-item state (image, aspect, check mark, zoom button, label) is reset
        /// before the new item is applied, so nothing from the item the recycled holder showed
        /// before leaks through.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) {
            ExceptionUtils.Catch(
                exec: () => {
                    var item = GetItem(position);
                    if (item == null)
                        return;
                    holder.ItemView.Visibility = ViewStates.Invisible;
                    var layer = (holder as GridHolder)?.ItemView as GridNativeCellLayout;
                    if (layer.AImageView != null) {
                        Debug.WriteLine($"NativeView:{position} {item.Id}/{(item as IPhoto)?.LocationId}");
                        // The previous drawable is detached now and disposed when this block ends,
                        // after the new load has been started.
                        using var oldDrawable = layer.AImageView.Drawable;
                        layer.AImageView.SetImageDrawable(null);
                        layer.Aspect = _element!.Aspect;
                        layer.Checked = false;
                        layer.ZoomVisibility = false;
                        layer.LabelText = null;
                        var isPrintRequested = false;
                        if (item is Photo photo) {
                            isPrintRequested = UpdateViewFromPhoto(layer.AImageView, photo);
                            // Directory entries show their name as a label and no zoom button;
                            // other photos get a zoom button tagged with this adapter position,
                            // which ZoomButtonPrssed receives and mirrors for the sort order.
                            if (photo.MimeType == "text/directory") {
                                layer.LabelText = photo.Name ?? string.Empty;
                                layer.ZoomVisibility = false;
                            }
                            else {
                                layer.ZoomVisibility = true;
                                layer.ZoomBtnTag = position;
                                layer.ZoomAction = ZoomButtonPrssed;
                            }
                        }
                        else if (item is HistoryImage historyImage) {
                            isPrintRequested = UpdateViewFromHistory(layer.AImageView, historyImage);
                            layer.ZoomVisibility = false;
                        }
                        // The check mark comes from the selection lookups in the two Update
                        // methods; an item that is neither a Photo nor a HistoryImage stays
                        // unchecked and gets no image.
                        layer.Checked = isPrintRequested;
                    }
                    holder.ItemView.Visibility = ViewStates.Visible;
                    // The appearing event receives the adapter position as is, while the
                    // selection, long-press and zoom events receive the sort-adjusted index.
                    _element?.InvokeItemAppearingEvent(this, item, position);
                }
            );
        }

        /// <summary>
        /// The flag makes a second Dispose call return without reaching the base class.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (_disposed)
                return;

            _disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The item is fetched by adapter position, because GetItem mirrors on its own, while the
        /// event gets the mirrored source index. For example, with 5 items in descending order,
        /// position 0 shows source item 4 and reports index 4.
        /// </summary>
        private void ItemSelected(View view, int position) {
            var reversedPosition = _element!.SortOrder == GridViewSortOrder.Ascending ? position : ItemCount - (position + 1);
            var item = GetItem(position);
            if (item != null) {
                _element?.InvokeItemSelectedEvent(this, item, reversedPosition);
            }
        }
        private void ItemLongPressed(View view, int position) {
            var reversedPosition = _element!.SortOrder == GridViewSortOrder.Ascending ? position : ItemCount - (position + 1);
            var item = GetItem(position);
            if (item != null)
                _element?.InvokeItemLongPressedEvent(this, item, reversedPosition);
        }
        /// <summary>
        /// Invoked by the cell's zoom button with the position tagged in OnBindViewHolder; handles
        /// it the same way as ItemSelected.
        /// </summary>
        private void ZoomButtonPrssed(int position) {
            var reversedPosition = _element!.SortOrder == GridViewSortOrder.Ascending ? position : ItemCount - (position + 1);
            var item = GetItem(position);
            if (item != null)
                _element?.InvokeItemButtonTappedEvent(this, item, reversedPosition);
        }

        /// <summary>
        /// Returns null for positions outside 0..ItemCount-1, then maps the adapter position to a
        /// source index: ascending keeps it, otherwise the index is ItemCount - position - 1 (for
        /// example, ItemCount 5 and position 1 give 3). The source is enumerated again on each
        /// call, and each element read is cast to IBaseImage.
        /// </summary>
        private FENLEDEX.Library.Common.IBaseImage? GetItem(int position) {
            if (position < 0 || ItemCount <= position)
                return null;
            var reversedPosition = _element!.SortOrder == GridViewSortOrder.Ascending ? position : ItemCount - (position + 1);
            var items = _element?.ItemsSource?.Cast<FENLEDEX.Library.Common.IBaseImage>();
            return items?.ElementAt(reversedPosition);
        }

        /// <summary>
        /// Starts an asynchronous thumbnail load into imageView and returns at once whether the
        /// photo is in the temporary selection. A failure thrown by LoadThumbnail, one reported by
        /// FFImageLoading, or one caught around the whole setup is logged and sets Width and Height
        /// to -1.
        /// </summary>
        private bool UpdateViewFromPhoto(FFImageLoading.Views.ImageViewAsync imageView, Photo photo) {
            return ExceptionUtils.Catch<bool>(
                exec: () => {
                    // Photos whose LocationId is "Local" stream their thumbnail from LoadThumbnail
                    // on a worker thread, passing FFImageLoading's cancellation token along, with
                    // up to 3 retries 300 ms apart and an error placeholder; any other LocationId
                    // takes the URL branch.
                    if (photo.LocationId == "Local") {
                        var cacheKey = FFImageUtils.MakeImageCacheKey("PhotoThumbnail", photo);
                        ImageService.Instance.LoadStream(token => {
                            var asyncTask = Task.Run(() => {
                                Stream? loadStream = null;
                                // An exception here is caught and returned as a null stream, so it
                                // is never thrown out of the task.
                                try { loadStream = photo.LoadThumbnail(token); }
                                catch (Exception ex) {
                                    DebugLog.Error(this, ex);
                                    photo.Width = -1;
                                    photo.Height = -1;
                                }
                                return loadStream;
                            });
                            asyncTask.ConfigureAwait(false);
                            return asyncTask;
                        })
                            .Retry(3, 300)
                            .ErrorPlaceholder("ic_common_tmb_loaderror.png", ImageSource.CompiledResource)
                            .Error(e => {
                                DebugLog.Error(this, e);
                                photo.Width = -1;
                                photo.Height = -1;
                            })
                            .CacheKey(cacheKey)
                            .Into(imageView);
                    }
                    else {
                        var cacheKey = FFImageUtils.MakeCloudImageCacheKey("PhotoThumbnail", photo);
                        // Remote folders show a fixed folder icon. Remote files load ThumbnailURL
                        // with up to 3 retries 1 s apart and loading and error placeholders,
                        // decoded down to 200 px wide with the height kept in proportion and no
                        // upscaling.
                        if (photo.MimeType == "text/directory") {
                            ImageService.Instance.LoadCompiledResource("ic_selectphoto_folder_nml").Into(imageView);
                        }
                        else {
                            ImageService.Instance.LoadUrl(photo.ThumbnailURL)
                                .Retry(3, 1000)
                                .LoadingPlaceholder("ic_common_tmb_loading.gif", ImageSource.CompiledResource)
                                .ErrorPlaceholder("ic_common_tmb_loaderror.png", ImageSource.CompiledResource)
                                .Error(e => {
                                    DebugLog.Error(this, e);
                                    photo.Width = -1;
                                    photo.Height = -1;
                                })
                                .CacheKey(cacheKey)
                                .DownSample(200, 0, false)
                                .Into(imageView);
                        }
                    }
                    // Selection is matched by Id, so a different Photo instance with the same Id
                    // also shows as checked.
                    return PhotoSelectionService.Instance.TempSelectedPhotos.Any(i => i.Id == photo.Id);
                },
                handler: (t, e) => {
                    DebugLog.Error(this, e);
                    photo.Width = -1;
                    photo.Height = -1;
                }
            );
        }

        /// <summary>
        /// Same flow for print-history items: the preview stream is read on a worker thread, there
        /// is no loading or error placeholder, the image is down-sampled to 200 px wide, and the
        /// check mark comes from PrintHistoryService's SelectedIds.
        /// </summary>
        private bool UpdateViewFromHistory(FFImageLoading.Views.ImageViewAsync imageView, HistoryImage history) {
            return ExceptionUtils.Catch<bool>(
                exec: () => {
                    var cacheKey = FFImageUtils.MakeImageCacheKey("HistoryThumbnail", history);
                    ImageService.Instance.LoadStream(token => {
                        var asyncTask = Task.Run(() => {
                            Stream? loadStream = null;
                            try {
                                loadStream = history.LoadPreviewImage();
                            }
                            catch (Exception ex) {
                                DebugLog.Error(this, ex);
                                history.Width = -1;
                                history.Height = -1;
                            }
                            return loadStream;
                        });
                        asyncTask.ConfigureAwait(false);
                        return asyncTask;
                    })
                        .Retry(3, 300)
                        .Error(e => {
                            DebugLog.Error(this, e);
                            history.Width = -1;
                            history.Height = -1;
                        })
                        .CacheKey(cacheKey)
                        .DownSample(200, 0, false)
                        .Into(imageView);
                    return PrintHistoryService.Instance.SelectedIds.Contains(history.Id);
                },
                handler: (t, e) => {
                    DebugLog.Error(this, e);
                    history.Width = -1;
                    history.Height = -1;
                }
            );
        }
    }
}
