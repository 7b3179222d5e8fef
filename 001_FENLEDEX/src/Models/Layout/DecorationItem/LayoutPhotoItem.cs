/*
 * View model for one photo slot on a layout page that tracks selection, highlight, drag and blank
 * state through property-change notifications. Changes to selection, activity and dragging
 * re-raise the derived LineWidth, CanDrag and ShowDragImage. Drag start, drag end and entering a
 * detection area pass the item to commands assigned by its owner. A drag preview is rendered
 * lazily from LayoutPage through a StreamImageSource. A handler on the item's own PropertyChanged
 * event keeps IsBlank derived from IsDragSupport and RemovePhotoCommand.
 */
using SkiaSharp;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Views.Controls.Decoration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Xamarin.Forms;

namespace FENLEDEX.Models.Layout.DecorationItem
{
    public class LayoutPhotoItem : Base.BaseDecorationItem
    {
        /// <summary>
        /// These are the outline widths returned by LineWidth and the square page limit used for
        /// the drag preview render.
        /// </summary>
        private const float SelectedLineWidth = 3;
        private const float DragingLineWidth = 8;
        private const int DragImageMaxSize = 300;

        private bool _isDragSupport = true;

        private int _index;
        private string _dragID;
        private LayoutPage _layoutPage;
        private StreamImageSource _dragImageSource;
        private bool _isVisibleDeleteButton;

        private bool _IsActive;

        private bool _isDraging;
        private List<DetectionArea> _dragDetectionAreas;

        private DetectionArea _enterDetectionArea;

        /// <summary>
        /// Item is Blank.
        /// </summary>
        private bool _isBlank;

        /// <summary>
        /// Use to display when item is blank.
        /// </summary>
        private double _blankFrameWidth;
        /// <summary>
        /// Use to display when item is blank.
        /// </summary>
        private double _blankFrameHeight;

        /// <summary>
        /// Use only blank.
        /// ex) sample1, blank, sample2 ...
        /// </summary>
        public int Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }

        public string DragID
        {
            get => _dragID;
            set => SetProperty(ref _dragID, value);
        }

        public bool ShowDragImage
        {
            get => CanDrag && IsDraging;
        }

        public LayoutPage LayoutPage
        {
            get => this._layoutPage;
            set => SetProperty(ref _layoutPage, value);
        }

        public StreamImageSource DragImageSource
        {
            get => this._dragImageSource;
            set => SetProperty(ref _dragImageSource, value);
        }

        /// <summary>
        /// LineWidth and CanDrag are re-raised only when the selection actually changes.
        /// IsVisibleDeleteButton is set on every assignment, so the delete button follows
        /// selection.
        /// </summary>
        public override bool IsSelect
        {
            get => base.IsSelect;
            set
            {
                var originalValue = base.IsSelect;
                base.IsSelect = value;

                if (originalValue != value)
                {
                    RaisePropertyChanged(nameof(LineWidth));
                    RaisePropertyChanged(nameof(CanDrag));
                }

                IsVisibleDeleteButton = value;
            }
        }

        public bool IsVisibleDeleteButton
        {
            get => this._isVisibleDeleteButton;
            set => SetProperty(ref _isVisibleDeleteButton, value);
        }

        public bool IsActive
        {
            get => _IsActive;
            set
            {
                SetProperty(ref _IsActive, value);
                // LineWidth is raised even when the value is unchanged.
                RaisePropertyChanged(nameof(LineWidth));
            }
        }

        public bool IsDragSupport
        {
            get => this._isDragSupport;
            set => SetProperty(ref _isDragSupport, value);
        }

        /// <summary>
        /// On Dragging.
        /// </summary>
        public bool IsDraging
        {
            get => _isDraging;
            set
            {
                // The old value is read before SetProperty so the two transitions below can be
                // told apart; assigning the same value runs neither block.
                var originalValue = this._isDraging;

                SetProperty(ref _isDraging, value);

                // On a change from false to true, the drag visuals are refreshed and
                // DragDetectionStartCommand receives this item, if the command is assigned and can
                // execute.
                if (originalValue == false && value == true)
                {
                    RaisePropertyChanged(nameof(ShowDragImage));
                    RaisePropertyChanged(nameof(LineWidth));

                    if (DragDetectionStartCommand != null && DragDetectionStartCommand.CanExecute(this))
                    {
                        DragDetectionStartCommand.Execute(this);
                    }
                }

                //When Drag Finish
                if (originalValue == true && value == false)
                {
                    RaisePropertyChanged(nameof(ShowDragImage));
                    RaisePropertyChanged(nameof(LineWidth));
                    // The finish command receives this item paired with the current
                    // EnterDetectionArea, so that area must be set before IsDraging turns false.
                    var commandParam = (this, EnterDetectionArea);
                    if (DragDetectionFinishCommand != null && DragDetectionFinishCommand.CanExecute(commandParam))
                    {
                        DragDetectionFinishCommand.Execute(commandParam);
                    }
                }
            }
        }

