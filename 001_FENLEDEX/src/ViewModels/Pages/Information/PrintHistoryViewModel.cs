/*
 * Backs the print history page: it loads the saved history images from
 * PrintHistoryService.Instance, filters them for the current printer type, and lets the user
 * select and delete items or open a preview and reprint one. The selected ids are kept in the
 * service's SelectedIds set. Every change to the selection or select mode writes to that set and
 * calls NotifyAll on the service. The visible list is first filled synchronously in the
 * constructor, then refreshed in the background by UpdateItemSource. The navigation bar buttons
 * and title are rebuilt by the IsSelectMode and IsAllSelected setters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Constants;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages.Information
{
	public class PrintHistoryViewModel : ApplicationViewModelBase
	{
		public const string HistoryImagesPropertyName = "HistoryImages";
		public const string IsDisplayNoHistoryLabelPropertyName = "IsDisplayNoHistoryLabel";

		bool _isSelectMode;
		int _selectedCount;
		string _selectedCountText;

		bool _isSelected;
		bool _isAllSelected;

		/// <summary>
		/// Cache of every history image from the service. FilterHistoryImages only re-enumerates it
		/// when it is null or empty, so later filters reuse the same cache.
		/// </summary>
		IEnumerable<HistoryImage> _allHistoryImages;
		/// <summary>
		/// Filtered list shown on the page. It starts as an empty list so SelectedCount and
		/// select-all can count it before the first load.
		/// </summary>
		IEnumerable<HistoryImage> _historyImages = new List<HistoryImage>();

		public bool IsSelectMode
		{
			get
			{
				return _isSelectMode;
			}
			set
			{
				SetProperty(ref _isSelectMode, value, nameof(IsSelectMode));

				// Mirrors the mode to the service before NotifyAll below, so item views read the
				// new mode.
				PrintHistoryService.Instance.IsSelectMode = value;
				var isDisabled = false;

				// Cleared first because only select mode has a Cancel button on the left.
				LeftBarButtonItem = null;
				if (value)
				{
					Title = LocalizeStrings.gl_PrintHistory_SelectItem_Title;
					RightBarButtonItem = new BarButtonItem
					{
						TitleText = LocalizeStrings.gl_PrintHistory_SelectItem_SelectAll,
						Click = OnPrintHistorySelectAllItems,
						IsDisabled = isDisabled
					};
					LeftBarButtonItem = new BarButtonItem
					{
						TitleText = LocalizeStrings.gl_Cancel,
						Click = OnPrintHistoryCancelSelection
					};
				}
				else
				{
					Title = LocalizeStrings.gl_PrintHistory_Title;
					// Outside select mode the Select button is disabled when the filter yields no
					// item. The call also updates IsDisplayNoHistoryLabel as a side effect.
					if (FilterHistoryImages(CancellationToken.None).Count < 1)
					{
						isDisabled = true;
					}
					RightBarButtonItem = new BarButtonItem
					{
						TitleText = LocalizeStrings.gl_PrintHistory_SelectItem,
						Click = OnPrintHistorySelectMode,
						IsDisabled = isDisabled
					};
				}
				PrintHistoryService.Instance.NotifyAll();
			}
		}

		public int SelectedCount
		{
			get
			{
				return _selectedCount;
			}
			set
			{
				SetProperty(ref _selectedCount, value, nameof(SelectedCount));

				// Example with 5 listed items: a count of 5 sets IsAllSelected, which turns the
				// right button into Deselect all. Dropping to 4 then clears IsAllSelected. A count
				// of 0 while all were selected calls OnPrintHistoryDeselectAllItems. That method
				// clears IsAllSelected first, so its nested reset of SelectedCount to 0 does not
				// come back here.
				SelectedCountText = string.Format(LocalizeStrings.gl_PrintHistory_SelectItem_Count, value);
				if (value >= 1)
				{
					IsSelected = true;
					if (_historyImages.Count() == value)
					{
						IsAllSelected = true;
					}
					if (IsAllSelected && value != _historyImages.Count())
					{
						IsAllSelected = false;
					}
				}
				else
				{
					IsSelected = false;
					if (IsAllSelected)
					{
						OnPrintHistoryDeselectAllItems();
					}
				}
			}
		}

		public string SelectedCountText
		{
			get
			{
				return _selectedCountText;
			}
			set
			{
				SetProperty(ref _selectedCountText, value, nameof(SelectedCountText));
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				SetProperty(ref _isSelected, value, nameof(IsSelected));
			}
		}

		public bool IsAllSelected
		{
			get
			{
				return _isAllSelected;
			}
			set
			{
				SetProperty(ref _isAllSelected, value, nameof(IsAllSelected));

				// True shows Deselect all. False rebuilds Select all only in select mode; outside
				// it the button set by IsSelectMode stays.
				if (value)
				{
					RightBarButtonItem = new BarButtonItem
					{
						TitleText = LocalizeStrings.gl_PrintHistory_SelectItem_DeselectAll,
						Click = OnPrintHistoryDeselectAllItems
					};
				}
				else if (IsSelectMode)
				{
					RightBarButtonItem = new BarButtonItem
					{
						TitleText = LocalizeStrings.gl_PrintHistory_SelectItem_SelectAll,
						Click = OnPrintHistorySelectAllItems
					};
				}
				PrintHistoryService.Instance.NotifyAll();
			}
		}

		public IEnumerable<HistoryImage> HistoryImages
		{
			get
			{
				return _historyImages;
			}
			set
			{
				SetProperty(ref _historyImages, value, HistoryImagesPropertyName);
			}
		}

		bool _isDisplayNoHistoryLabel;

		public bool IsDisplayNoHistoryLabel
		{
			get
			{
				return _isDisplayNoHistoryLabel;
			}
			set
			{
				SetProperty(ref _isDisplayNoHistoryLabel, value, IsDisplayNoHistoryLabelPropertyName);
			}
		}

		/// <summary>
		/// Runs the background filtering for UpdateItemSource and is cancelled in OnDisappearing
		/// and OnSleep.
		/// </summary>
		AsyncTaskUtils<IEnumerable<HistoryImage>> _taskUtils;

		/// <summary>
		/// A non-null value means a preview is open. OnBack is ignored then, and the hardware back
		/// button closes it.
		/// </summary>
		GridPreviewInfo _previewInfo;
		public GridPreviewInfo PreviewInfo
		{
			get
			{
				return _previewInfo;
			}
			set
			{
				SetProperty(ref _previewInfo, value);
			}
		}

		ICommand _singleTappedItemCommand = null;
		public ICommand SingleTappedItemCommand
		{
			get
			{
				if (_singleTappedItemCommand == null)
				{
					// The int argument is the item's index in _historyImages.
					_singleTappedItemCommand = new DelegateCommand<int>(OnSingleTappedItem);
				}
				return _singleTappedItemCommand;
			}
		}

		public ICommand PreviewViewTappedCommand
		{
			get;
		}

		ICommand _previewCancelCommand;
		public ICommand PreviewCancelCommand
		{
			get
			{
				if (_previewCancelCommand == null)
				{
					_previewCancelCommand = new DelegateCommand(OnPreviewCancelTapped);
				}
				return _previewCancelCommand;
			}
		}

		ICommand _previewActionCommand;
		public ICommand PreviewActionCommand
		{
			get
			{
				if (_previewActionCommand == null)
				{
					_previewActionCommand = new AsyncDelegateCommand<IBaseImage>(OnPreviewActionTapped);
				}
				return _previewActionCommand;
			}
		}

		/// <summary>
		/// Only read here, in OnBackButtonPressed, where true makes back presses do nothing.
		/// </summary>
		public bool IsPreviewCreating
		{
			get;
			set;
		}

		ICommand _confirmDeleteCommand;
		public ICommand ConfirmDeleteCommand
		{
			get
			{
				if (_confirmDeleteCommand == null)
				{
					_confirmDeleteCommand = new AsyncDelegateCommand(OnPrintHistoryConfirmDelete);
				}
				return _confirmDeleteCommand;
			}
		}

		public PrintHistoryViewModel()
		{
			Title = LocalizeStrings.gl_PrintHistory_Title;
			_taskUtils = new AsyncTaskUtils<IEnumerable<HistoryImage>>();

			// Filled synchronously so the IsSelectMode setter below can decide whether the Select
			// button is enabled.
			_historyImages = FilterHistoryImages(CancellationToken.None);
			IsSelectMode = false;

			// Starts each page instance with an empty shared selection.
			PrintHistoryService.Instance.SelectedIds = new HashSet<string>();
			UpdateItemSource();
		}

		public override void OnAppearing()
		{
			base.OnAppearing();

			// The count is not stored in the service, so it is rebuilt from the shared set's size.
			SelectedCount = PrintHistoryService.Instance.SelectedIds.Count;
		}

		public override void OnDisappearing()
		{
			_taskUtils.CancelTask();

			base.OnDisappearing();
		}

		public override void OnBack(object param = null, bool animated = true)
		{
			if (PreviewInfo != null) // Under preview
			{
				return;
			}
			base.OnBack(param, animated);
		}

		/// <summary>
		/// The order decides which state a back press leaves first: popup, then select mode, then
		/// preview creation, then the preview. Each handled case returns true instead of falling
		/// through to the base behaviour.
		/// </summary>
		public override bool? OnBackButtonPressed()
		{
			if (NavigationService.Instance.IsDisplayingPopup)
			{
				return true;
			}

			if (IsSelectMode) // In edit mode
			{
				IsSelectMode = false;
				// Clears the selection too, so reentering select mode starts empty.
				OnPrintHistoryDeselectAllItems();
				return true;
			}
			if (IsPreviewCreating) // In preview creating
			{
				return true;
			}
			if (PreviewInfo != null) // Under preview
			{
				PreviewInfo = null;
				return true;
			}

			return base.OnBackButtonPressed();
		}

		public override void OnSleep()
		{
			_taskUtils.CancelTask();

			base.OnSleep();
		}

		public override void OnResume()
		{
			base.OnResume();

			UpdateItemSource();
			SelectedCount = PrintHistoryService.Instance.SelectedIds.Count;
		}

		#region Private Method

		void UpdateItemSource()
		{
			// Not awaited: callers carry on with the old list, and HistoryImages is assigned from
			// a thread-pool thread when filtering finishes.
			Task.Run(async () =>
			{
				HistoryImages = await _taskUtils.RunTaskAsync((CancellationToken cancelToken) =>
				{
					return FilterHistoryImages(cancelToken);
				});
			});
		}

		/// <summary>
		/// Inkjet camera printers keep only histories saved with the same printer type. OHP and CP
		/// printers also keep histories saved as Common when their paper type is among the paper
		/// types the printer lists across all its categories. Common and unknown types get an empty
		/// list. Example on a CP printer: a Common history whose paper type is in that set is kept,
		/// but one saved with OHPPrinter is dropped.
		/// </summary>
		List<HistoryImage> FilterHistoryImages(CancellationToken cancelToken)
		{
			var historyImages = new List<HistoryImage>();

			if (_allHistoryImages == null || _allHistoryImages.Count() == 0)
			{
				_allHistoryImages = PrintHistoryService.Instance.EnumHistoryImages(cancelToken);
			}

			PrinterType type = ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;
			switch (type)
			{
				case PrinterType.InkjetCameraPrinter:
					{
						foreach (var history in _allHistoryImages)
						{
							if ((PrinterType)(Enum.Parse(typeof(PrinterType), history.PrintSettingAttributes[AttributeKey.CurrentPrinterType])) == type)
							{
								historyImages.Add(history);
							}
						}
						break;
					}
				case PrinterType.OHPPrinter:
				case PrinterType.CPPrinter:
					{
						var categories = PrintSettings.GetCategoryList(type);
						var paperTypesSet = new HashSet<PaperType>();
						foreach (var category in categories)
						{
							var paperTypes = PrintSettings.GetValueList<PaperType>(type, category, AttributeKey.PaperType);
							paperTypesSet.UnionWith(paperTypes);
						}
						foreach (var history in _allHistoryImages)
						{
							PrinterType historyType = (PrinterType)(Enum.Parse(typeof(PrinterType), history.PrintSettingAttributes[AttributeKey.CurrentPrinterType]));
							if (historyType == PrinterType.Common)
							{
								PaperType historyPaperType = (PaperType)Enum.Parse(typeof(PaperType), history.PrintSettingAttributes[AttributeKey.PaperType]);
								if (paperTypesSet.Contains(historyPaperType))
								{
									historyImages.Add(history);
								}
							}
							else
							{
								if (historyType == type)
								{
									historyImages.Add(history);
								}
							}
						}
						break;
					}
				case PrinterType.Common:
				default:
					{
						break;
					}
			}

			// Set on every call, including the calls from the IsSelectMode setter.
			IsDisplayNoHistoryLabel = (historyImages.Count() == 0);

			return historyImages;
		}

		void OnSingleTappedItem(int position)
		{
			var item = _historyImages.ElementAt(position);
			if (item == null)
			{
				return;
			}
			// Items whose image or JSON file no longer exists are ignored, both for selecting and
			// previewing.
			if (!FileEx.Exists(item.Path) || !FileEx.Exists(item.JSONPath))
			{
				return;
			}

			if (IsSelectMode)
			{
				// Toggles the id in the shared set and moves the count by one, so SelectedCount
				// tracks the set's size.
				if (PrintHistoryService.Instance.SelectedIds.Contains(item.Id))
				{
					PrintHistoryService.Instance.SelectedIds.Remove(item.Id);
					SelectedCount--;
				}
				else
				{
					PrintHistoryService.Instance.SelectedIds.Add(item.Id);
					SelectedCount++;
				}
				PrintHistoryService.Instance.NotifyAll();
			}
			else
			{
				PrinterType type = ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;
				var previewActionText = LocalizeStrings.gl_PrintHistory_Print_Preview;
				// OHP and inkjet camera printers get the gl_PrintHistory_Print label. Other types
				// keep gl_PrintHistory_Print_Preview.
				if (type == PrinterType.OHPPrinter || type == PrinterType.InkjetCameraPrinter)
				{
					previewActionText = LocalizeStrings.gl_PrintHistory_Print;
				}
				PreviewInfo = new GridPreviewInfo(item, LocalizeStrings.gl_Close, previewActionText);
			}
		}

		void OnPreviewCancelTapped()
		{
			PreviewInfo = null;
		}

		/// <summary>
		/// Checks come before any work. CP printers need CPIS to be openable and a paper label for
		/// the image, and the user is shown that paper in an alert. OHP and inkjet printers on
		/// Android need Wi-Fi access. After that, the image is refreshed in the service on a worker
		/// thread. CP then hands it to CPIS. OHP and inkjet open the print progress screen from the
		/// UI context.
		/// </summary>
		async Task OnPreviewActionTapped(IBaseImage item)
		{
			Dictionary<string, object> paramDict = null;

			IApplicationLinkManager linkManager = null;

			if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterType.CPPrinter)
			{
				linkManager = DependencyService.Get<IApplicationLinkManager>();
				if (!await ApplicationLink.CanOpenCPISAsync(linkManager))
				{
					return;
				}

				var paperTypeString = GetPaperTypeString(item as HistoryImage);
				if (paperTypeString == null)
				{
					// GetPaperTypeString returns null for paper types without a reprint label, so
					// those images stop here.
					throw new Exception("Invalid HistoryImage.");
				}
				await NavigationService.Instance.DisplayAlertAsync(string.Format(LocalizeStrings.ms_Confirm_Reprint_Paper, paperTypeString), LocalizeStrings.gl_OK);
			}
			else if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterType.OHPPrinter ||
					 ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterType.InkjetCameraPrinter)
			{
				if (Device.RuntimePlatform == Device.Android)
				{
					if (!await UIUtils.AccessWifi())
					{
						return;
					}
				}
			}

			await ExceptionUtils.CatchAsync(async () =>
			{
				var cancelTokenSource = new CancellationTokenSource();
				HistoryImage[] sendImages = null;
				// Opened files and voice interactions are ignored while printing is prepared; the
				// final callback ends both in reverse order.
				App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenFile();
				App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

				// The dialog's cancel action cancels the token later passed to OpenCPIS.
				await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Preparing, cancelTokenSource.Cancel, false);
				await Task.Run(() =>
				{
					PrintHistoryService.Instance.UpdateHistoryImage(item as HistoryImage);
					UpdateItemSource();
				}).ContinueWith((t) =>
				{
					if (t.IsFaulted)
					{
						// Rethrowing passes a fault through each continuation so the error handler
						// below receives it.
						throw t.Exception;
					}
					else
					{
						// The image sent is the first entry of the service's HistoryImageList
						// after UpdateHistoryImage.
						sendImages = new HistoryImage[1] { PrintHistoryService.Instance.HistoryImageList.First() };
						if (sendImages == null)
						{
							throw new Exception();
						}

						if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterType.CPPrinter)
						{
							ApplicationLink.OpenCPIS(linkManager, sendImages.ToArray(), cancelTokenSource.Token);
							SendLogAnalystPrintFrom();
						}
					}
				}).ContinueWith(async (t) =>
				{
					if (t.IsFaulted)
					{
						throw t.Exception;
					}
					else
					{
						await NavigationService.Instance.DissmissProgressDialog(false);
						if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterType.OHPPrinter ||
							ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterType.InkjetCameraPrinter)
						{
							AnalystLogger.PrintFromHistory = true;
							paramDict = new Dictionary<string, object>
								{
									{ "PrintImagesKey", sendImages.ToList() },
									{ "PrintSettingsKey", new List<PrintAttributes>() { new PrintAttributes(PrintHistoryService.Instance.PrintSettingAttributes, PrinterType.Common) } }
								};

							// The preview closes on this page before the print screen covers it.
							PreviewInfo = null;
							await NavigationService.Instance.PushModalAsync<PrintProgressViewModel>(paramDict);
						}
					}
				}, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
			}, async (t, e) =>
			{
				await NavigationService.Instance.DissmissProgressDialog(false);

				// A cancelled task closes the dialog with no alert. File IO errors report lack of
				// space, and other errors report an unknown error.
				if (t != ExceptionType.Cancel)
				{
					if (t == ExceptionType.FileIO)
					{
						await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Not_Enough_Space, LocalizeStrings.gl_OK);
					}
					else
					{
						await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unknown_Error, LocalizeStrings.gl_OK);
					}
				}
			}, () =>
			{
				// Runs after success or failure, so the preview is closed in both cases.
				PreviewInfo = null;
				App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
				App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenFile();
			});
		}

		/// <summary>
		/// Returns null for a null image, a missing JSON file, or a paper type without a label.
		/// Example: SL paper with the CommoditySquare layout gives the C square label. SL with a
		/// commodity layout other than square or petit seal gives null. SL with a non-commodity
		/// layout gives the plain C label.
		/// </summary>
		string GetPaperTypeString(HistoryImage historyImage)
		{
			if (historyImage == null)
			{
				return null;
			}

			string str = null;
			if (FileEx.Exists(historyImage.JSONPath))
			{
				var printAttributes = JSonUtils.DeserializeFromFile<PrintAttributes>(historyImage.JSONPath);
				switch (printAttributes.PaperType)
				{
					case PaperType.TypeA:
					case PaperType.TypeB:
					case PaperType.HerinoriA:
					case PaperType.HerinoriB:
					case PaperType.H_80:
					{
						break;
					}
					case PaperType.P:
					case PaperType.L:
					case PaperType.KG:
					{
						str = LocalizeStrings.gl_Confirm_Reprint_Paper_P;
						break;
					}
					case PaperType.HerinoriL:
					case PaperType.HerinoriKG:
					{
						str = LocalizeStrings.gl_Confirm_Reprint_Paper_L;
						break;
					}
					case PaperType.SL:
					{
						if (printAttributes.LayoutType.ToLayoutCategory() == LayoutCategory.Commodity)
						{
							if (printAttributes.LayoutType == LayoutType.CommoditySquare)
							{
								str = LocalizeStrings.gl_Confirm_Reprint_Paper_C_Square;
							}
							else if (printAttributes.LayoutType == LayoutType.CommodityPetitSeal)
							{
								str = LocalizeStrings.gl_Confirm_Reprint_Paper_C_Petit_Seal;
							}
						}
						else
						{
							str = LocalizeStrings.gl_Confirm_Reprint_Paper_C;
						}
						break;
					}
					case PaperType.C:
					{
						str = LocalizeStrings.gl_Confirm_Reprint_Paper_C;
						break;
					}
					default:
					{
						break;
					}
				}
			}
			return str;
		}

		void SendLogAnalystPrintFrom()
		{
			AnalystLogger.PrintFromHistory = true;
			AnalystLogger.SendLogAnalystPrintFrom();
		}

		void ResetSelectedCount()
		{
			// Does nothing on an empty set. Otherwise clearing it and writing 0 runs the
			// SelectedCount setter, which updates the text and IsSelected.
			if (PrintHistoryService.Instance.SelectedIds.Count > 0)
			{
				PrintHistoryService.Instance.SelectedIds.Clear();
				SelectedCount = PrintHistoryService.Instance.SelectedIds.Count;
			}
		}

		void OnPrintHistorySelectMode()
		{
			IsSelectMode = true;
		}

		void OnPrintHistorySelectAllItems()
		{
			// Set first so the right button turns into Deselect all before the count changes.
			IsAllSelected = true;

			foreach (var item in _historyImages)
			{
				// The set ignores duplicates, so the count below is the number of distinct ids.
				PrintHistoryService.Instance.SelectedIds.Add(item.Id);
			}
			SelectedCount = PrintHistoryService.Instance.SelectedIds.Count;
		}

		async Task OnPrintHistoryConfirmDelete()
		{
			// Each selected id is looked up in the displayed list and removed through the service.
			// Select mode is then left and the selection cleared. Temporary images are cleared
			// last, and the list is reloaded.
			if (await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Delete_PrintHistory, LocalizeStrings.gl_Yes, LocalizeStrings.gl_No))
			{
				foreach (var selectedId in PrintHistoryService.Instance.SelectedIds)
				{
					var item = _historyImages.First(x => x.Id == selectedId);
					PrintHistoryService.Instance.RemoveHistoryImage(item);
				}
				IsSelectMode = false;
				if (IsAllSelected)
				{
					OnPrintHistoryDeselectAllItems();
				}
				else
				{
					PrintHistoryService.Instance.SelectedIds.Clear();
					SelectedCount = PrintHistoryService.Instance.SelectedIds.Count;
				}
				PrintHistoryService.Instance.ClearTmpImages();
				UpdateItemSource();
			}
		}

		void OnPrintHistoryCancelSelection()
		{
			// Leaves select mode before clearing, so the Cancel button is gone when the selection
			// empties.
			IsSelectMode = false;
			OnPrintHistoryDeselectAllItems();
		}

		void OnPrintHistoryDeselectAllItems()
		{
			// Cleared before ResetSelectedCount so the SelectedCount setter does not call back
			// into this method.
			IsAllSelected = false;
			ResetSelectedCount();
		}

		#endregion
	}
}
