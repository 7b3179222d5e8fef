/*
 * Handles a voice-assistant request in one of two ways. A printer-manual request opens the manual
 * page. Any other request clears the photo selection, rebuilds print settings from saved
 * preferences and the printer's defaults, and then navigates to photo selection with the request
 * attached. Derived view models can override VoiceInteractionConfirmDeselectAllPhotos to ask the
 * user before the selection is discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEDEX.Models.VoiceInteraction;
using FENLEDEX.Library.Log;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Models.Preference;
using FENLEDEX.iOS.Models.Photo;
using FENLEDEX.ViewModels.Pages.Information;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Photo;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;

namespace FENLEDEX.ViewModels.ModelBase
{
    public class ApplicationVoiceInteractionViewModelBase : ApplicationViewModelBase
    {

        /// <summary>
        /// This is async void, so callers cannot await it and cannot catch its exceptions.
        /// </summary>
        public virtual async void ExecVoiceInteractionActivity(IVoiceInteractionParameters viParameters)
        {
            // The manual path returns early: it does not set the processing flag and does not
            // touch the photo selection.
            if (viParameters.GetIntentType() == VoiceInteractionIntentType.OpenPrinterManual)
            {
                // A tips popup is closed first so the manual page is pushed on top of the regular
                // page, not over the popup.
                if (NavigationService.Instance.IsDisplayingTipsPopup)
                    await NavigationService.Instance.PopModalAsync();

                var manualParameters = new Dictionary<string, object>
                {
                    { "ExecuteVoiceInteraction", true }
                };
                await NavigationService.Instance.PushAsync<PrinterManualViewModel>(manualParameters);
                return;
            }

            // This flag is raised before any prompt or navigation. It is lowered only when the
            // user declines the confirmation below.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsVoiceInteractionInProcessing = true;

            if (this.VoiceInteractionConfirmDeselectAllPhotos)
            {
                var result = await NavigationService.Instance.DisplayAlertAsync(
                        FENLEDEX.Resources.Localize.LocalizeStrings.ms_Confirm_Deselect_All_Photos_Siri,
                        FENLEDEX.Resources.Localize.LocalizeStrings.gl_Yes,
                        FENLEDEX.Resources.Localize.LocalizeStrings.gl_No);
                // If the user declines, nothing has been cleared yet, so lowering the flag and
                // returning leaves the current selection as it was.
                if (!result)
                {
                    App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsVoiceInteractionInProcessing = false;
                    return;
                }
            }

            // The modal page is popped without animation before the tips popup is closed, so both
            // can be dismissed one after the other.
            if (NavigationService.Instance.IsDisplayingModalPage)
                await NavigationService.Instance.PopModalAsync(animated: false);
            if (NavigationService.Instance.IsDisplayingTipsPopup)
                await NavigationService.Instance.PopModalAsync();

            // Only PrintPhotos supplies a directory, the temporary voice-interaction folder. Every
            // other intent passes an empty string.
            string directoryId = "";
            // The layout category is saved before navigating, so later code can read the category
            // this request used.
            PreferenceUtil.Save("VoiceInteractionDisplayLayoutCategory", viParameters.GetLayoutCategory().ToString());

            var layoutCategory = viParameters.GetLayoutCategory();
            if (viParameters.GetIntentType() == VoiceInteractionIntentType.PrintPhotos)
                directoryId = PathEx.GetDirectoryPath(DirectoryKey.TmpVoiceInteraction);

            // The swap target and both selection lists are reset before the category is set, so no
            // photo chosen under the old category carries over.
            PhotoSelectionService.Instance.SwappingPhoto = null;
            PhotoSelectionService.Instance.SelectedPhotos.Clear();
            PhotoSelectionService.Instance.TempSelectedPhotos.Clear();
            PhotoSelectionService.Instance.SelectedLayoutCategory = layoutCategory;

            var photoLocation = new PhotoLocation
            {
                Id = "VoiceInteractionReceive",
                AlbumId = string.Empty,
                IsLocal = true
            };

            var printerType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;

            var layoutDefalutValue = PrintSettings.GetDefaultValue(layoutCategory, AttributeKey.LayoutType, printerType);
            // Each setting takes the saved preference and falls back to the printer's default.
            // Enum.Parse throws if the stored text does not name a member of the enum.
            var layout = (LayoutType)Enum.Parse(typeof(LayoutType), PrintSettingsPreference.Get(layoutCategory, AttributeKey.LayoutType, layoutDefalutValue.ToString()));
            var paperDefalutValue = PrintSettings.GetDefaultValue(layoutCategory, AttributeKey.PaperType, printerType);
            var paper = (PaperType)Enum.Parse(typeof(PaperType), PrintSettingsPreference.Get(layoutCategory, AttributeKey.PaperType, paperDefalutValue.ToString()));
            // A saved paper type that the current printer no longer lists for this category is
            // replaced by the default and saved again. The next read then returns a supported
            // value.
            if (!PrintSettings.GetStringValueList(
                printerType,
                layoutCategory,
                AttributeKey.PaperType).Contains(paper.ToString())
            )
            {
                paper = (PaperType)Enum.Parse(typeof(PaperType), paperDefalutValue);
                PrintSettingsPreference.Set(layoutCategory, AttributeKey.PaperType, paperDefalutValue);
            }
            var printFinishDefalutValue = PrintSettings.GetDefaultValue(layoutCategory, AttributeKey.PrintFinish, printerType);
            var printFinish = (PrintFinishType)Enum.Parse(typeof(PrintFinishType), PrintSettingsPreference.Get(layoutCategory, AttributeKey.PrintFinish, printFinishDefalutValue));
            var autoCorrectionOnPrinterSideDefalutValue = PrintSettings.GetDefaultValue(layoutCategory, AttributeKey.AutoCorrectionOnPrinterSide, printerType);
            var autoCorrectionOnPrinterSide = (AutoCorrectionOnPrinterSide)Enum.Parse(typeof(AutoCorrectionOnPrinterSide), PrintSettingsPreference.Get(layoutCategory, AttributeKey.AutoCorrectionOnPrinterSide, autoCorrectionOnPrinterSideDefalutValue));

            var paperSetting = new PaperSetting
            {
                Layout = layout,
                Paper = paper,
                PrintFinish = printFinish,
                AutoCorrectionOnPrinterSide = autoCorrectionOnPrinterSide
            };

            var layoutPreviewPrintSettings = new PrintSettings(
                printerType,
                layoutCategory,
                paperSetting);

            // These keys are the parameters handed to the photo selection page. The photo location
            // marks the photos as local voice-interaction input rather than an album.
            var nParameters = new Dictionary<string, object>
            {
                { "PhotoLocation", photoLocation },
                { "DirectoryId", directoryId ?? "" },
                { "AcquiredPhotoListIsLast", true },
                { "LayoutPreviewPrintSettings", layoutPreviewPrintSettings },
                { "LayoutPreviewTransisionMode", NavigationState.Push },
                { "VoiceInteractionParameters", viParameters }
            };
            // Pages above the root are removed, so after this push the photo selection page sits
            // directly on the root.
            await NavigationService.Instance.PushAsyncAndRemoveUntilRoot<ViewModels.Pages.PhotoSelectViewModel>(nParameters);
        }

        /// <summary>
        /// The base returns false, so no confirmation is shown unless a subclass overrides this.
        /// </summary>
        public virtual bool VoiceInteractionConfirmDeselectAllPhotos
        {
            get => false;
        }

        /// <summary>
        /// The base returns false; subclasses override it to return true.
        /// </summary>
        public virtual bool VoiceInteractionUseLayoutCategoryFromPreference
        {
            get => false;
        }

    }
}
