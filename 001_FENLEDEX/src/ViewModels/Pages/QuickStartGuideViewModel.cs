/*
 * Shows a paged quick start guide whose pages and step header depend on the printer type passed to
 * Initialize. SettingPageContents builds the page list and sets Position to 0. Every Position
 * change goes through the setter, which keeps the index inside the list, recomputes IsLastPage and
 * calls UpdateStepLayout to set the step image and title. The next and previous commands only add
 * or subtract one and rely on that check. Done and Cancel close the modal guide with an OK or
 * Cancel response, and the hardware back button is swallowed, so those are the only ways out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CarouselView.FormsPlugin.Abstractions;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Constants;
using FENLEDEX.ViewModels.ModelBase;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// One carousel page: a localized description and the file name of its image; both setters go
    /// through SetProperty so bound views update.
    /// </summary>
    public class QuickStartGuidePageItem : BindableBase
    {
        private string _description;
        private string _imageName;

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                SetProperty(ref _description, value);
            }
        }
        public string ImageName
        {
            get
            {
                return _imageName;
            }
            set
            {
                SetProperty(ref _imageName, value);
            }
        }
    }

    public class QuickStartGuideViewModel : ApplicationViewModelBase
    {
        private List<QuickStartGuidePageItem> _pageItems;
        private int _position;
        private bool _isLastPage;
        private string _stepIndexImageName;
        private string _steptitle;
        /// <summary>
        /// Starts as the localized OK text; nothing in this class changes it.
        /// </summary>
        private string _doneButtonText = FENLEDEX.Resources.Localize.LocalizeStrings.gl_OK;

        private ICommand _doneCommand;
        private ICommand _cancelCommand;
        private ICommand _nextPageCommand;
        private ICommand _prevPageCommand;

        /// <summary>
        /// Set in Initialize; it selects both the page list and the step headers.
        /// </summary>
        private PrinterTypeConstans.PrinterType _printerType;

        public List<QuickStartGuidePageItem> PageItems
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
                // Out-of-range values are silently ignored, so prev on page 0 stays put. The check
                // rejects value == Count, one past the last page, since that index has no step
                // header. Example with 7 QX10 pages: 7 is ignored, and next on the last page stays put.
                if (!((0 <= value) && (value < PageItems.Count)))
                {
                    return;
                }

                // PageItems must already be set before Position is assigned. A page is last when
                // value + 1 reaches the count: with 7 pages, 6 gives 7 <= 7 and true, 5 gives 7 <=
                // 6 and false; the single CP1500 page is last at 0.
                IsLastPage = PageItems.GetCount() <= value + 1;
                // The flag and the header change before _position does, so both are already
                // current when the Position change is announced, and setting the same index again
                // still reruns them.
                UpdateStepLayout(position: value);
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
                if (_doneCommand == null)
                {
                    _doneCommand = new AsyncDelegateCommand(OnTappedDone);
                }
                return _doneCommand;
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new AsyncDelegateCommand(OnTappedCancel);
                }
                return _cancelCommand;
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

        /// <summary>
        /// Without a parameter _printerType keeps its enum default.
        /// </summary>
        public override void Initialize(object param)
        {
            base.Initialize(param);
            if (param != null)
            {
                _printerType = (PrinterTypeConstans.PrinterType)param;
            }

            // The page list must exist before any Position assignment; SettingPageContents already
            // sets Position to 0, and the next line then sets the header for the current Position
            // again.
            SettingPageContents();
            UpdateStepLayout(position: Position);
        }

        /// <summary>
        /// Always returns true and never closes the guide; only Done and Cancel leave.
        /// </summary>
        public override bool? OnBackButtonPressed()
        {
            return true;
        }

        #region -- Private Method --
        /// <summary>
        /// Removes hyphens so the locale identifier fits a file name: "en-US" becomes "enUS", and
        /// the CP1500 image becomes img_man_cp2_qr_03_enUS.png.
        /// </summary>
        private string LocaleIdentifer
        {
            get
            {
                return FENLEDEX.Resources.Localize.LocalizeStrings.LocaleIdentifer.Replace("-","");
            }
        }
        /// <summary>
        /// Answers OK to the caller; on Android isModal is true.
        /// </summary>
        private async Task OnTappedDone()
        {
            Dictionary<string, string> ReturnParam = new Dictionary<string, string>()
            {
                {"SourcePage", "QuickStartGuide"},
                {"QuickStartResponse", "OK"}
            };
            
            bool isModal = false;
            if (Device.RuntimePlatform == Device.Android)
            {
                isModal = true;
            }
            await PopModalAsync(ReturnParam, isModal);
        }
        /// <summary>
        /// Same as Done but answers Cancel; nothing else about the guide's state is sent back.
        /// </summary>
        private async Task OnTappedCancel()
        {
            Dictionary<string, string> ReturnParam = new Dictionary<string, string>()
            {
                {"SourcePage", "QuickStartGuide"},
                {"QuickStartResponse", "Cancel"}
            };
            
            bool isModal = false;
            if (Device.RuntimePlatform == Device.Android)
            {
                isModal = true;
            }
            await PopModalAsync(ReturnParam, isModal);
        }
        /// <summary>
        /// Moving past the last page is dropped by the Position setter, so there is no wrap-around.
        /// </summary>
        private void ToNextPages()
        {
            Position += 1;
        }
        /// <summary>
        /// On the first page the result -1 is rejected by the setter and the page stays.
        /// </summary>
        private void ToPrevPage()
        {
            Position -= 1;
        }
        /// <summary>
        /// Maps a page index to a step header. QX10 groups its seven pages into four steps (0
        /// power, 1 to 3 paper, 4 and 5 ink, 6 QR), each with its own index image. A position with
        /// no case leaves the previous header in place, and printer types other than QX10 and
        /// CP1500 set nothing.
        /// </summary>
        private void UpdateStepLayout(int position)
        {
            switch (_printerType)
            {
                case PrinterTypeConstans.PrinterType.QX10:
                    switch (position)
                    {
                        case 0: // Power
                            StepIndexImageName = "img_man_navi_01.png";
                            StepTitle = FENLEDEX.Resources.Localize.LocalizeStrings.gl_QuickStart_QX10_Power_Title;
                            break;
                        case 1: // Paper
                        case 2:
                        case 3:
                            StepIndexImageName = "img_man_navi_02.png";
                            StepTitle = FENLEDEX.Resources.Localize.LocalizeStrings.gl_QuickStart_QX10_Paper_Title;
                            break;
                        case 4: // Ink
                        case 5:
                            StepIndexImageName = "img_man_navi_03.png";
                            StepTitle = FENLEDEX.Resources.Localize.LocalizeStrings.gl_QuickStart_QX10_Ink_Title;
                            break;
                        case 6: // QR
                            StepIndexImageName = "img_man_navi_04.png";
                            StepTitle = FENLEDEX.Resources.Localize.LocalizeStrings.gl_QuickStart_QX10_QR_Title;
                            break;

                    }
                    break;
                case PrinterTypeConstans.PrinterType.CP1500:
                    switch (position)
                    {
                        case 0: // QR
                            // The single CP1500 page has no step index image, only a title.
                            StepIndexImageName = null;
                            StepTitle = FENLEDEX.Resources.Localize.LocalizeStrings.gl_QuickStart_CP1500_QR_Title;
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// QX10 gets seven fixed pages, one for each position handled in UpdateStepLayout, so
        /// indexes 0 to 6 line up with those cases. CP1500 gets one page whose image name depends
        /// on the current locale.
        /// </summary>
        private void SettingPageContents()
        {
            switch (_printerType)
            {
                case PrinterTypeConstans.PrinterType.QX10:
                    PageItems = new List<QuickStartGuidePageItem>()
                    {
                        new QuickStartGuidePageItem
                        {
                            Description = FENLEDEX.Resources.Localize.LocalizeStrings.gl_Manual_QX10_Print_Step1,
                            ImageName = "img_man_qx10_print_01.png"
                        },
                        new QuickStartGuidePageItem
                        {
                            Description = FENLEDEX.Resources.Localize.LocalizeStrings.gl_Manual_QX10_Paper_Step1,
                            ImageName = "img_man_qx10_paper_01.png"
                        },
                        new QuickStartGuidePageItem
                        {
                            Description = FENLEDEX.Resources.Localize.LocalizeStrings.gl_Manual_QX10_Paper_Step2,
                            ImageName = "img_man_qx10_paper_02.png"
                        },
                        new QuickStartGuidePageItem
                        {
                            Description = FENLEDEX.Resources.Localize.LocalizeStrings.gl_Manual_QX10_Paper_Step3,
                            ImageName = "img_man_qx10_paper_03.png"
                        },
                        new QuickStartGuidePageItem
                        {
                            Description =FENLEDEX.Resources.Localize.LocalizeStrings.gl_Manual_QX10_Ink_Step1,
                            ImageName = "img_man_qx10_ink_11.png"
                        },
                        new QuickStartGuidePageItem
                        {
                            Description = FENLEDEX.Resources.Localize.LocalizeStrings.gl_Manual_QX10_Ink_Step3,
                            ImageName = "img_man_qx10_ink_03.png"
                        },
                        new QuickStartGuidePageItem
                        {
                            Description = FENLEDEX.Resources.Localize.LocalizeStrings.gl_QuickStart_QX10_QR_Step1,
                            ImageName = "img_man_qx10_qr_01.png"
                        }
                    };

                    break;
                case PrinterTypeConstans.PrinterType.CP1500:
                    PageItems = new List<QuickStartGuidePageItem>()
                    {
                        new QuickStartGuidePageItem
                        {
                            Description = FENLEDEX.Resources.Localize.LocalizeStrings.gl_QuickStart_CP1500_QR_Content,
                            ImageName = "img_man_cp2_qr_03_"+ LocaleIdentifer + ".png"
                        }
                    };

                    break;
            }
            // Resets to the first page, which also sets IsLastPage and the first step header
            // through the setter.
            Position = 0;
        }
        #endregion
    }
}
