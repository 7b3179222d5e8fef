using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Photo;

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// The pages of the layout preview (one LayoutPreviewItem each), the page shown and the
    /// photo frames (ImageForm) of all pages.
    /// </summary>
    public class LayoutPreviewPageList : BindableBase
    {
        /// <summary>
        /// Raised when the selected decoration of a page changes.
        /// </summary>
        public event EventHandler ChangeSelectDecorationItemEvent;

        private ObservableCollection<LayoutPreviewItem> _items;
        public ObservableCollection<LayoutPreviewItem> Items
        {
            get => _items;
            set
            {
                if (_items != null)
                {
                    _items.CollectionChanged -= OnItemsChanged;
                    foreach (var item in _items)
                    {
                        item.ChangeSelectDecorationItemEvent -= OnChangeSelectDecorationItem;
                    }
                }
                SetProperty(ref _items, value);
                if (_items != null)
                {
                    _items.CollectionChanged += OnItemsChanged;
                    foreach (var item in _items)
                    {
                        item.ChangeSelectDecorationItemEvent += OnChangeSelectDecorationItem;
                    }
                }
            }
        }

        private int _currentPageIndex;
        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            set
            {
                if (SetProperty(ref _currentPageIndex, value))
                {
                    RaisePropertyChanged(nameof(CurrentLayoutPreview));
                }
            }
        }

        /// <summary>
        /// The page shown (null when there is none at CurrentPageIndex).
        /// </summary>
        public LayoutPreviewItem CurrentLayoutPreview =>
            (Items != null && 0 <= CurrentPageIndex && CurrentPageIndex < Items.Count) ? Items[CurrentPageIndex] : null;

        public ILayerModel SelectedDecorationItem => CurrentLayoutPreview?.SelectedDecorationItem;

        public int ItemCount => Items?.Count ?? 0;

        /// <summary>
        /// Set when the whole layout is made again (not only the preview items).
        /// </summary>
        public bool IsFullReset { get; private set; }

        public bool IsFullScreen { get; private set; }

        public static bool NullOrEmpty(LayoutPreviewPageList list)
        {
            return list?.Items == null || list.Items.Count == 0;
        }

        public void ChangeFullResetFlg(bool isFullReset)
        {
            IsFullReset = isFullReset;
        }

        /// <summary>
        /// One flag per page (a missing flag is false).
        /// </summary>
        public void ChangeIsMarkerFlags(bool[] flags)
        {
            if (Items == null)
            {
                return;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].IsMarker = flags != null && i < flags.Length && flags[i];
            }
        }

        public void SetFullScreen(bool isFullScreen)
        {
            IsFullScreen = isFullScreen;
        }

        #region Pages

        public void Clear()
        {
            ClearAllPage();
            CurrentPageIndex = 0;
        }

        /// <summary>
        /// Removes every page with its decorations; the pages are made again from the layout.
        /// </summary>
        public void ClearAllPage()
        {
            if (Items == null)
            {
                return;
            }
            foreach (var item in Items.ToList())
            {
                item.Dispose();
            }
            Items.Clear();
        }

        public void RemovePage(LayoutPreviewItem item)
        {
            if (item == null || Items == null || !Items.Contains(item))
            {
                return;
            }
            Items.Remove(item);
            item.Dispose();
            if (CurrentPageIndex >= Items.Count)
            {
                CurrentPageIndex = Math.Max(0, Items.Count - 1);
            }
            RaisePropertyChanged(nameof(CurrentLayoutPreview));
        }

        /// <summary>
        /// Clears the selection of the decorations of one page (or of every page) and keeps the
        /// layout.
        /// </summary>
        public void ResetPreviewItem(LayoutPreviewItem item = null)
        {
            foreach (var page in item != null ? new[] { item } : (IEnumerable<LayoutPreviewItem>)Items ?? Enumerable.Empty<LayoutPreviewItem>())
            {
                page.SelectedDecorationItem = null;
                foreach (var decoration in page.DecorationItems.OfType<Decoration.DecorationItem>())
                {
                    decoration.IsSelect = false;
                }
            }
        }

        /// <summary>
        /// Places the decoration area of the page: the paper laid out into the preview size
        /// (RenderOption.PageLimitSize) with its aspect ratio kept.
        /// </summary>
        public void SetPreviewAreaInfo(LayoutPreviewItem item, LayoutMap layoutMap, RenderOption renderOption)
        {
            if (item == null || layoutMap == null || renderOption == null)
            {
                return;
            }
            var paper = layoutMap.PaperSize;
            var limit = renderOption.PageLimitSize;
            if (paper.Width <= 0 || paper.Height <= 0)
            {
                return;
            }

            // no limit: the renderer draws the page at its own size
            double scale = limit.IsEmpty ? 1 : Math.Min(limit.Width / paper.Width, limit.Height / paper.Height);
            item.ShadowWidth = paper.Width * scale;
            item.ShadowHeight = paper.Height * scale;
            item.DecorationAreaWidth = (float)item.ShadowWidth;
            item.DecorationAreaHeight = (float)item.ShadowHeight;
            item.DecorationAreaTranslationX = 0;
            item.DecorationAreaTranslationY = 0;
            item.DisplayScale = 1.0;
            // the paint layer covers the decoration area; printed at the paper's size
            var paint = item.GetPaintItem();
            if (paint != null)
            {
                paint.InitSizeFromOriginalSize(0, 0, paper.Width, paper.Height, (float)scale);
                paint.MaxCanvasWidth = paint.ContentsWidth;
                paint.MaxCanvasHeight = paint.ContentsHeight;
            }
            // one photo slot over each section of the page (Index: the section's ImageIndex); the views are centred,
            // so the shift runs from the paper's centre. Slots are kept across layouts, so the selection stays.
            var photos = item.DecorationItems.OfType<LayoutPhotoItem>().ToList();
            var sections = layoutMap.ImageSections ?? new LayoutImageSection[0];
            for (var i = 0; i < sections.Count; i++)
            {
                var photo = i < photos.Count ? photos[i] : new LayoutPhotoItem { RemovePhotoCommand = item.RemovePhotoCommand };
                var rect = sections[i].ClipRect;
                photo.Index = sections[i].ImageIndex;
                photo.LayoutPage = item.LayoutPage;
                photo.InitSizeFromOriginalSize(rect.X + rect.Width / 2 - paper.Width / 2, rect.Y + rect.Height / 2 - paper.Height / 2, rect.Width, rect.Height, (float)scale);
                if (i >= photos.Count)
                {
                    item.AddItem(photo);
                }
            }
            foreach (var extra in photos.Skip(sections.Count))
            {
                item.DecorationItems.Remove(extra);
            }
        }

        /// <summary>
        /// The page takes the print settings in use (the settings apply to every page): they are
        /// kept in PagePrintSettings, and printSettings stays as it is, so a setting just changed
        /// is never turned back.
        /// </summary>
        public void LoadPrintSettingForPage(int index, ref PrintSettings printSettings)
        {
            if (printSettings == null || Items == null || index < 0 || index >= Items.Count)
            {
                return;
            }
            var item = Items[index];
            item.PagePrintSettings.Clear();
            foreach (var attribute in printSettings.Attributes)
            {
                item.PagePrintSettings[attribute.Key] = attribute.Value;
            }
        }

        public bool HasBlankAllPage()
        {
            return Items?.Any(item => item.LayoutPage?.HasBlank() ?? false) ?? false;
        }

        /// <summary>
        /// Whether a page holds a QR code of the size that goes beyond the paper.
        /// </summary>
        public bool HasOverPaperQrCodeItem()
        {
            return Items?.Any(item => item.GetQrCodeItem()?.SelectQrCodeSize == QrCodeSize.Oversize) ?? false;
        }

        #endregion

        #region Photo frames (ImageForm)

        /// <summary>
        /// Photo frames of all pages, page by page.
        /// </summary>
        public List<ImageForm> GetImageForms()
        {
            return Items?.Where(item => item.LayoutPage?.ImageForms != null)
                         .SelectMany(item => item.LayoutPage.ImageForms)
                         .ToList() ?? new List<ImageForm>();
        }

        public List<ImageForm> GetImageFormsFromId(string id)
        {
            return GetImageForms().Where(form => form.BaseImage?.Id == id).ToList();
        }

        /// <summary>
        /// The photo frame at index in GetImageForms (null out of range).
        /// </summary>
        public ImageForm GetLayoutPreviewItemImageform(int index)
        {
            var forms = GetImageForms();
            return (0 <= index && index < forms.Count) ? forms[index] : null;
        }

        /// <summary>
        /// Picture of an empty photo frame.
        /// </summary>
        public IBaseImage GetEmptyPhotoTemplate()
        {
            return new TmpPhoto();
        }

        /// <summary>
        /// Frames of the new layout keep whether the frame at the same place was in use.
        /// </summary>
        public void InheritingValidState(List<ImageForm> previousForms)
        {
            if (previousForms == null)
            {
                return;
            }
            var forms = GetImageForms();
            for (int i = 0; i < forms.Count && i < previousForms.Count; i++)
            {
                if (previousForms[i] != null && forms[i] != null)
                {
                    forms[i].IsValid = previousForms[i].IsValid;
                }
            }
        }

        public void ResetImageFormsTrimming()
        {
            foreach (var item in Items ?? Enumerable.Empty<LayoutPreviewItem>())
            {
                item.LayoutPage?.ResetImageFormsMatrix();
            }
        }

        public void ResetImageFormsColorAdjust()
        {
            foreach (var item in Items ?? Enumerable.Empty<LayoutPreviewItem>())
            {
                item.LayoutPage?.ResetImageFormsColorAdjust();
            }
        }

        /// <summary>
        /// The photos of the new page at position keep the colour adjustment of the same photo
        /// at the same place of the page shown so far.
        /// </summary>
        public void ReflectImageFormToTargetPageFromPageIndex(int position, LayoutPage targetPage)
        {
            if (targetPage?.ImageForms == null || Items == null || position < 0 || position >= Items.Count)
            {
                return;
            }
            var sourceForms = Items[position].LayoutPage?.ImageForms;
            if (sourceForms == null)
            {
                return;
            }
            for (int i = 0; i < targetPage.ImageForms.Count && i < sourceForms.Count; i++)
            {
                var source = sourceForms[i];
                var target = targetPage.ImageForms[i];
                if (source?.BaseImage != null && target?.BaseImage != null && source.BaseImage.Id == target.BaseImage.Id)
                {
                    target.ColorAdjustSettings = source.ColorAdjustSettings;
                }
            }
        }

        /// <summary>
        /// The photos of the new page keep the colour adjustment of the same photo (same id) on
        /// any page.
        /// </summary>
        public void ReflectImageFormToTargetPageFromSameId(LayoutPage targetPage)
        {
            if (targetPage?.ImageForms == null)
            {
                return;
            }
            var sourceForms = GetImageForms();
            foreach (var target in targetPage.ImageForms)
            {
                var source = sourceForms.FirstOrDefault(form => form?.BaseImage != null && form.BaseImage.Id == target?.BaseImage?.Id);
                if (source != null)
                {
                    target.ColorAdjustSettings = source.ColorAdjustSettings;
                }
            }
        }

        /// <summary>
        /// The photos of the new page keep the colour adjustment, the trimming and the in-use
        /// state of the same photo on the page shown so far at position.
        /// </summary>
        public void ReflectImageFormToTargetPageTakeOverLayout(int position, LayoutPage targetPage)
        {
            if (targetPage?.ImageForms == null || Items == null || position < 0 || position >= Items.Count)
            {
                return;
            }
            var sourceForms = Items[position].LayoutPage?.ImageForms;
            if (sourceForms == null)
            {
                return;
            }
            foreach (var target in targetPage.ImageForms)
            {
                var source = sourceForms.FirstOrDefault(form => form?.BaseImage != null && form.BaseImage.Id == target?.BaseImage?.Id);
                if (source != null)
                {
                    target.ColorAdjustSettings = source.ColorAdjustSettings;
                    target.TrimmingMatrix = source.TrimmingMatrix;
                    target.Matrix = source.Matrix;
                    target.IsValid = source.IsValid;
                }
            }
        }

        #endregion

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.OldItems?.OfType<LayoutPreviewItem>() ?? Enumerable.Empty<LayoutPreviewItem>())
            {
                item.ChangeSelectDecorationItemEvent -= OnChangeSelectDecorationItem;
            }
            foreach (var item in e.NewItems?.OfType<LayoutPreviewItem>() ?? Enumerable.Empty<LayoutPreviewItem>())
            {
                item.ChangeSelectDecorationItemEvent += OnChangeSelectDecorationItem;
            }
            RaisePropertyChanged(nameof(ItemCount));
            RaisePropertyChanged(nameof(CurrentLayoutPreview));
        }

        private void OnChangeSelectDecorationItem(object sender, EventArgs e)
        {
            ChangeSelectDecorationItemEvent?.Invoke(sender, e);
        }
    }
}
