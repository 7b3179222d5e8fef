/*
 * Holds one page of the layout preview and the decorations on it. DecorationItems is kept ordered
 * by LayerLevel: higher levels come first and lower levels later. AddItem, BringToFront and
 * SendToBack are the only methods here that place items, and each keeps that order. Bindable
 * properties go through SetProperty, so views are notified only when a value really changes. A
 * selection change also raises ChangeSelectDecorationItemEvent, which LayoutPreviewPageList
 * forwards for every page it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Models.Layout.DecorationItem;
using Xamarin.Forms;
using PaintItem = FENLEDEX.Models.Layout.DecorationItem.PaintItem;

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// One page of the layout preview: the laid out page, its preview picture, the decorations
    /// placed on it (one layer each) and the size and place of the preview area.
    /// </summary>
    public class LayoutPreviewItem : BindableBase, IDisposable
    {
        public LayoutPreviewItem()
        {
            // The collection is created only here, and the other constructor chains to this one,
            // so DecorationItems is never null; its setter is private.
            DecorationItems = new LayerObsevableCollection<ILayerModel>();
        }

        public LayoutPreviewItem(LayoutPage layoutPage) : this()
        {
            _layoutPage = layoutPage;
        }

        /// <summary>
        /// Raised when another decoration is selected (or the selection is cleared).
        /// </summary>
        public event EventHandler ChangeSelectDecorationItemEvent;

        private LayoutPage _layoutPage;
        public LayoutPage LayoutPage
        {
            get => _layoutPage;
            set => SetProperty(ref _layoutPage, value);
        }

        private ImageSource _previewSource;
        public ImageSource PreviewSource
        {
            get => _previewSource;
            set => SetProperty(ref _previewSource, value);
        }

        /// <summary>
        /// Print settings of this page (attribute values as strings).
        /// </summary>
        public Dictionary<AttributeKey, string> PagePrintSettings { get; set; } = new Dictionary<AttributeKey, string>();

        /// <summary>
        /// Hash of the sources the page was laid out from, once advanced decorations were added.
        /// </summary>
        public string LayoutedSourceHashKeyForAdvanceDecoration { get; set; }

        /// <summary>
        /// LayerObsevableCollection lets a view register its CollectionChanged handler under an id,
        /// so setting an items source again replaces that handler instead of adding a second one.
        /// </summary>
        public LayerObsevableCollection<ILayerModel> DecorationItems { get; private set; }

        private bool _isMarker;
        /// <summary>
        /// Marks the page (LayoutPreviewPageList.ChangeIsMarkerFlags).
        /// </summary>
        public bool IsMarker
        {
            get => _isMarker;
            set => SetProperty(ref _isMarker, value);
        }

        private ILayerModel _selectedDecorationItem;
        public ILayerModel SelectedDecorationItem
        {
            get => _selectedDecorationItem;
            set
            {
                // Both the flag and the event follow only a real change, so selecting the item
                // that is already selected raises nothing.
                if (SetProperty(ref _selectedDecorationItem, value))
                {
                    // The flag stays true while any decoration is selected, whatever its type.
                    IsSelectDraggableItem = value != null;
                    ChangeSelectDecorationItemEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private bool _isSelectDraggableItem;
        public bool IsSelectDraggableItem
        {
            get => _isSelectDraggableItem;
            set => SetProperty(ref _isSelectDraggableItem, value);
        }

        private CornerItem _cornerItem;
        public CornerItem CornerItem
        {
            get => _cornerItem;
            set => SetProperty(ref _cornerItem, value);
        }

        #region Operations allowed on the page
        /// <summary>
        /// Selecting items is allowed by default; the other operation flags of this region start
        /// false until a caller enables them.
        /// </summary>
        private bool _isEnableSelectItems = true;
        public bool IsEnableSelectItems
        {
            get => _isEnableSelectItems;
            set => SetProperty(ref _isEnableSelectItems, value);
        }

        private bool _isEnableDragSwap;
        public bool IsEnableDragSwap
        {
            get => _isEnableDragSwap;
            set => SetProperty(ref _isEnableDragSwap, value);
        }

        private bool _arrowSameIdImageDragSwap;
        public bool ArrowSameIdImageDragSwap
        {
            get => _arrowSameIdImageDragSwap;
            set => SetProperty(ref _arrowSameIdImageDragSwap, value);
        }

        private bool _isEnableSelectPhotoArea;
        public bool IsEnableSelectPhotoArea
        {
            get => _isEnableSelectPhotoArea;
            set => SetProperty(ref _isEnableSelectPhotoArea, value);
        }

        private bool _isEnableDeletePhoto;
        public bool IsEnableDeletePhoto
        {
            get => _isEnableDeletePhoto;
            set => SetProperty(ref _isEnableDeletePhoto, value);
        }
        #endregion

        #region Commands of the photo areas
        public ICommand DragSwapPhotoCommand { get; set; }

        /// <summary>
        /// SetPreviewAreaInfo hands this command to each photo slot it creates, so it must be set
        /// before that call for new slots to get it.
        /// </summary>
        public ICommand RemovePhotoCommand { get; set; }

        public ICommand PhotoAdditionCommand { get; set; }

        public ICommand LoadSuccess { get; set; }
        #endregion

        #region Preview area (set by LayoutPreviewPageList.SetPreviewAreaInfo)
        private double _shadowWidth;
        public double ShadowWidth
        {
            get => _shadowWidth;
            set => SetProperty(ref _shadowWidth, value);
        }

        private double _shadowHeight;
        public double ShadowHeight
        {
            get => _shadowHeight;
            set => SetProperty(ref _shadowHeight, value);
        }

        /// <summary>
        /// SetPreviewAreaInfo sets the decoration area to the float value of the shadow size and
        /// resets the translation to 0 and DisplayScale to 1.0.
        /// </summary>
        private float _decorationAreaWidth;
        public float DecorationAreaWidth
        {
            get => _decorationAreaWidth;
            set => SetProperty(ref _decorationAreaWidth, value);
        }

        private float _decorationAreaHeight;
        public float DecorationAreaHeight
        {
            get => _decorationAreaHeight;
            set => SetProperty(ref _decorationAreaHeight, value);
        }

        private double _decorationAreaTranslationX;
        public double DecorationAreaTranslationX
        {
            get => _decorationAreaTranslationX;
            set => SetProperty(ref _decorationAreaTranslationX, value);
        }

        private double _decorationAreaTranslationY;
        public double DecorationAreaTranslationY
        {
            get => _decorationAreaTranslationY;
            set => SetProperty(ref _decorationAreaTranslationY, value);
        }

        private double _displayScale = 1.0;
        public double DisplayScale
        {
            get => _displayScale;
            set => SetProperty(ref _displayScale, value);
        }
        #endregion

        /// <summary>
        /// Adds a decoration on top of the ones of its layer level. The list runs from back to
        /// front: a lower layer level lies in front (DecorationLayerLevel), and the views draw
        /// the list in order.
        /// </summary>
        public void AddItem(ILayerModel item)
        {
            if (item == null)
            {
                return;
            }
            // Scans back from the end past every item of a lower level, so the new item lands
            // after all items of its own or a higher level. With levels [3,2,2,1], adding a level
            // 2 item stops at index 3 and gives [3,2,2,2,1].
            int index = DecorationItems.Count;
            while (index > 0 && DecorationItems[index - 1].LayerLevel < item.LayerLevel)
            {
                index--;
            }
            DecorationItems.Insert(index, item);
        }

        /// <summary>
        /// Moves a decoration to the top of its layer level.
        /// </summary>
        public void BringToFront(ILayerModel item)
        {
            // Without the Contains check, AddItem would add an item that was never on the page.
            if (item == null || !DecorationItems.Contains(item))
            {
                return;
            }
            // Removing the item first means AddItem puts it back at the end of its level group.
            DecorationItems.Remove(item);
            AddItem(item);
        }

        /// <summary>
        /// Moves a decoration to the bottom of its layer level.
        /// </summary>
        public void SendToBack(ILayerModel item)
        {
            if (item == null || !DecorationItems.Contains(item))
            {
                return;
            }
            DecorationItems.Remove(item);
            // Scans forward past every item of a higher level and inserts before the first item of
            // an equal or lower level. With levels [3,2,2,1], a level 2 item goes to index 1,
            // ahead of the other level 2 items.
            int index = 0;
            while (index < DecorationItems.Count && DecorationItems[index].LayerLevel > item.LayerLevel)
            {
                index++;
            }
            DecorationItems.Insert(index, item);
        }

        public QrCodeItem GetQrCodeItem()
        {
            // Returns the first QR code item only, or null if the page has none.
            return DecorationItems.OfType<QrCodeItem>().FirstOrDefault();
        }

        public PaintItem GetPaintItem()
        {
            // Returns the first paint item only, or null if the page has none. SetPreviewAreaInfo
            // sizes this item to cover the decoration area.
            return DecorationItems.OfType<PaintItem>().FirstOrDefault();
        }

        /// <summary>
        /// Releases the decorations of the page.
        /// </summary>
        public void Dispose()
        {
            // The event is dropped first, so clearing the selection below reaches no subscriber.
            // That includes the forwarding handler of LayoutPreviewPageList.
            ChangeSelectDecorationItemEvent = null;
            // Works on a snapshot list rather than the live collection. Items that are not
            // IDisposable are only removed by the Clear below.
            foreach (var item in DecorationItems.OfType<IDisposable>().ToList())
            {
                item.Dispose();
            }
            // Clear raises a reset on CollectionChanged, so views registered through
            // AddCollectionChangeWithId still see the page empty.
            DecorationItems.Clear();
            // Setting the selection to null also sets IsSelectDraggableItem to false.
            SelectedDecorationItem = null;
        }
    }
}