        /// <summary>
        /// Dragging is allowed only for a selected item that has drag support enabled.
        /// </summary>
        public bool CanDrag
        {
            get => this.IsDragSupport && this.IsSelect;
        }


        /// <summary>
        /// For example, a selected, drag-supported item that is dragging gives 8; a selected or
        /// active item that is not dragging gives 3; otherwise the result is 0. Dragging without
        /// CanDrag falls through to the selected/active check.
        /// </summary>
        public float LineWidth
        {
            get
            {

                if (CanDrag && IsDraging)
                {
                    return DragingLineWidth;
                }

                if (IsSelect || IsActive)
                {
                    return SelectedLineWidth;
                }

                return 0;
            }
        }


        public List<DetectionArea> DragDetectionAreas
        {
            get => this._dragDetectionAreas;
            set => SetProperty(ref _dragDetectionAreas, value);
        }

        public DetectionArea EnterDetectionArea
        {
            get => this._enterDetectionArea;
            set
            {
                // The comparison happens before the assignment, so the command runs only for a
                // different value; assigning the same area again does nothing.
                var changed = (value != _enterDetectionArea);

                SetProperty(ref _enterDetectionArea, value);

                if (EnterDetectionAreaCommand != null && changed)
                {
                    // The command receives this item paired with the area just stored.
                    var p = (this, this._enterDetectionArea);
                    if (EnterDetectionAreaCommand.CanExecute(p))
                    {
                        EnterDetectionAreaCommand.Execute(p);
                    }
                }
            }
        }

        /// <summary>
        /// Item is Blank.
        /// </summary>
        public bool IsBlank { get => this._isBlank; set => SetProperty(ref _isBlank, value); }

        /// <summary>
        /// Use to display when item is blank.
        /// </summary>
        public double BlankFrameWidth { get => this._blankFrameWidth; set => SetProperty(ref _blankFrameWidth, value); }

        /// <summary>
        /// Use to display when item is blank.
        /// </summary>
        public double BlankFrameHeight { get => this._blankFrameHeight; set => SetProperty(ref _blankFrameHeight, value); }

        public string BaseImageId { get; set; }

        private DelegateCommand<(LayoutPhotoItem, DetectionArea)> _enterDetectionAreaCommand;

        public DelegateCommand<(LayoutPhotoItem, DetectionArea)> EnterDetectionAreaCommand
        {
            get => this._enterDetectionAreaCommand;
            set => SetProperty(ref _enterDetectionAreaCommand, value);
        }

        private ICommand _removePhotoCommand;

        public ICommand RemovePhotoCommand
        {
            get => this._removePhotoCommand;

            set => SetProperty(ref _removePhotoCommand, value);
        }

        /// <summary>
        /// MenuItemからの割り当てが簡易的に行えるように提供。StyleのRegisterMenuItemで利用する。
        /// </summary>
        private DelegateCommand _removeCommand;

