/*
 * Shows a modal carousel of tips chosen by the caller, plus a "don't show again" toggle.
 * Initialize reads a list of TipsType from the parameter dictionary. SettingPageContents sorts
 * that list in place and turns each entry into one page, and Position moves through the pages
 * within bounds while tracking IsLastPage. Done returns the tip list and the toggle's state under
 * the same keys the caller used, while Close returns the list with the toggle reported as false.
 * The back button is swallowed, so Done and Close are the only exits.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CarouselView.FormsPlugin.Abstractions;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Constants;
using FENLEDEX.ViewModels.ModelBase;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages
{
    public class TipsPageItem : BindableBase
    {
        private string _title;
        private string _description;
        private string _imageName;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        public string ImageName
        {
            get { return _imageName; }
            set { SetProperty(ref _imageName, value); }
        }
    }

    public class TipsViewModel : ApplicationVoiceInteractionViewModelBase
    {
        /// <summary>
        /// Pages follow these values in reverse order, so TrimPhoto tips come before DragPhoto
        /// tips.
        /// </summary>
        public enum TipsType
        {
            DragPhoto,
            TrimPhoto
        };

        /// <summary>
        /// The initialize and reinitialize list keys have the same text, so the returned dictionary
        /// carries the list under the key the caller passed it in.
        /// </summary>
        public const string InitializeParamTipsTypeListKey = "TipsTypeList";
        /// <summary>
        /// Its text equals the name of the DontShowAgainChecked property, and the setter of that
        /// property also passes it to SetProperty.
        /// </summary>
        public const string ReInitializeParamTipsDontShowAgainKey = "DontShowAgainChecked";
        public const string ReinitializeParamTipsTypeListKey = "TipsTypeList";

        private List<TipsPageItem> _pageItems;
        private int _position;
        private bool _isLastPage;
        private string _stepIndexImageName;
        private string _steptitle;
        private bool _dontShowAgainChecked;
        private string _dontShowAgainButtonText = FENLEDEX.Resources.Localize.LocalizeStrings.gl_Tips_Check_NoTipsAgain;
        private string _doneButtonText = FENLEDEX.Resources.Localize.LocalizeStrings.gl_OK;

        private ICommand _doneCommand;
        private ICommand _closeCommand;
        private ICommand _nextPageCommand;
        private ICommand _prevPageCommand;
        private ICommand _dontShowAgainCommand;

        /// <summary>
        /// Holds the caller's list instance itself; SettingPageContents sorts this instance, and
        /// both exit commands send it back.
        /// </summary>
        private List<TipsType> _tipsTypeList;

        public List<TipsPageItem> PageItems
        {
            get
            {
                return _pageItems;
            }
            set
            {
                SetProperty(ref _pageItems, value);
            }
        }
        public int Position
        {
            get
            {
                return _position;
            }
            set
            {
                // Like the quick start guide, this accepts only positions of existing tips.
                // Unlike that guide, there is no step header to update here.
                if (!((0 <= value) && (value < PageItems.Count)))
                {
                    return;
                }

                // PageItems must already be set. With 2 tips, 0 gives 2 <= 1 and false, while 1
                // gives 2 <= 2 and true.
                IsLastPage = PageItems.GetCount() <= value + 1;
                SetProperty(ref _position, value);
            }
        }
        public bool IsLastPage
        {
            get
            {
                return _isLastPage;
            }
            set
            {
                SetProperty(ref _isLastPage, value);
            }
        }
        public string StepIndexImageName
        {
            get
            {
                return _stepIndexImageName;
            }
            set
            {
                SetProperty(ref _stepIndexImageName, value);
            }
        }
        public string StepTitle
        {
            get
            {
                return _steptitle;
            }
            set
            {
                SetProperty(ref _steptitle, value);
            }
        }
        public bool DontShowAgainChecked
        {
            get
            {
                return _dontShowAgainChecked;
            }
            set
            {
                SetProperty(ref _dontShowAgainChecked, value, ReInitializeParamTipsDontShowAgainKey);
            }
        }
        public string DontShowAgainButtonText
        {
            get
            {
                return _dontShowAgainButtonText;
            }
            set
            {
                SetProperty(ref _dontShowAgainButtonText, value);
            }
        }
        public string DoneButtonText
        {
            get
            {
                return _doneButtonText;
            }
            set
            {
                SetProperty(ref _doneButtonText, value);
            }
        }
        public ICommand DoneCommand
        {
            get
            {
                if(_doneCommand == null)
                {
                    _doneCommand = new AsyncDelegateCommand(OnTappedDone);
                }
                return _doneCommand;
            }
        }
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new AsyncDelegateCommand(OnTappedClose);
                }
                return _closeCommand;
            }
        }
        public ICommand NextPageCommand
        {
            get
            {
                if (_nextPageCommand == null)
                {
                    _nextPageCommand = new DelegateCommand(ToNextPages);
                }
                return _nextPageCommand;
            }
        }
        public ICommand PrevPageCommand
        {
            get
            {
                if (_prevPageCommand == null)
                {
                    _prevPageCommand = new DelegateCommand(ToPrevPage);
                }
                return _prevPageCommand;
            }
        }
        public ICommand DontShowAgainCommand
        {
            get
            {
                if (_dontShowAgainCommand == null)
                {
                    _dontShowAgainCommand = new DelegateCommand(OnTappedDontShowAgain);
                }
                return _dontShowAgainCommand;
            }
        }

        /// <summary>
        /// Both voice interaction switches are fixed to true for this page.
        /// </summary>
        public override bool VoiceInteractionConfirmDeselectAllPhotos
        {
            get
            {
                return true;
            }
        }
        public override bool VoiceInteractionUseLayoutCategoryFromPreference
        {
            get
            {
                return true;
            }
        }

        public override void Initialize(object param)
        {
            base.Initialize(param);
            // With no parameter nothing is built: PageItems stays null and IsLastPage stays false.
            if (param == null)
            {
                return;
            }

            Dictionary<string, object> inputParam = (Dictionary<string, object>)param;
            // The dictionary must hold a List<TipsType> under "TipsTypeList"; if the key is
            // missing, the Dictionary indexer throws KeyNotFoundException.
            _tipsTypeList = (List<TipsType>)inputParam?[InitializeParamTipsTypeListKey];

            SettingPageContents(_tipsTypeList);
            // Position is never assigned here, so the setter never computes IsLastPage for the
            // first page; this line does instead. One tip makes the first page the last one, while
            // zero or several tips leave it false.
            IsLastPage = PageItems.Count == 1;
        }
        public override bool? OnBackButtonPressed()
        {
            return true;
        }

        #region -- Private Method --
        /// <summary>
        /// Sends back the list, already sorted in place, together with the current toggle state.
        /// </summary>
        private async Task OnTappedDone()
        {
            Dictionary<string, object> ReturnParam = new Dictionary<string, object>()
            {
                {ReinitializeParamTipsTypeListKey, _tipsTypeList},
                { ReInitializeParamTipsDontShowAgainKey, this.DontShowAgainChecked }
            };

            bool isModal = false;
            if (Device.RuntimePlatform == Device.Android)
            {
                isModal = true;
            }
            await PopModalAsync(ReturnParam, isModal);
        }
        /// <summary>
        /// Always reports the toggle as false, so closing discards a checked "don't show again".
        /// </summary>
        private async Task OnTappedClose()
        {
            Dictionary<string, object> ReturnParam = new Dictionary<string, object>()
            {
                {ReinitializeParamTipsTypeListKey, _tipsTypeList},
                {ReInitializeParamTipsDontShowAgainKey, false }
            };

            bool isModal = false;
            if (Device.RuntimePlatform == Device.Android)
            {
                isModal = true;
            }
            await PopModalAsync(ReturnParam, isModal);
        }
        private void ToNextPages()
        {
            Position += 1;
        }
        private void ToPrevPage()
        {
            Position -= 1;
        }
        /// <summary>
        /// Only flips the flag; the value leaves the page only when Done sends it back.
        /// </summary>
        private void OnTappedDontShowAgain()
        {
            DontShowAgainChecked = !DontShowAgainChecked;
        }
        /// <summary>
        /// Builds one page per list entry, duplicates included, so [DragPhoto, DragPhoto] gives two
        /// identical pages.
        /// </summary>
        private void SettingPageContents(List<TipsType> tipsTypes)
        {
            // The list is assigned before it is filled; List<T> raises no change notification for
            // the later Add calls.
            PageItems = new List<TipsPageItem>();
            // Sorts the caller's list in place in descending enum order: [DragPhoto, TrimPhoto]
            // becomes [TrimPhoto, DragPhoto], so the trimming tip is page 0.
            tipsTypes.Sort(delegate (TipsType x, TipsType y)
            {
                return y.CompareTo(x);
            });

            tipsTypes.ForEach(type =>
            {
                switch (type)
                {
                    case TipsType.DragPhoto:
                        PageItems.Add(new TipsPageItem
                        {
                            Title = string.Format(FENLEDEX.Resources.Localize.LocalizeStrings.gl_Tips_Title, FENLEDEX.Resources.Localize.LocalizeStrings.gl_Tips_Name_Swap_Photo),
                            Description = FENLEDEX.Resources.Localize.LocalizeStrings.gl_Tips_Detail_Swap_Photo,
                            ImageName = "ic_tips_swap_photo_image.png"
                        });
                        break;
                    case TipsType.TrimPhoto:
                        PageItems.Add(new TipsPageItem
                        {
                            Title = string.Format(FENLEDEX.Resources.Localize.LocalizeStrings.gl_Tips_Title, FENLEDEX.Resources.Localize.LocalizeStrings.gl_Tips_Name_Triming),
                            Description = FENLEDEX.Resources.Localize.LocalizeStrings.gl_Tips_Detail_Triming,
                            ImageName = "ic_tips_trimming_image.png"
                        });
                        break;
                    // A value outside the enum still yields a page, with an empty name in the
                    // title format and an empty description and image.
                    default:
                        PageItems.Add(new TipsPageItem
                        {
                            Title = string.Format(FENLEDEX.Resources.Localize.LocalizeStrings.gl_Tips_Title, string.Empty),
                            Description = string.Empty,
                            ImageName = string.Empty
                        });
                        break;
                }
            });
        }
        #endregion
    }
}
