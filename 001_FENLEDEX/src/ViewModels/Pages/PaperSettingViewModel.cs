/*
 * Drives the paper-setting page for a print job. It reads the current layout, paper, finish and
 * auto-correction choices from per-category preferences, and it fills the page with a grouped item
 * list loaded once, on the first appearance, on a worker thread. Initialize must run first,
 * because the source page and layout category it stores decide everything after it. When the user
 * confirms, Done either opens photo-location selection with the new print settings (from Home) or
 * closes the modal and returns the settings (from LayoutPreview). Back navigation may first ask
 * before it drops the temporary photo selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models.Layout.LayoutOperation;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Models.Photo;
using FENLEDEX.Models.Preference;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// The other page-specific settings come from the dictionary passed to Initialize, under the
    /// string keys below.
    /// </summary>
    public class PaperSettingViewModel : ApplicationVoiceInteractionViewModelBase
    {
        public const string InitializeParamSourcePageKey = "SourcePage";

        public const string InitializeParamSourcePageHome = "Home";

        public const string InitializeParamSourcePageLayoutPreview = "LayoutPreview";

        public const string InitializeParamLayoutCategoryKey = "LayoutPreviewLayoutCategory";

        public const string InitializeParamLayoutPreviewTransisionModeKey = "LayoutPreviewTransisionMode";

        public const string InitializeParamEnableBackButtonKey = "EnableBackButton";

        private ICommand _doneCommand;

        /// <summary>
        /// Holds either InitializeParamSourcePageHome or InitializeParamSourcePageLayoutPreview. It
        /// picks the back behaviour, what Done does and whether deselecting photos needs
        /// confirming.
        /// </summary>
        private string _sourcePage;

        /// <summary>
        /// Only forwarded to the next page when Done is run from Home.
        /// </summary>
        private NavigationState _layoutPreviewTransisionNavigationState;

        private LayoutCategory _layoutCategory;

        /// <summary>
        /// A snapshot of the preference values taken in Initialize. Done compares the final
        /// settings with it to detect "nothing changed".
        /// </summary>
        private PaperSetting _defaultPaperSetting;

        /// <summary>
        /// Re-entrancy guard for ExecuteDone. It lets a second tap during the awaited navigation
        /// return at once, and it is reset in finally.
        /// </summary>
        private bool _isExecuteDone;

        public IEnumerable<PaperSettingItem> PaperSettingItems
        {
            get => _paperSettingItems;
            set => SetProperty(ref _paperSettingItems, value);
        }

        public ICommand DoneCommand
        {
            get
            {
                if (_doneCommand == null) _doneCommand = new DelegateCommand(ExecuteDone);
                return _doneCommand;
            }
        }

        public override bool VoiceInteractionUseLayoutCategoryFromPreference => true;

        public override bool VoiceInteractionConfirmDeselectAllPhotos
        {
            get
            {
                // Deselecting photos needs confirmation only when this page was opened from the
                // layout preview.
                if (_sourcePage == InitializeParamSourcePageLayoutPreview) return true;
                return false;
            }
        }

        public IEnumerable<PaperSettingItem> _paperSettingItems = new List<PaperSettingItem>();

        private bool _isFirstAppear = true;

        private bool _enableBackButton = true;

        public PaperSettingViewModel()
        {
            Title = LocalizeStrings.gl_PaperSettings_Title;
        }

        public override void Initialize(object param)
        {
            base.Initialize(param);

            if (param == null)
            {
                return;
            }

            var param_dict = param as Dictionary<string, object>;
            _sourcePage = (string)param_dict?[InitializeParamSourcePageKey];

            // The category selects which preferences and which item lists apply. If it is missing,
            // Undefined is used.
            _layoutCategory = param_dict.ContainsKey(InitializeParamLayoutCategoryKey)
              ? (LayoutCategory)param_dict[InitializeParamLayoutCategoryKey]
              : LayoutCategory.Undefined;
            _layoutPreviewTransisionNavigationState = param_dict.ContainsKey(InitializeParamLayoutPreviewTransisionModeKey)
                ? (NavigationState)param_dict[InitializeParamLayoutPreviewTransisionModeKey]
                : default(NavigationState);

            // When a parameter dictionary is given but has no EnableBackButton entry, this
            // evaluates to false, so OnBackButtonPressed swallows the key. The field stays true
            // only when param is null.
            _enableBackButton = param_dict.ContainsKey(InitializeParamEnableBackButtonKey)
              && (bool)param_dict[InitializeParamEnableBackButtonKey];

            if (_sourcePage == InitializeParamSourcePageLayoutPreview)
            {
                IsHideLeftBackButton = true;
            }
            else
            {
                // If a photo is being swapped, the temporary selection starts empty. Otherwise it
                // starts as a copy of the confirmed selection, so edits here do not touch
                // SelectedPhotos until committed.
                if (PhotoSelectionService.Instance.SwappingPhoto != null)
                {
                    PhotoSelectionService.Instance.TempSelectedPhotos.Clear();
                }
                else
                {
                    PhotoSelectionService.Instance.TempSelectedPhotos = new System.Collections.ObjectModel.ObservableCollection<IPhoto>(PhotoSelectionService.Instance.SelectedPhotos);
                }

                IsHideLeftBackButton = false;
            }

            // Captured after _layoutCategory is set, because every preference lookup is keyed by
            // that category.
            _defaultPaperSetting = GetCurrentPaperSetting();
        }

        public override void ReInitialize(object param)
        {
            base.ReInitialize(param);
        }

        public override async void OnAppearing()
        {
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.ClearIgnoringOpenVoiceInteraction();

            base.OnAppearing();

            // The list is built only once. Later appearances keep whatever items were loaded the
            // first time.
            if (_isFirstAppear)
            {
                _isFirstAppear = false;
                PaperSettingItems = await GetPaperSettingItems();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Always returns true, so the platform never performs its own back navigation. From the
        /// layout preview, back acts like Done, so any changed settings still go back to the
        /// caller.
        /// </summary>
        public override bool? OnBackButtonPressed()
        {
            if (!_enableBackButton) return true;

            if (_sourcePage == InitializeParamSourcePageLayoutPreview)
            {
                ExecuteDone();
            }
            else
            {
                OnBack();
            }

            return true;
        }

        /// <summary>
        /// Flattens groups into one list: a header item carrying GroupKey and GroupHeaderText, then
        /// that group's detail items. For example, two groups with 3 and 2 details give 7 items.
        /// </summary>
        private async Task<List<PaperSettingItem>> GetPaperSettingItems()
        {
            var items = new List<PaperSettingItem>();

            return (await Task.Run(() =>
            {
                var printerType = ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;
                var list = PaperSettingListGetter.GetPaperSettingList(printerType, _layoutCategory);

                // If there is no list or it has no items, the result is an empty list rather than
                // null.
                if (list?.Items != null)
                {
                    foreach (var item in list.Items)
                    {
                        var header = new PaperSettingItem()
                        {
                            GroupKey = item.DetailListKey,
                            GroupHeaderText = item.Caption,
                        };

                        items.Add(header);

                        var detailList = PaperSettingItemListGetter.GetList(printerType, _layoutCategory, item.DetailListKey);
                        items.AddRange(detailList.Items);
                    }
                }

                return items;
            }))?.ToList();
        }

        public override async void OnBack(object param = null, bool animated = true)
        {
            var isBackPossible = true;

            // A non-empty temporary selection is discarded only after the user confirms. Answering
            // No keeps the user on this page with the selection intact.
            if (PhotoSelectionService.Instance.TempSelectedPhotos.Count > 0)
            {
                var result = await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Deselect_All_Photos, LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);
                if (result)
                {
                    PhotoSelectionService.Instance.TempSelectedPhotos.Clear();
                    // Cached cloud image downloads are dropped together with the selection.
                    CloudPhotoProvider.ClearDownloadImage();
                }
                else
                {
                    isBackPossible = false;
                }
            }

            if (isBackPossible)
            {
                // The loaded items are handed back to the getter before leaving the page.
                PaperSettingItemListGetter.ReleaseList((System.Collections.Generic.List<PaperSettingItem>)_paperSettingItems);
                base.OnBack(null, true);
            }
        }

        private async void ExecuteDone()
        {
            if (_isExecuteDone)
            {
                return;
            }

            _isExecuteDone = true;

            try
            {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

                // Does nothing unless the paper-setting page is still the top page. The finally
                // block still releases the guard and the voice-interaction hold.
                if (NavigationService.Instance.CurrentPage.GetType() != typeof(Views.Pages.PaperSettingPage)) return;

                var printerType = ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;
                var paperSetting = GetCurrentPaperSetting();
                var printSettings = new PrintSettings(printerType, _layoutCategory, paperSetting);

                if (_sourcePage == InitializeParamSourcePageHome)
                {
                    var dic = new Dictionary<string, object> {
                        { InitializeParamSourcePageKey, "PaperSetting" },
                        { "LayoutPreviewPrintSettings", printSettings },
                        { InitializeParamLayoutPreviewTransisionModeKey, _layoutPreviewTransisionNavigationState },
                        { InitializeParamEnableBackButtonKey, true },
                        { "IsSkipConfirmCancelPhotos", true },
                    };
                    await NavigationService.Instance.PushAsync<PhotoLocationSelectViewModel>(dic);
                }
                else if (_sourcePage == InitializeParamSourcePageLayoutPreview)
                {
                    // If nothing changed since Initialize, a null PrintSettings is returned, so
                    // the caller can tell there is nothing new. Equality follows
                    // PaperSetting.Equals.
                    if (paperSetting.Equals(_defaultPaperSetting))
                    {
                        printSettings = null;
                    }

                    var dic = new Dictionary<string, object> {
                        { "PrintSettings", printSettings },
                    };

                    // Closes this modal page without animation and passes back the result
                    // dictionary.
                    await PopModalAsync(dic, false);
                }

                PaperSettingItemListGetter.ReleaseList((System.Collections.Generic.List<PaperSettingItem>)_paperSettingItems);
            }
            finally
            {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
                _isExecuteDone = false;
            }
        }

        /// <summary>
        /// Each of the four values is the stored preference for this category, falling back to the
        /// printer type's default. Enum.Parse throws if the stored text names no member of the
        /// enum.
        /// </summary>
        private PaperSetting GetCurrentPaperSetting()
        {
            var printerType = ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;

            var defaultLayoutType = PrintSettings.GetDefaultValue(_layoutCategory, AttributeKey.LayoutType, printerType);
            var layout = (LayoutType)System.Enum.Parse(typeof(LayoutType), PrintSettingsPreference.Get(_layoutCategory, AttributeKey.LayoutType, defaultLayoutType.ToString()));

            var defaultPaperType = PrintSettings.GetDefaultValue(_layoutCategory, AttributeKey.PaperType, printerType);
            var paper = (PaperType)System.Enum.Parse(typeof(PaperType), PrintSettingsPreference.Get(_layoutCategory, AttributeKey.PaperType, defaultPaperType.ToString()));

            var defaultPrintFinishType = PrintSettings.GetDefaultValue(_layoutCategory, AttributeKey.PrintFinishType, printerType);
            var printFinish = (PrintFinishType)System.Enum.Parse(typeof(PrintFinishType), PrintSettingsPreference.Get(_layoutCategory, AttributeKey.PrintFinishType, defaultPrintFinishType));

            var defaultValue = PrintSettings.GetDefaultValue(_layoutCategory, AttributeKey.AutoCorrection, printerType);
            var autoCorrection = (AutoCorrectionOnPrinterSide)System.Enum.Parse(typeof(AutoCorrectionOnPrinterSide), PrintSettingsPreference.Get(_layoutCategory, AttributeKey.AutoCorrection, defaultValue));

            return new PaperSetting
            {
                Layout = layout,
                Paper = paper,
                PrintFinish = printFinish,
                AutoCorrectionOnPrinterSide = autoCorrection,
            };
        }
    }
}