        /// <summary>
        /// The command is created on first access and cached, so every caller gets the same
        /// instance.
        /// </summary>
        public DelegateCommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new DelegateCommand(Remove);
                }

                return _removeCommand;
            }
        }

        /// <summary>
        /// Forwards to RemovePhotoCommand with this item as the parameter; does nothing when that
        /// command is unset or cannot execute.
        /// </summary>
        private void Remove()
        {
            if (RemovePhotoCommand != null && RemovePhotoCommand.CanExecute(this))
            {
                RemovePhotoCommand.Execute(this);
            }
        }

        private DelegateCommand<LayoutPhotoItem> _dragDetectionStartCommand;

        public DelegateCommand<LayoutPhotoItem> DragDetectionStartCommand
        {
            get => this._dragDetectionStartCommand;
            set => SetProperty(ref _dragDetectionStartCommand, value);
        }


        private DelegateCommand<(LayoutPhotoItem, DetectionArea)> _dragDetectionFinishCommand;

        public DelegateCommand<(LayoutPhotoItem, DetectionArea)> DragDetectionFinishCommand
        {
            get => this._dragDetectionFinishCommand;
            set => SetProperty(ref _dragDetectionFinishCommand, value);
        }


        public override int LayerLevel => 7;

        public override bool DeleteOldLayer => true;

        public LayoutPhotoItem() : base()
        {
            // The item watches its own PropertyChanged to keep IsBlank derived; Dispose and the
            // finalizer remove this handler.
            PropertyChanged += LayoutPhotoItem_PropertyChanged;
        }
        public LayoutPhotoItem(ILayerModel item) : this()
        {
            // A source that is not a LayoutPhotoItem becomes null, and CloneItemState then copies
            // nothing.
            var fromItem = item as LayoutPhotoItem;
            CloneItemState(fromItem);
        }

        ~LayoutPhotoItem()
        {
            PropertyChanged -= LayoutPhotoItem_PropertyChanged;
        }

        /// <summary>
        /// Dispose the object.
        /// クラス内で作成したメモリを解放する場合はオーバーライドを検討
        /// </summary>
        public override void Dispose()
        {
            PropertyChanged -= LayoutPhotoItem_PropertyChanged;
        }

        AsyncTaskUtils<Stream> _previewTasks = new AsyncTaskUtils<Stream>();
        /// <summary>
        /// Cancels any pending preview work, then sets a new image source. That source produces its
        /// stream only when asked, by running GetDragImageStream at the 300×300 limit through
        /// _previewTasks with the requester's token.
        /// </summary>
        public void LoadDragImage()
        {
            this._previewTasks.CancelTask();
            var SourceAction = new StreamImageSource()
            {
                Stream = token => this._previewTasks.RunTask(
                    (input, cancelToken) => GetDragImageStream(new System.Drawing.Size(DragImageMaxSize, DragImageMaxSize)),
                    null,
                    token)
            };

            DragImageSource = SourceAction;
        }

        /// <summary>
        /// IsBlank becomes true only when drag support is off and no remove command is assigned.
        /// For example, clearing IsDragSupport while RemovePhotoCommand is null marks the slot
        /// blank.
        /// </summary>
        private void LayoutPhotoItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsDragSupport):
                case nameof(RemovePhotoCommand):
                    IsBlank = (IsDragSupport == false && _removePhotoCommand == null);
                    break;
            }
        }

        /// <summary>
        /// Get drag imagestream.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        private Stream GetDragImageStream(System.Drawing.Size size)
        {
            // Returns null for an Index of 0 or below, for an empty size, or after any exception,
            // which is logged instead of thrown.
            Stream result = null;
            try
            {
                if (this.LayoutPage == null)
                {
                    DebugLog.Info(this, "!!!!!!!!!!!!!!!");
                }

                // Index is 1-based while the renderer takes a 0-based position: Index 3 renders
                // trimming image 2.
                var index = Index - 1;
                if (Index <= 0 || size.IsEmpty)
                {
                    return null;
                }

                var renderOption = new RenderOption();
                // The requested size caps the rendered page size.
                renderOption.PageLimitSize = new System.Drawing.Size(size.Width, size.Height);
                var renderer = new LayoutRenderer(renderOption);

                result = DragImageRender(renderer, LayoutPage, index, CancellationToken.None);
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
            }

            return result;
        }
        /// <summary>
        /// Renders into a new MemoryStream that the caller then owns.
        /// </summary>
        private Stream DragImageRender(LayoutRenderer renderer, LayoutPage page, int index, CancellationToken cancelToken, List<Base.BaseDecorationItem> decorationItems = null, int pageNumber = 0)
        {
            var imageStream = new MemoryStream();

            renderer.RenderTrimmingImage(imageStream, page, index, cancelToken);
            // Rewinding after writing lets the consumer read the image from its first byte.
            imageStream.Seek(0, SeekOrigin.Begin);

            return imageStream;
        }

        /// <summary>
        /// Copies state from baseItem through the public setters, so their side effects run.
        /// IsSelect also sets IsVisibleDeleteButton before the copied value overwrites it.
        /// IsDragSupport recomputes IsBlank before IsBlank is copied explicitly. Commands are not
        /// copied, so copying IsDraging as true finds no start command to run. LayoutPage and
        /// detection areas are not copied either.
        /// </summary>
        private void CloneItemState(LayoutPhotoItem baseItem)
        {
            if (baseItem != null)
            {
                this.Index = baseItem.Index;
                this.DragID = baseItem.DragID;
                this.IsSelect = baseItem.IsSelect;
                this.IsVisibleDeleteButton = baseItem.IsVisibleDeleteButton;
                this.IsActive = baseItem.IsActive;
                this.IsDragSupport = baseItem.IsDragSupport;
                this.IsDraging = baseItem.IsDraging;
                this.IsBlank = baseItem.IsBlank;
                this.BaseImageId = baseItem.BaseImageId;
            }
        }
    }
}
