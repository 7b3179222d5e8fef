/*
 * Holds the selection, active and drag state of one photo slot on a layout page, and turns changes
 * to that state into bindable notifications and command calls. Callers attach the drag-start,
 * drag-finish, area-enter and remove commands. The IsDraging and EnterDetectionArea setters invoke
 * those commands on transitions, and RemoveCommand forwards to RemovePhotoCommand. LineWidth and
 * CanDrag are derived from IsSelect, IsActive, IsDraging and IsDragSupport. LoadDragImage builds a
 * lazily rendered page thumbnail from Index and LayoutPage, and a PropertyChanged handler keeps
 * IsBlank in line with drag support and the remove command.
 */
using SkiaSharp;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Views.Controls.Decoration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Xamarin.Forms;
using RectangleF = System.Drawing.RectangleF;
using Size = System.Drawing.Size;

namespace FENLEDEX.Models.Layout.Decoration
{
    public class BaseLayoutItem : DecorationItem
    {
        /// <summary>
        /// One-based slot number. GetDragImageStream turns it into page index Index - 1 and renders
        /// nothing when it is 0 or below.
        /// </summary>
        private int _index = 0;
        private string _dragID = string.Empty;
        private LayoutPage _layoutPage = null;
        private StreamImageSource _dragImageSource = null;
        private bool _isVisibleDeleteButton = false;
        private bool _IsActive = false;
        private bool _isDraging = false;
        private List<DetectionArea> _dragDetectionAreas = null;
        private DetectionArea _enterDetectionArea = null;
        private bool _isBlank = false;
        private double _blankFrameWidth = 0;
        private double _blankFrameHeight = 0;
        private DelegateCommand<(BaseLayoutItem dragItem, DetectionArea enterArea)> _enterDetectionAreaCommand = null;
        private ICommand _removePhotoCommand = null;
        private DelegateCommand _removeCommand;
        private DelegateCommand<BaseLayoutItem> _dragDetectionStartCommand = null;
        private DelegateCommand<(BaseLayoutItem dragItem, DetectionArea enterArea)> _dragDetectionFinishCommand = null;

        private const float SelectedLineWidth = 3.0f;
        private const float DragingLineWidth = 8.0f;
        /// <summary>
        /// Edge length given to the renderer as the page size limit, so the drag thumbnail is
        /// rendered within 300 by 300.
        /// </summary>
        private const int DragImageMaxSize = 300;

