/*
 * A Xamarin.Forms view model for the layout preview page. It holds bindable state for the page
 * position, page count, zoom, undo/redo flags and the message bar, and it exposes commands that
 * are built on first read. Initialize builds the setting data sources from the PrintSettings
 * passed in by navigation, and ReInitialize applies replacement settings when the page is
 * navigated to again. OnAppearing subscribes to those sources and to the decoration-selection
 * event, then folds in photos that were swapped, trimmed or colour-adjusted on other screens, and
 * decides on a thread-pool task whether to rebuild the preview. OnDisappearing removes the
 * subscriptions, cancels the preview task and records the selected photo IDs.
 */
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.ColorAdjust;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.Permission;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.Views.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages
{
    public partial class LayoutPreviewViewModel : ApplicationVoiceInteractionViewModelBase
    {
        // ナビゲーションパラメータのキー
        public const string InitializeParamPrintSettingsKey = "PrintSettings";

        // バックボタンが有効化されているかどうか
        private bool _isSettingBackButton;
        /// <summary>
        /// Set back to false by OnAppearing on every appearing that does not follow an Android
        /// OnResume.
        /// </summary>
        public bool IsSettingBackButton
        {
            get => _isSettingBackButton;

            set => this.SetProperty(ref _isSettingBackButton, value);
        }

        /// <summary>
        /// Created in the constructor with one empty item, so bindings and the CurrentPagePosition
        /// setter find a non-null list before the first preview is built.
        /// </summary>
        private LayoutPreviewPageList _layoutPreviewPageList;
        /// <summary>
        /// レイアウトプレビューリスト
        /// </summary>
        public LayoutPreviewPageList LayoutPreviewPageList
        {
            get => _layoutPreviewPageList;

            set => SetProperty(ref _layoutPreviewPageList, value);
        }

        private float _previewAreaWidth;

        /// <summary>
        /// プレビューエリアの横幅
        /// </summary>
        public float PreviewAreaWidth
        {
            get => _previewAreaWidth;

            set => SetProperty(ref _previewAreaWidth, value);
        }

        private float _previewAreaHeight;

        /// <summary>
        /// プレビューエリアの高さ
        /// </summary>
        public float PreviewAreaHeight
        {
            get => _previewAreaHeight;

            set => SetProperty(ref _previewAreaHeight, value);
        }

        private string _printButtonText;
        /// <summary>
        /// プリントボタンの文字列
        /// </summary>
        public string PirntButtonText
        {
            get => _printButtonText;

            set => SetProperty(ref _printButtonText, value);
        }

        private int _currentPagePosition;

        /// <summary>
        /// 現在のプレビューページ位置
        /// </summary>
        public int CurrentPagePosition
        {
            get => _currentPagePosition;
            // The order of steps matters. The date item of the page being left is invalidated
            // while CurrentLayoutPreview still points at it. Then the position is stored, the page
            // label and IsLastPage are recomputed and the list's CurrentPageIndex is moved. Only
            // after that are the print settings, blank flag, paint item and date, corner and frame
            // items read from the new current page. For example, with _pageCount 3, setting 2
            // makes IsLastPage true, because 3 <= 2 + 1.
            set
            {
                // Values outside 0 to _pageCount - 1 are dropped silently, and no property change
                // is raised. With _pageCount 0, every value is dropped.
                if (0 <= value && value < _pageCount)
                {
                    // This still refers to the page being left, because
                    // LayoutPreviewPageList.CurrentPageIndex is updated only further down.
                    InvalidDateItem(LayoutPreviewPageList.CurrentLayoutPreview);
                    SetProperty(ref _currentPagePosition, value);
                    SetPageNumberString();
                    IsLastPage = (PageCount <= (CurrentPagePosition + 1));

                    // 実際のセルを選択する
                    LayoutPreviewPageList.CurrentPageIndex = CurrentPagePosition;

                    if (!LayoutPreviewPageList.NullOrEmpty(LayoutPreviewPageList))
                    {
                        // 現在のページの印刷設定を読み込む
                        var printSettings = LayoutSettingDataSource.PrintSettings;
                        // A property cannot be passed by ref, so the data source's settings go
                        // through a local variable.
                        LayoutPreviewPageList.LoadPrintSettingForPage(CurrentPagePosition, ref printSettings);

                        // 現在のページに余白があるかどうか
                        HasBlankAtCurrentPage = LayoutPreviewPageList.CurrentLayoutPreview.LayoutPage.HasBlank();

                        // 現在のページのペイントツールの設定を読み込む
                        PaintSettingDataSource.PaintItem = LayoutPreviewPageList.CurrentLayoutPreview.GetPaintItem();

                        // 現在のページの日付が描かれているかどうか読み込む
                        UpdateDateItem(LayoutPreviewPageList.CurrentLayoutPreview);
                        UpdateCornerItem(LayoutPreviewPageList.CurrentLayoutPreview);
                        UpdateFrameItem(LayoutPreviewPageList.CurrentLayoutPreview);
                    }
                }
            }
        }

        private int _pageCount;

        /// <summary>
        /// プレビューページ数
        /// </summary>
        public int PageCount
        {
            get => _pageCount;

            // The change is raised first, then the page label and IsOverPageForPrint are
            // refreshed. IsOverPageForPrint turns true above MaxPrintPage: 21 pages gives true and
            // 20 gives false.
            set
            {
                SetProperty(ref _pageCount, value);

                SetPageNumberString();

                IsOverPageForPrint = MaxPrintPage < PageCount;
                // A count of 0 or 1 makes IsLastPage true outright. Otherwise it is recomputed
                // from the current position; for example, a count of 5 at position 1 gives false,
                // because 5 > 2.
                if (value <= 1)
                {
                    IsLastPage = true;
                }
                else
                {
                    IsLastPage = (PageCount <= (CurrentPagePosition + 1));
                }
            }
        }

        private bool _isLoading;

        /// <summary>
        /// ロード中かどうか
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;

            set => SetProperty(ref _isLoading, value);
        }

        private bool _isShowKeyboard;
        public bool IsShowKeyboard
        {
            get => _isShowKeyboard;
            set => SetProperty(ref _isShowKeyboard, value);
        }
        private bool _isLastPage;

        /// <summary>
        /// すでに最終ページかどうか
        /// </summary>
        public bool IsLastPage
        {
            get => _isLastPage;

            set => SetProperty(ref _isLastPage, value);
        }

        /// <summary>
        /// 全ページ通して余白があるかどうか
        /// </summary>
        public bool HasBlank { get; set; }

        /// <summary>
        /// 現在表示しているページに余白があるかどうか
        /// </summary>
        public bool HasBlankAtCurrentPage { get; set; }

        private bool _canExcuteLayout;

        /// <summary>
        /// Recomputed through ChangeCanExcuteLayout whenever IsRootSettingPanal or IsPhotoSelected
        /// is assigned, and again after OnAppearing's background preview check.
        /// </summary>
        public bool CanExcuteLayout
        {
            get => _canExcuteLayout;

            set => SetProperty(ref _canExcuteLayout, value);
        }

        private bool _isRootSettingPanal;

        /// <summary>
        /// rootレベルのパネルかどうか
        /// </summary>
        public bool IsRootSettingPanal
        {
            get => _isRootSettingPanal;

            // The result of SetProperty is not checked, so ChangeCanExcuteLayout runs on every
            // assignment, even when the value is unchanged.
            set
            {
                SetProperty(ref _isRootSettingPanal, value);
                ChangeCanExcuteLayout();
            }
        }

        private string _previewPageNumberString;
        public string PreviewPageNumberString
        {
            get => _previewPageNumberString;

            set => SetProperty(ref _previewPageNumberString, value);
        }

        private bool _isOverPageForPrint;
        /// <summary>
        /// Within this class it is written only by the PageCount setter.
        /// </summary>
        public bool IsOverPageForPrint
        {
            get => _isOverPageForPrint;

            set => SetProperty(ref _isOverPageForPrint, value);
        }

        private bool _showNotificationViewAllPage;
        public bool ShowNotificationViewAllPage
        {
            get => _showNotificationViewAllPage;

            set => SetProperty(ref _showNotificationViewAllPage, value);
        }

        private bool _isPhotoSelected;
        public bool IsPhotoSelected
        {
            get => _isPhotoSelected;

            // As with IsRootSettingPanal, every assignment reruns ChangeCanExcuteLayout.
            set
            {
                SetProperty(ref _isPhotoSelected, value);
                ChangeCanExcuteLayout();
            }
        }

        /// <summary>
        /// Computed on each read and never raised as a change. Initialize reads it to put
        /// SelectPhotos into the disable list of the layout settings.
        /// </summary>
        public bool IsEnabledPhotoSelection { get => !App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsOpenInProcessing; }

        /// <summary>
        /// The page count above which IsOverPageForPrint becomes true.
        /// </summary>
        private const int MaxPrintPage = 20;

        private ICommand _nextPageCommand;
        /// <summary>
        /// This property and each command property after it build their command on the first read
        /// and return that same instance afterwards, so every binding shares one command and its
        /// can-execute predicate.
        /// </summary>
        public ICommand NextPageCommand
        {
            get
            {
                if (_nextPageCommand == null)
                {
                    // CanMoveNextPage is passed as the can-execute predicate, so the bound
                    // control's enabled state follows it.
                    _nextPageCommand = new DelegateCommand(ToNextPages, CanMoveNextPage);
                }
                return _nextPageCommand;
            }
        }

        private ICommand _prevPageCommand;
        public ICommand PrevPageCommand
        {
            get
            {
                if (_prevPageCommand == null)
                {
                    _prevPageCommand = new DelegateCommand(ToPrevPage, CanMovePrevPage);
                }
                return _prevPageCommand;
            }
        }

        private DelegateCommand<(int, int)> _dragSwapPhotoCommand;
        public DelegateCommand<(int, int)> DragSwapPhotoCommand
        {
            get
            {
                if (_dragSwapPhotoCommand == null)
                {
                    _dragSwapPhotoCommand = new DelegateCommand<(int, int)>(DragSwapPhoto);
                }
                return _dragSwapPhotoCommand;
            }
        }

        private DelegateCommand<int> _photoAdditionCommand;
        public DelegateCommand<int> PhotoAdditionCommand
        {
            get
            {
                if (_photoAdditionCommand == null)
                {
                    _photoAdditionCommand = new DelegateCommand<int>(PhotoAddition);
                }
                return _photoAdditionCommand;
            }
            // A replacement assigned here is returned by later reads. If null is assigned, the
            // next read builds a new PhotoAddition command.
            set => SetProperty(ref _photoAdditionCommand, value);
        }

        private ICommand _removePhotoCommand;
        public ICommand RemovePhotoCommand
        {
            get
            {
                if (_removePhotoCommand == null)
                {
                    // An async command whose parameter is the LayoutPhotoItem to remove.
                    _removePhotoCommand = new AsyncDelegateCommand<LayoutPhotoItem>(RemovePhoto);
                }
                return _removePhotoCommand;
            }
        }

        private DelegateCommand _deselectAllItemCommand;
        public DelegateCommand DeselectAllItemCommand
        {
            get
            {
                if (_deselectAllItemCommand == null)
                {
                    _deselectAllItemCommand = new DelegateCommand(DeselectAllItem, CanDeselectAllItem);
                }
                return _deselectAllItemCommand;
            }
        }

        private DelegateCommand _ReShuffle;
        /// <summary>
        /// The bindable command is named ReShuffle, while the method it runs is named
        /// ReShuffleCommand.
        /// </summary>
        public DelegateCommand ReShuffle
        {
            get
            {
                if (_ReShuffle == null)
                {
                    _ReShuffle = new DelegateCommand(ReShuffleCommand);
                }
                return _ReShuffle;
            }
        }

        private ICommand _executePrint;
        public ICommand ExecutePrint
        {
            get
            {
                if (_executePrint == null)
                {
                    _executePrint = new AsyncDelegateCommand(ExecutePrintCommand);
                }
                return _executePrint;
            }
        }

        private ICommand _shareMenuCommand;
        public ICommand ShareMenuCommand
        {
            get
            {
                if (_shareMenuCommand == null)
                {
                    _shareMenuCommand = new AsyncDelegateCommand<object>(OpenShareMenu);
                }
                return _shareMenuCommand;
            }
        }

        private ICommand _toggleZoomCommand;
        public ICommand ToggleZoomCommand
        {
            get
            {
                if (_toggleZoomCommand == null)
                {
                    _toggleZoomCommand = new DelegateCommand(ToggleZoom);
                }
                return _toggleZoomCommand;
            }
        }

        private ICommand _onUndoCommand;
        public ICommand OnUndoCommand
        {
            get
            {
                if (_onUndoCommand == null)
                {
                    _onUndoCommand = new DelegateCommand(OnUndo);
                }
                return _onUndoCommand;
            }
        }

        private ICommand _onRedoCommand;
        public ICommand OnRedoCommand
        {
            get
            {
                if (_onRedoCommand == null)
                {
                    _onRedoCommand = new DelegateCommand(OnRedo);
                }
                return _onRedoCommand;
            }
        }

        private ICommand _reShuffleUndoCommand;
        public ICommand ReShuffleUndoCommand
        {
            get
            {
                if (_reShuffleUndoCommand == null)
                {
                    _reShuffleUndoCommand = new DelegateCommand(OnReShuffleUndo);
                }
                return _reShuffleUndoCommand;
            }
        }

        private ICommand _reShuffleRedoCommand;
        public ICommand ReShuffleRedoCommand
        {
            get
            {
                if (_reShuffleRedoCommand == null)
                {
                    _reShuffleRedoCommand = new DelegateCommand(OnReShuffleRedo);
                }
                return _reShuffleRedoCommand;
            }
        }

        private ICommand _layoutSettinglayoutCompletedCommand;
        public ICommand LayoutSettingLayoutCompletedCommand
        {
            get
            {
                if (_layoutSettinglayoutCompletedCommand == null)
                {
                    _layoutSettinglayoutCompletedCommand = new DelegateCommand(OnLayoutSettingLayoutCompleted);
                }
                return _layoutSettinglayoutCompletedCommand;
            }
        }

        /// <summary>
        /// シャッフルレイアウトかどうか
        /// </summary>
        private bool _isShuffleLayout;
        public bool IsShuffleLayout
        {
            get => _isShuffleLayout;

            set => SetProperty(ref _isShuffleLayout, value);
        }

        /// <summary>
        /// ズーム完了かどうか
        /// </summary>
        private bool _isZoom;
        /// <summary>
        /// Every assignment is pushed into LayoutPreviewPageList.SetFullScreen, so the list's
        /// full-screen state follows this flag. OnAppearing sets it to false outside Android
        /// resumes.
        /// </summary>
        public bool IsZoom
        {
            get => _isZoom;

            set
            {
                SetProperty(ref _isZoom, value);
                LayoutPreviewPageList.SetFullScreen(IsZoom);
            }
        }

        /// <summary>
        /// Undo,Redo表示状態
        /// </summary>
        private bool _isUndoRedoVisible;

        public bool IsUndoRedoVisible
        {
            get => _isUndoRedoVisible;

            set => SetProperty(ref _isUndoRedoVisible, value);
        }

        /// <summary>
        /// Undoの有効、無効
        /// </summary>
        private bool _isUndo;

        public bool IsUndo
        {
            get => _isUndo;

            set => SetProperty(ref _isUndo, value);
        }

        /// <summary>
        /// Redoの有効、無効
        /// </summary>
        private bool _isRedo;

        public bool IsRedo
        {
            get => _isRedo;

            set => SetProperty(ref _isRedo, value);
        }

        /// <summary>
        /// ReShuffleUndoの有効、無効
        /// Undo、Shuffle両方
        /// </summary>
        private bool _isReShuffleUndo;

        public bool IsReShuffleUndo
        {
            get => _isReShuffleUndo;

            set => SetProperty(ref _isReShuffleUndo, value);
        }

        /// <summary>
        /// ReShuffleRedoの有効、無効
        /// Redo、Shuffle両方
        /// </summary>
        private bool _isReShuffleRedo;

        public bool IsReShuffleRedo
        {
            get => _isReShuffleRedo;

            set => SetProperty(ref _isReShuffleRedo, value);
        }

        private LayoutSettingDataSource _layoutSettingDataSource;
        /// <summary>
        /// レイアウト設定データソース
        /// </summary>
        public LayoutSettingDataSource LayoutSettingDataSource
        {
            get => _layoutSettingDataSource;

            set => SetProperty(ref _layoutSettingDataSource, value);
        }

        private TextSettingDataSource _textSettingDataSource;
        /// <summary>
        /// 日付設定データソース
        /// </summary>
        public TextSettingDataSource TextSettingDataSource
        {
            get => _textSettingDataSource;

            set => SetProperty(ref _textSettingDataSource, value);
        }

        private PaintSettingDataSource _paintSettingDataSource;
        /// <summary>
        /// ペイント設定データソース
        /// </summary>
        public PaintSettingDataSource PaintSettingDataSource
        {
            get => _paintSettingDataSource;

            set => SetProperty(ref _paintSettingDataSource, value);
        }

        private OvercoatSettingDataSource _overcoatSettingDataSource;
        /// <summary>
        /// オーバーコート設定データソース
        /// </summary>
        public OvercoatSettingDataSource OvercoatSettingDataSource
        {
            get => _overcoatSettingDataSource;

            set => SetProperty(ref _overcoatSettingDataSource, value);
        }

        private QrCodeSettingDataSource _qrCodeSettingDataSource;
        /// <summary>
        /// QRコードオプション設定データソース
        /// </summary>
        public QrCodeSettingDataSource QrCodeSettingDataSource
        {
            get => _qrCodeSettingDataSource;

            set => SetProperty(ref _qrCodeSettingDataSource, value);
        }

        private CornerSettingDataSource _cornerSettingDataSource;
        /// <summary>
        /// コーナー設定データソース
        /// </summary>
        public CornerSettingDataSource CornerSettingDataSource
        {
            get => _cornerSettingDataSource;
            set => SetProperty(ref _cornerSettingDataSource, value);
        }

        private string _paperTypeString;
        /// <summary>
        /// 紙選択メニューの隣に描くラベルの文字列
        /// </summary>
        public string PaperTypeString
        {
            get => _paperTypeString;

            set => SetProperty(ref _paperTypeString, value);
        }

        private bool _isQX10;
        /// <summary>
        /// XS-1以下のプリンタかどうか
        /// </summary>
        public bool IsQX10
        {
            get => _isQX10;

            set => SetProperty(ref _isQX10, value);
        }

        private bool _isMessageBarVisible;
        /// <summary>
        /// MessageBarの表示非表示
        /// </summary>
        public bool IsMessageBarVisible
        {
            get => _isMessageBarVisible;

            set => SetProperty(ref _isMessageBarVisible, value);
        }

        private string _messageBarText;
        /// <summary>
        /// MessageBarに表示する文言
        /// </summary>
        public string MessageBarText
        {
            get => _messageBarText;

            set => SetProperty(ref _messageBarText, value);
        }

        /// <summary>
        /// レイアウトクリエイター
        /// </summary>
        private LayoutCreator _creator;

        /// <summary>
        /// プレビュー生成タスク管理オブジェクト
        /// </summary>
        private AsyncTaskUtils<Stream> _previewTaskUtils;

        /// <summary>
        /// キャンセル可能なタスク
        /// </summary>
        private Task<Stream> _currentPreviewTask;

        /// <summary>
        /// ページ移動時に表示するプレビュー画像のキャッシュキー
        /// </summary>
        private LayoutKeyGenerator _previewCacheKey;

        /// <summary>
        /// Filled by OnDisappearing with the IDs of the non-null selected photos. It is null when
        /// SelectedPhotos was null at that moment.
        /// </summary>
        private List<string> _lastSelectedIds;

        // プレビュー画面にトリミング画像が存在する場合がある時に使うインデックス
        private int _trimmingIndex;

        // トリミング画面へ渡した時の描画行列 (戻った時に変更されたかを比べる)
        private AffineMatrix _trimmingDrawMatrix;

        // プレビュー画面に調整後の画像が存在する場合がある時に使うインデックス
        private int _adjustIndex;

        // プレビュー調整後の色設定
        private ColorAdjustSettings _colorAdjustSettings;
        /// <summary>
        /// Set by Initialize from the print settings' category, and shown as the page Title.
        /// </summary>
        private string _layoutTitleString;

        // プレビュー画面の写真が入れ替わる入れ替えのあるインデックス
        private int _swappingIndex;

        // ページ削除されたかどうか
        private bool _isPageDeleted = false;

        // Undo・RedoのUIの操作を1回だけ実験されるためのフラグ
        private bool _isUndoRedoExecuted = false;

        // Shuffle Undo・RedoのUIの操作を1回だけ実験されるためのフラグ
        private bool _isShuffleUndoRedoExecuted = false;

        // Paintツールの操作で使うスタック情報管理ハンドラ
        private PaintUndoRedoHandler _paintUndoRedoHandler;

        // シャッフル画面でのスタック情報管理ハンドラ
        private ReShuffleUndoRedoHandler _reShuffleUndoRedoHandler;

        // 写真自体の色調整をしたかどうか
        private bool _isImageColorAdjusted;

        /// <summary>
        /// Passed as the capacity of the paint undo/redo handler only; the reshuffle handler is
        /// created without a limit argument.
        /// </summary>
        private const int MaxUndoRedoCount = 30;

        // 初回ApperingかどうかのフラグB
        private bool _isFirstAppearing = true;
        // 再表示かどうかのフラグ
        private bool _isResumeAppearing = false;
        // RedoでPolylineを戻すか
        private bool _addPolylineByRedo;

        // 再レイアウト処理完了フラグ
        private bool _isExecuteDone;

        private const int WaitPreviewCancelTimeOut = 10000;
        /// <summary>
        /// Both voice interaction overrides return a fixed true for this page.
        /// </summary>
        public override bool VoiceInteractionConfirmDeselectAllPhotos { get { return true; } }
        public override bool VoiceInteractionUseLayoutCategoryFromPreference { get { return true; } }

        /// <summary>
        /// The backing fields for layout, root-panel and photo-selected state are written directly,
        /// so their setters' ChangeCanExcuteLayout calls do not run during construction. Only the
        /// paint and text sources are created here; the layout, overcoat, QR code and corner
        /// sources come from Initialize. OnAppearing subscribes to all six, so Initialize must run
        /// with a non-null parameter before the page appears.
        /// </summary>
        public LayoutPreviewViewModel()
        {
            // 各初期化
            _canExcuteLayout = true;
            _isRootSettingPanal = true;

            _isPhotoSelected = true;

            _messageBarText = string.Empty;

            _localPhotos = new List<ImageForm>();
            _previewTaskUtils = new AsyncTaskUtils<Stream>();
            _previewCacheKey = new LayoutKeyGenerator("Preview");
            // -1 marks that no trimmed image is pending; OnAppearing sets it back to -1 after
            // checking a returned trim.
            _trimmingIndex = -1;
            // -1 marks that no colour adjustment is pending; OnAppearing sets it back to -1 after
            // the comparison.
            _adjustIndex = -1;
            _paintUndoRedoHandler = new PaintUndoRedoHandler(MaxUndoRedoCount);
            _reShuffleUndoRedoHandler = new ReShuffleUndoRedoHandler();
            // nullで表示されないように初期化
            LayoutPreviewPageList = new LayoutPreviewPageList()
            {
                Items = new ObservableCollection<LayoutPreviewItem> { }
            };

            // One empty LayoutPreviewItem gives the bound list a page to show until the real
            // preview replaces it.
            LayoutPreviewPageList.Items.Add(new LayoutPreviewItem());

            PaintSettingDataSource = new PaintSettingDataSource();
            TextSettingDataSource = new TextSettingDataSource();

            // プリント/テスト印刷の入れ替え
            if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.XS1)
            {
                // Only XS1 sets IsQX10 to true, and that makes Initialize skip
                // UpdatePaperTypeLabel.
                this.PirntButtonText = LocalizeStrings.gl_Preview_Print;
                IsQX10 = true;
            }
            else if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.XS2)
            {
                this.PirntButtonText = LocalizeStrings.gl_Preview_Print;
                IsQX10 = false;
            }
            else
            {
                this.PirntButtonText = LocalizeStrings.gl_Preview_Print_Previw;
                IsQX10 = false;
            }

            // バックボタンを消しておく
            LeftBarButtonItem = new BarButtonItem
            {
                Icon = BarButtonItem.IconType.Home,
                Click = OnTappedHomeButton,
            };
            // A home button bound to OnTappedHomeButton takes the left bar slot, and the default
            // back button is hidden.
            IsHideLeftBackButton = true;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~LayoutPreviewViewModel()
        {
            // This runs on the finalizer thread. OnDisappearing already removes the same handler,
            // and removing a handler that is no longer attached has no effect on a standard C#
            // event.
            LayoutPreviewPageList.ChangeSelectDecorationItemEvent -= ShowSelectedDecorationItemMenu;
        }

        /// <summary>
        /// ナビゲーション画面の初期化処理
        /// </summary>
        /// <param name="param">引数情報</param>
        public override void Initialize(Object param)
        {
            // After the base call, a null param returns at once and leaves the layout, overcoat,
            // QR code and corner sources unset. Otherwise param must be a Dictionary<string,
            // object> with a PrintSettings under InitializeParamPrintSettingsKey. A missing key
            // throws KeyNotFoundException, and a value of another type throws
            // InvalidCastException.
            base.Initialize(param);

            if (param == null)
            {
                return;
            }
            // The begin and end calls on ignoring open voice interaction bracket the whole setup
            // below.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            var dict = (Dictionary<string, object>)param;
            var printSettings = (PrintSettings)dict[InitializeParamPrintSettingsKey];
            // A non-zero ConflictAttribute is accepted before the settings are handed to any data
            // source.
            if (printSettings.ConflictAttribute != 0)
            {
                printSettings.AcceptConflictAttributeChange();
            }

            _layoutTitleString = LayoutCategoryTitle.Get(printSettings.Category);

            Title = _layoutTitleString;
            List<string> disableList = new List<string>();
            // While an app-link open is processing, the select-photos operation is passed in as
            // disabled.
            if (!IsEnabledPhotoSelection)
            {
                disableList.Add(OperationItemKey.SelectPhotos.ToString());
            }
            // The layout and overcoat sources are stored through their backing fields, so they
            // raise no change. The QR code and corner sources below go through their setters and
            // do raise one.
            _layoutSettingDataSource = new LayoutSettingDataSource(printSettings, disableList);
            _overcoatSettingDataSource = new OvercoatSettingDataSource(printSettings);
            QrCodeSettingDataSource = new QrCodeSettingDataSource(printSettings);
            CornerSettingDataSource = new CornerSettingDataSource(printSettings);

            // The paper-type label is updated only when the printer is not XS1.
            if (!IsQX10)
            {
                UpdatePaperTypeLabel();
            }

            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        /// <summary>
        /// ナビゲーション画面の再初期化処理
        /// </summary>
        /// <param name="param">引数情報<</param>
        public override void ReInitialize(Object param)
        {
            // This handles parameters passed when the page is shown again. Every key is optional
            // and is checked with ContainsKey before it is read, so absent keys are skipped and do
            // not throw. A null param returns right after the base call.
            base.ReInitialize(param);

            if (param == null)
            {
                return;
            }
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            var dict = (Dictionary<string, object>)param;
            if (dict.ContainsKey("DontShowAgainChecked") && (bool)dict["DontShowAgainChecked"])
            {
                // Tips are disabled for the category that is current before any new settings below
                // are applied.
                TipsList.SetTipsToDisable(_layoutSettingDataSource.PrintSettings.Category);
            }

            // パラメータが存在したら、適用する
            var printSetting = dict.ContainsKey(InitializeParamPrintSettingsKey) ? (PrintSettings)dict[InitializeParamPrintSettingsKey] : null;
            if (printSetting != null)
            {
                // When replacement settings arrive, they are applied and the root attribute items
                // are rebuilt from them.
                ApplyNewPrintSettings(printSetting);
                _layoutSettingDataSource.SetRootAttributeItems();
            }

            // This category check runs after any replacement settings have been applied, so it
            // sees the new category.
            if (_layoutSettingDataSource.PrintSettings.Category == LayoutCategory.RackBook && dict.ContainsKey("IsFirstDisplay") && (bool)dict["IsFirstDisplay"])
            {
                ShowTipsIfNeeded(_layoutSettingDataSource.PrintSettings.Category);
            }
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        /// <summary>
        /// 画面遷移してきたタイミングで実行される処理
        /// </summary>
        public override void OnAppearing()
        {
            // Clearing and then beginning the ignore state brackets all of this method's work. The
            // matching end call is at the bottom of the method.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.ClearIgnoringOpenVoiceInteraction();
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
            base.OnAppearing();

            // 高さが変わったときに呼ばれる
            AppInfo.AddKeyboardChangeObserver(ChangeKeyboardHeight);

            // デコレーションツールの選択したとき呼ばれる
            LayoutPreviewPageList.ChangeSelectDecorationItemEvent += ShowSelectedDecorationItemMenu;

            // serviceに通知するので、イベント購読開始
            LayoutSettingDataSource.PropertyChanged += LayoutSettingDataSource_PropertyChanged;
            PaintSettingDataSource.PropertyChanged += PaintSettingDataSource_PropertyChanged;
            TextSettingDataSource.PropertyChanged += TextSettingDataSource_PropertyChanged;
            OvercoatSettingDataSource.PropertyChanged += OvercoatSettingDataSource_PropertyChanged;
            QrCodeSettingDataSource.PropertyChanged += QrCodeSettingDataSource_PropertyChanged;
            CornerSettingDataSource.PropertyChanged += CornerSettingDataSource_PropertyChanged;

            // After an Android OnResume, the whole refresh block is skipped and only the
            // subscriptions above are renewed. The flag is cleared at the end of this method.
            if (!_isResumeAppearing)
            {
                // viewmodelを使いまわしているので、戻ってきたときもバックボタンの表示をなくす
                IsSettingBackButton = false;

                _layoutSettingDataSource.SetRootAttributeItems();

                // プレビューリストが操作中であれば解除する
                if (LayoutPreviewPageList?.SelectedDecorationItem != null)
                {
                    // A decoration item that is still selected from an earlier visit is deselected
                    // before the preview is refreshed.
                    DeselectAllItem();
                }

                IsShuffleLayout = LayoutCategory.Shuffling == _layoutSettingDataSource.PrintSettings.Category;

                SetIsRootSettingPanal();

                // 初期選択時に選択した写真の情報を取得
                var isInitPreviewItem = IsChangedPhotos();

                // プレビュー再取得したいフラグ
                bool isResetPreview = isInitPreviewItem;

                IsZoom = false;

                // A non-null SwappingPhoto marks a return with a replacement photo. It is applied
                // only when _swappingIndex is inside the current image-form list.
                var trimmingImage = PhotoSelectionService.Instance.SwappingPhoto;
                var profisImageForms = LayoutPreviewPageList?.GetImageForms();
                if (trimmingImage != null && profisImageForms != null && _swappingIndex < profisImageForms.Count)
                {
                    // トリミング画面から戻ってきた場合は、フォトアイテムを差し替える
                    try
                    {
                        var imageForm = profisImageForms[_swappingIndex];

                        // && binds tighter than ||. A different non-null ID, such as "A" in the
                        // slot and "B" returned, triggers replacement. The same ID also triggers
                        // replacement when the slot's image form is not valid. The same ID with a
                        // valid form changes nothing.
                        if (trimmingImage.Id != null && imageForm.BaseImage.Id != trimmingImage.Id || (imageForm.BaseImage.Id == trimmingImage.Id && !imageForm.IsValid))
                        {
                            // 色調整は解除する
                            imageForm.ColorAdjustSettings?.Reset();

                            // 同じIDが存在するか
                            int index = -1;
                            // The replacement takes the old photo's place in SelectedPhotos so the
                            // selection order is kept. It is appended only when the old photo is
                            // not found there.
                            if (imageForm.BaseImage is IPhoto oldBaseImage)
                            {
                                index = PhotoSelectionService.Instance.SelectedPhotos.IndexOf(oldBaseImage);
                            }
                            if (0 <= index)
                            {
                                PhotoSelectionService.Instance.SelectedPhotos[index] = trimmingImage;
                            }
                            else
                            {
                                PhotoSelectionService.Instance.SelectedPhotos.Add(trimmingImage);
                            }

                            // The local photo in the same slot is reset and given the new base
                            // image only when IsSameIdImageLayout is false.
                            if (!IsSameIdImageLayout)
                            {
                                _localPhotos[_swappingIndex].Reset();
                                _localPhotos[_swappingIndex].BaseImage = (IBaseImage)trimmingImage;
                            }
                            isResetPreview = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged and not rethrown. The swap state below is still
                        // cleared, so the same swap is not retried on the next appearing.
                        DebugLog.Error(this, ex);
                    }
                }
                // Both are cleared after every check, so a later appearing does not apply the same
                // swap again.
                PhotoSelectionService.Instance.SwappingPhoto = null;
                _swappingIndex = 0;

                // トリミングから遷移してきた場合
                if (null != _trimmingDrawMatrix)
                {
                    var parentIndex = _trimmingIndex;

                    if (!LayoutPreviewPageList.GetLayoutPreviewItemImageform(parentIndex).Matrix.Equals(_trimmingDrawMatrix))
                    {
                        isResetPreview = true;
                    }
                    _trimmingIndex = -1;
                    _trimmingDrawMatrix = null;
                }

                // 色調整から遷移してきた場合
                if (null != _colorAdjustSettings)
                {
                    // A non-null settings object marks a return from colour adjustment. As with
                    // trimming, the preview is reset only if the image form's settings differ from
                    // the saved ones.
                    var parentIndex = _adjustIndex;

                    if (!LayoutPreviewPageList.GetLayoutPreviewItemImageform(parentIndex).ColorAdjustSettings.Equals(_colorAdjustSettings))
                    {
                        isResetPreview = true;
                    }
                    _colorAdjustSettings = null;
                    _adjustIndex = -1;
                }

                // The decision runs on a thread-pool thread and is not awaited, so OnAppearing
                // returns before the preview is rebuilt. Exceptions thrown inside the task are not
                // observed here.
                _ = System.Threading.Tasks.Task.Run(() =>
                {
                    // When nothing changed, the existing preview is kept and only the layout
                    // availability is recomputed.
                    if (!isResetPreview)
                    {
                        ChangeCanExcuteLayout();
                        return;
                    }

                    //写真差し替えフラグOFF(初回表示時・写真取捨選択の変更時・プリントサイズ等の変更時)はレイアウト制作から作り直し
                    LayoutPreviewPageList?.ChangeFullResetFlg(true);
                    // When the selected photos changed, the preview is rebuilt from the new
                    // selection. The call is not awaited, so the ChangeCanExcuteLayout call below
                    // can run before the rebuild finishes.
                    if (isInitPreviewItem)
                    {
                        // (Code of another program stood here: order, perspective and rack-book
                        // layouts that this app does not have.) The preview is rebuilt from the new
                        // selection on the main thread, as it changes UI-bound collections; its pages
                        // are made anew, and on the first appearing the tips are shown.
                        _ = OnAppResumeFromBackgroundAsync(true, true);
                    }
                    else
                    {
                        // When only a trim, colour adjustment or swap changed, the existing
                        // preview items are reset instead.
                        LayoutPreviewPageList.ResetPreviewItem();
                    }

                    ChangeCanExcuteLayout();
                });
            }

            // Cleared so that the next ordinary appearing runs the full refresh again.
            _isResumeAppearing = false;
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        /// <summary>
        /// 画面を去る時に実行される処理
        /// </summary>
        public override void OnDisappearing()
        {
            // This undoes each subscription made in OnAppearing.
            AppInfo.RemoveKeyboardChangeObserver();
            LayoutSettingDataSource.PropertyChanged -= LayoutSettingDataSource_PropertyChanged;
            PaintSettingDataSource.PropertyChanged -= PaintSettingDataSource_PropertyChanged;
            TextSettingDataSource.PropertyChanged -= TextSettingDataSource_PropertyChanged;
            OvercoatSettingDataSource.PropertyChanged -= OvercoatSettingDataSource_PropertyChanged;
            QrCodeSettingDataSource.PropertyChanged -= QrCodeSettingDataSource_PropertyChanged;
            CornerSettingDataSource.PropertyChanged -= CornerSettingDataSource_PropertyChanged;
            // Any preview task still running is cancelled, so it does not complete after the page
            // is gone.
            _previewTaskUtils.CancelTask();

            // 再取得するためのSelectedPhotoのIDを保存
            _lastSelectedIds = PhotoSelectionService.Instance.SelectedPhotos?.Where(x => x != null).Select(x => x.Id).ToList();

            // プレビューリスト選択イベント
            LayoutPreviewPageList.ChangeSelectDecorationItemEvent -= ShowSelectedDecorationItemMenu;

            base.OnDisappearing();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Only on Android does a resume mark the next OnAppearing as a resume, so that
            // OnAppearing skips its refresh block.
            if (Device.RuntimePlatform == Device.Android)
            {
                _isResumeAppearing = true;
            }
        }

        // (An OnBack of another program stood here: it went back a second time after the pop of
        // BaseViewModel.OnBack, through names this app does not have. The base OnBack is used.)
    }
}
