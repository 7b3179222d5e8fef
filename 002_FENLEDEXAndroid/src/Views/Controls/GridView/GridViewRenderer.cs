/*
 * Xamarin.Forms Android renderer that hosts the shared GridView in a GridNativeView backed by
 * GridNativeViewAdapter. The native view and adapter are created once, when the first element
 * arrives. Depending on the exact runtime type of ItemsSource, the renderer subscribes to
 * PhotoSelectionService or PrintHistoryService, so that selection changes redraw cells. Changes to
 * ItemsSource, MinimumItemSize, Spacing or Padding, and changes of size or sort order, become
 * adapter refreshes or a recalculation of span count and spacing. Dispose removes the service
 * listener and disposes the adapter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Android.Content;
using FENLEDEX.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Photo;
using FENLEDEX.Models.PrintHistory;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static FENLEDEX.Views.Controls.GridView.GridView;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.GridView.GridView), typeof(FENLEDEX.Android.Views.Controls.GridView.GridViewRenderer))]

namespace FENLEDEX.Android.Views.Controls.GridView {
    using GridView = FENLEDEX.Views.Controls.GridView.GridView;

    public class GridViewRenderer : ViewRenderer<GridView, GridNativeView> {

        GridNativeViewAdapter? _adapter = null;

        private bool _disposed = false;

        public GridViewRenderer(Context context) : base(context) {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<GridView> e) {
            base.OnElementChanged(e);

            ExceptionUtils.Catch(
                exec: () => {
                    // Builds the native control only while none exists; later element changes skip
                    // this block.
                    if (Control == null && Element != null) {
                        _adapter = new GridNativeViewAdapter(Context!.ApplicationContext!, Element);
                        var control = new GridNativeView(Context!.ApplicationContext!);
                        control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
                        control.SetRendererSpace((int)Element.Spacing, (int)Element.Spacing, (int)Element.Padding);
                        control.SetAdapter(_adapter);
                        // With item animations off, NotifyItemChanged rebinds a cell in place
                        // without RecyclerView's default change animation.
                        control.SetItemAnimator(null);
                        var type = ((Element as GridView).ItemsSource)?.GetType();
                        // The type comparison is exact: only a runtime type of exactly
                        // ObservableCollection<IPhoto> or List<HistoryImage> gets a listener, and
                        // subclasses or other collections get none.
                        if (type == typeof(ObservableCollection<IPhoto>)) {
                            //PhotoSelection
                            PhotoSelectionService.Instance.AddListener(this, (arg) => {
                                // Adapter notifications are posted to the main thread, because
                                // RecyclerView must be updated on the UI thread whatever thread
                                // the service calls from.
                                Device.BeginInvokeOnMainThread(() => {
                                    // A list of changed photos refreshes only their own cells,
                                    // mapped to adapter positions by IndexOf, and skips photos not
                                    // in the source; any other argument refreshes the whole grid.
                                    if (arg is IEnumerable<IPhoto> items) {
                                        foreach (var item in items) {
                                            var index = IndexOf(item);
                                            if (index != -1)
                                                _adapter?.NotifyItemChanged(index);
                                        }
                                    }
                                    else {
                                        _adapter?.NotifyDataSetChanged();
                                    }
                                });
                            });
                        }
                        else if (type == typeof(List<HistoryImage>)) {
                            //PrintHistory
                            PrintHistoryService.Instance.AddListener(this, (arg) => {
                                Device.BeginInvokeOnMainThread(() => {
                                    _adapter?.NotifyDataSetChanged();
                                });
                            });
                        }
                        // Starts scrolled to the last adapter position (for example, 12 items
                        // scroll to position 11); an empty grid does not scroll.
                        if (Element.IsScrollToBottom) {
                            var cnt = _adapter!.ItemCount;
                            if (cnt > 0)
                                control.ScrollToPosition(cnt - 1);
                        }
                        // The adapter mirrors positions on every call, so a sort-order change
                        // needs only a full refresh.
                        Element.SortOrderChanged += GridView_SortOrderChanged;
                        SetNativeControl(control);
                    }
                }
            );
        }

        protected override void Dispose(bool disposing) {
            if (_disposed)
                return;
            if (disposing) {
                // The listener is removed with the same type test used when subscribing; the
                // adapter is disposed only on an explicit dispose, and the flag turns repeated
                // calls into no-ops.
                var type = ((Element as GridView).ItemsSource)?.GetType();
                if (type == typeof(ObservableCollection<IPhoto>)) {
                    //PhotoSelection
                    PhotoSelectionService.Instance.RemoveListener(this);
                }
                else if (type == typeof(List<HistoryImage>)) {
                    //PrintHistory
                    PrintHistoryService.Instance.RemoveListener(this);
                }

                if (_adapter != null) {
                    _adapter.Dispose();
                    _adapter = null;
                }
            }

            _disposed = true;
            base.Dispose(disposing);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnElementPropertyChanged(sender, e);
            ExceptionUtils.Catch(
                exec: () => {
                    if (Control == null || Element == null)
                        return;
                    if (e.PropertyName == ItemsView<Cell>.ItemsSourceProperty.PropertyName) {
                        // The posted refresh checks Control and Element again when it runs, since
                        // the renderer may have been torn down in the meantime.
                        Device.BeginInvokeOnMainThread(() => {
                            if (Control == null || Element == null)
                                return;
                            _adapter?.NotifyDataSetChanged();
                            if (Element.IsScrollToBottom) {
                                var cnt = _adapter!.ItemCount;
                                if (cnt > 0)
                                    Control?.ScrollToPosition(cnt - 1);
                            }
                        });
                    }
                    else if (e.PropertyName == MinimumItemSizeProperty.PropertyName) {
                        // The span count depends on the element's width, minimum item size and
                        // spacing, so it is recomputed whenever any of them changes, here and in
                        // OnSizeChanged.
                        Control?.SetRendererSpanCount(Context!, Element.Width, Element.MinimumItemSize, (int)Element.Spacing);
                        Invalidate();
                    }
                    else if (e.PropertyName == SpacingProperty.PropertyName || e.PropertyName == PaddingProperty.PropertyName) {
                        Control?.SetRendererSpace((int)Element.Spacing, (int)Element.Spacing, (int)Element.Padding);
                        Control?.SetRendererSpanCount(Context!, Element.Width, Element.MinimumItemSize, (int)Element.Spacing);
                        Invalidate();
                    }
                }
            );
        }

        /// <summary>
        /// Recomputes the span count from the Forms element's Width rather than the new pixel width
        /// w, and does so before calling the base method.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh) {
            ExceptionUtils.Catch(
                exec: () => {
                    if (Control != null && Element != null) {
                        DebugLog.Info(this, $"Element Width:{Element.Width}, MinimumItemSize:{Element.MinimumItemSize}, Spacing:{Element.Spacing}");
                        Control?.SetRendererSpanCount(Context!, Element.Width, Element.MinimumItemSize, (int)Element.Spacing);
                        Invalidate();
                    }
                }
            );
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        private void GridView_SortOrderChanged(object? sender, EventArgs e) {
            _adapter?.NotifyDataSetChanged();
        }

        /// <summary>
        /// Maps a photo's collection index to its adapter position, the inverse of GetItem's
        /// mirroring: with 5 items in descending order, index 1 becomes 3. Returns -1 when the
        /// source is not an ObservableCollection&lt;IPhoto&gt; or does not contain the photo.
        /// </summary>
        private int IndexOf(IPhoto photo) {
            var index = -1;
            if ((Element as GridView).ItemsSource is ObservableCollection<IPhoto> items) {
                index = items.IndexOf(photo);
                if (index >= 0) {
                    index = (Element as GridView).SortOrder == GridViewSortOrder.Descending ? (items.Count - 1) - index : index;
                }
            }
            return index;
        }
    }
}