        private bool _isDragSupport = true;
        /// <summary>
        /// Runs the drag-image rendering. LoadDragImage cancels any task still running here before
        /// it builds a new image source.
        /// </summary>
        private AsyncTaskUtils<Stream> _previewTasks = new AsyncTaskUtils<Stream>();

        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value, () => Index); }
        }
        public string DragID
        {
            get { return _dragID; }
            set { SetProperty(ref _dragID, value, () => DragID); }
        }
        public bool ShowDragImage
        {
            // True only while an item that is selected and supports drag is being dragged. The
            // IsDraging setter raises its notification at both the start and the end of a drag.
            get { return CanDrag ? IsDraging : false; }
        }
        public LayoutPage LayoutPage
        {
            get { return _layoutPage; }
            set { SetProperty(ref _layoutPage, value, () => LayoutPage); }
        }
        public StreamImageSource DragImageSource
        {
            get { return _dragImageSource; }
            set { SetProperty(ref _dragImageSource, value, () => DragImageSource); }
        }
        public override bool IsSelect
        {
            get => base.IsSelect;
            set
            {
                // The old value is read first so that LineWidth and CanDrag are re-notified only
                // on a real change. The delete button follows every assignment, even a repeated
                // one.
                var oldValue = base.IsSelect;
                base.IsSelect = value;
                if (oldValue != value)
                {
                    RaisePropertyChanged(nameof(LineWidth));
                    RaisePropertyChanged(nameof(CanDrag));
                }
                IsVisibleDeleteButton = value;
            }
        }
        /// <summary>
        /// PhotoItem削除ボタンの表示フラグ
        /// </summary>
        public bool IsVisibleDeleteButton
        {
            get { return _isVisibleDeleteButton; }
            set
            {
                SetProperty(ref _isVisibleDeleteButton, value, () => IsVisibleDeleteButton);
            }
        }
        public bool IsActive
        {
            get => _IsActive;
            set
            {
                SetProperty(ref _IsActive, value, () => IsActive);
                // Raised on every assignment, changed or not, because IsActive is one of the
                // inputs of LineWidth.
                RaisePropertyChanged(nameof(LineWidth));
            }
        }
        public bool IsDragSupport
        {
            get => _isDragSupport;
            set { SetProperty(ref _isDragSupport, value); }
        }
        public bool IsDraging
        {
            get => _isDraging;
            set
            {
                var oldValue = _isDraging;
                SetProperty(ref _isDraging, value, () => IsDraging);
                // Start of a drag: notify the drag image and the border width, then let the start
                // command react if one is attached and allows this item.
                if (oldValue == false && value)
                {
                    RaisePropertyChanged(nameof(ShowDragImage));
                    RaisePropertyChanged(nameof(LineWidth));
                    if (DragDetectionStartCommand != null && DragDetectionStartCommand.CanExecute(this))
                    {
                        DragDetectionStartCommand.Execute(this);
                    }
                }
                // End of a drag: the finish command receives this item together with the area it
                // was over when released, which may be null.
                if (oldValue == true && value == false)
                {
                    RaisePropertyChanged(nameof(ShowDragImage));
                    RaisePropertyChanged(nameof(LineWidth));
                    var eventArgs = (dragItem: this, enterArea: EnterDetectionArea);
                    if (DragDetectionFinishCommand != null && DragDetectionFinishCommand.CanExecute(eventArgs))
                    {
                        DragDetectionFinishCommand.Execute(eventArgs);
                    }
                }
            }
        }
        public bool CanDrag => IsDragSupport && IsSelect;
        /// <summary>
        /// Dragging takes precedence over selection. For example, a selected, drag-supporting item
        /// that is being dragged gets 8. When dragging stops it falls to 3. Once it is deselected
        /// with IsActive false, it gets 0. An unselected item that is marked as dragging cannot use
        /// the drag width, so it gets 3 if active and 0 otherwise.
        /// </summary>
        public float LineWidth
        {
            get
            {
                // ドラッグ中はドラッグ用の枠線設定を一番優先
                if (CanDrag && IsDraging)
                {
                    return DragingLineWidth;
                }
                else if (IsSelect || IsActive)
                {
                    return SelectedLineWidth;
                }
                else
                {
                    return 0;
                }
            }
        }
        public List<DetectionArea> DragDetectionAreas
        {
            get { return _dragDetectionAreas; }
            set { SetProperty(ref _dragDetectionAreas, value, () => DragDetectionAreas); }
        }
        public DetectionArea EnterDetectionArea
        {
            get { return _enterDetectionArea; }
            set
            {
                // The comparison is made before SetProperty overwrites the field. As a result, the
                // enter command fires only when a different area object or null replaces the
                // current one, not when the same area is assigned again.
                var isChanged = (value != _enterDetectionArea);
                SetProperty(ref _enterDetectionArea, value, () => EnterDetectionArea);
                if (EnterDetectionAreaCommand != null)
                {
                    if (isChanged)
                    {
                        var eventArgs = (dragItem: this, enterArea: _enterDetectionArea);
                        if (EnterDetectionAreaCommand.CanExecute(eventArgs))
                        {
                            EnterDetectionAreaCommand.Execute(eventArgs);
                        }
                    }
                }
            }
        }

        public bool IsBlank
        {
            get { return _isBlank; }
            set { SetProperty(ref _isBlank, value, () => IsBlank); }
        }
        public double BlankFrameWidth
        {
            get { return _blankFrameWidth; }
            set { SetProperty(ref _blankFrameWidth, value, () => BlankFrameWidth); }
        }
        public double BlankFrameHeight
        {
            get { return _blankFrameHeight; }
            set { SetProperty(ref _blankFrameHeight, value, () => BlankFrameHeight); }
        }
        public string BaseImageId { get; set; }
        public DelegateCommand<(BaseLayoutItem dragItem, DetectionArea enterArea)> EnterDetectionAreaCommand
        {
            get => _enterDetectionAreaCommand;
            set { SetProperty(ref _enterDetectionAreaCommand, value, () => EnterDetectionAreaCommand); }
        }
        public ICommand RemovePhotoCommand
        {
            get { return _removePhotoCommand; }
            set { SetProperty(ref _removePhotoCommand, value, () => RemovePhotoCommand); }
        }
        public DelegateCommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    // Created on first access and then reused, so every binding gets the same
                    // command instance.
                    _removeCommand = new DelegateCommand(Remove);

                }
                return _removeCommand;
            }
        }
        private void Remove()
        {
            // Passes this item as the parameter so the handler knows which photo to remove.
            // Nothing happens if no command is attached or if it refuses.
            if (RemovePhotoCommand != null && RemovePhotoCommand.CanExecute(this))
            {
                RemovePhotoCommand.Execute(this);
            }
        }
        public DelegateCommand<BaseLayoutItem> DragDetectionStartCommand
        {
            get => _dragDetectionStartCommand;
            set { SetProperty(ref _dragDetectionStartCommand, value, () => DragDetectionStartCommand); }
        }
        public DelegateCommand<(BaseLayoutItem dragItem, DetectionArea enterArea)> DragDetectionFinishCommand
        {
            get => _dragDetectionFinishCommand;
            set { SetProperty(ref _dragDetectionFinishCommand, value, () => DragDetectionFinishCommand); }
        }
        public override int LayerLevel => 5;

        public override bool DeleteOldLayer => true;

        public BaseLayoutItem() : base()
        {

            // Subscribed before any state is copied, so the handler already runs while the
            // ILayerModel constructor clones values.
            PropertyChanged += BaseLayoutItem_PropertyChanged;
        }

        public BaseLayoutItem(ILayerModel item) : this()
        {
            // テンプレートのベース画像生成時にDecorationItemから生成されたBaseLayoutItemにIndex情報を入れるため…
            // DecoraionItemはインターフェースしか持っておらずIndex情報やDragID情報の初期化を
            // 行なえないため、以下の見にくい実装になってしまい申し訳ない。
            var baseItem = item as BaseLayoutItem;
            // The as cast yields null for any other ILayerModel, and CloneItemState then leaves
            // every default in place.
            CloneItemState(baseItem);
        }


        ~BaseLayoutItem()
        {
            PropertyChanged -= BaseLayoutItem_PropertyChanged;
        }
        public override void Dispose()
        {
            PropertyChanged -= BaseLayoutItem_PropertyChanged;
            //強参照はメモリリークになる。アロー関数内の処理を行いたいならここに処理を書くこと。
        }

        public void LoadDragImage()
        {
            // Cancels a thumbnail task left over from an earlier call before the new image source
            // replaces DragImageSource.
            _previewTasks.CancelTask();
            // Nothing is rendered here. The delegate runs GetDragImageStream through _previewTasks
            // only when the image source asks for its stream, passing along the token the image
            // source supplies.
            DragImageSource = new StreamImageSource()
            {
                Stream = (token) => _previewTasks.RunTask(
                    (input, cancelToken) => GetDragImageStream(new Size(DragImageMaxSize, DragImageMaxSize)),
                    null, token)
            };
        }
        private void BaseLayoutItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsDragSupport):
                case nameof(RemovePhotoCommand):
                    // An item is blank when it neither supports drag nor has a remove command. For
                    // example, IsDragSupport false with RemovePhotoCommand null gives true, and
                    // setting either one flips the result back to false.
                    IsBlank = !IsDragSupport && _removePhotoCommand == null;
                    break;
            }
        }

        private Stream GetDragImageStream(Size size)
        {
            Stream stream = null;

            try
            {
                // A missing page is only logged, and rendering still proceeds. Any exception from
                // this point on is logged by the catch, and the method then returns null.
                if (LayoutPage == null)
                {
                    DebugLog.Info(this, "!!!!!!!!!!!!!!!");
                }

                // For example, Index 3 becomes page index 2 for the renderer.
                int pageIndex = Index - 1;

                // A non-positive index or an empty size returns null, which leaves the image
                // source with no stream to show.
                if (Index <= 0 || size.IsEmpty)
                {
                    return null;
                }

                LayoutRenderer renderer = null;
                var option = new RenderOption();
                // Limits the rendered page to the requested size, which is 300 by 300 when the
                // call comes from LoadDragImage.
                option.PageLimitSize = new System.Drawing.Size(size.Width, size.Height);
                renderer = new LayoutRenderer(option);

                stream = DragImageRender(renderer, LayoutPage, pageIndex, CancellationToken.None);
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }

            return stream;
        }

        private Stream DragImageRender(LayoutRenderer renderer, LayoutPage page, int index, CancellationToken cancelToken, List<DecorationItem> decorationItems = null, int pageNumber = 0)
        {
            var ms = new System.IO.MemoryStream();
            renderer.RenderTrimmingImage(ms, page, index, cancelToken);
            // Rewound so the consumer reads the image from its first byte. The stream is handed to
            // the caller, which then owns it.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            return ms;
        }

        void CloneItemState(BaseLayoutItem baseItem)
        {
            if (baseItem != null)
            {
                Index = baseItem.Index;
                DragID = baseItem.DragID;
                // IsVisibleDeleteButton is copied after IsSelect because the IsSelect setter
                // overwrites it. The later assignment restores the source's own value.
                IsSelect = baseItem.IsSelect;
                IsVisibleDeleteButton = baseItem.IsVisibleDeleteButton;
                IsActive = baseItem.IsActive;
                IsDragSupport = baseItem.IsDragSupport;
                // If the source is dragging, this goes through the drag-start path. Commands are
                // not copied, however, so during construction no start command is attached to run.
                IsDraging = baseItem.IsDraging;
                // Copied after IsDragSupport because the change handler recomputes IsBlank when
                // IsDragSupport changes. Assigning it last keeps the source's value.
                IsBlank = baseItem.IsBlank;
                BaseImageId = baseItem.BaseImageId;
            }
        }
    }
}
