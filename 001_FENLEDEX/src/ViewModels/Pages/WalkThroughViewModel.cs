/*
 * Drives a paged walkthrough. Initialize receives a string dictionary whose Mode value picks one
 * fixed set of pages, each a description plus an image name, and for manual modes also the page
 * title. Position is the current page index bound to the carousel, and every accepted change to it
 * recomputes IsLastPage. The next and previous commands just add or subtract one and rely on the
 * Position setter to reject out-of-range values. Building the pages always resets Position to 0,
 * and this happens again on Android after an orientation change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CarouselView.FormsPlugin.Abstractions;
using FENLEDEX.Common.Binding;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Resources.Localize;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages
{
	public class WalkThroughViewModel : FENLEDEX.ViewModels.ModelBase.ApplicationViewModelBase
	{
		/// <summary>
		/// Keys and values for the dictionary passed to Initialize. SettingPageContents matches the
		/// Mode values exactly, so callers must use these constants.
		/// </summary>
		public const string InitializeParamModeKey = "Mode";
		public const string InitializeParamModeAppIntroduction = "AppIntroduction";
		public const string InitializeParamModeManualQX10Paper = "Manual_QX10_Paper";
		public const string InitializeParamModeManualQX10Ink = "Manual_QX10_Ink";
		public const string InitializeParamModeManualQX10Print = "Manual_QX10_Print";
		public const string InitializeParamModeManualQX10Charge = "Manual_QX10_Charge";
		public const string InitializeParamModeManualCP1500Ink = "Manual_CP1500_Ink";
		public const string InitializeParamModeManualCP1500Paper = "Manual_CP1500_Paper";
		public const string InitializeParamModeManualCP1500QR = "Manual_CP1500_QR";
		/// <summary>
		/// Optional key: "1" enables the back key, any other value disables it, and when the key is
		/// absent the default of enabled stays.
		/// </summary>
		public const string InitializeParamIsEnableBackKey = "IsEnableBackKey";

		private List<PageItem> _pageItems;
		public List<PageItem> PageItems
		{ 
			get
			{
				return this._pageItems;
			}
			set
			{
				SetProperty(ref this._pageItems, value, "PageItems");
			}
		}

		private int _position;
		public int Position
		{ 
			get
			{
				return this._position;
			}
			set 
			{
				// The bound accepts only existing pages. Out-of-range values
				// are dropped silently, so decrementing from 0 leaves Position at 0. This getter
				// dereferences PageItems, so setting Position before any mode has filled it
				// throws.
				if ((0 <= value) && (value < this.PageItems.Count))
				{
					// Computed before SetProperty, so it is refreshed even when Position already
					// holds the value, as when pages are rebuilt and reset to 0. With a count of
					// 3, value 2 gives 3 <= 3, which is true, and value 1 gives 2 <= 3, which is
					// false.
					this.IsLastPage = PageItems.GetCount() <= value+1;
					SetProperty(ref this._position, value, "Position");
				}
			}
		}

		private bool _isLastPage;
		public bool IsLastPage 
		{ 
			get
			{
				return this._isLastPage;
			}
			set 
			{
				SetProperty(ref this._isLastPage, value, "IsLastPage");
			}
		}

		/// <summary>
		/// True by default. Only the introduction mode hides the bar; the manual modes keep it.
		/// </summary>
		private bool _hasNavigationBar = true;
		public bool HasNavigationBar 
		{ 
			get
			{
				return this._hasNavigationBar;
			}
			set 
			{
				SetProperty(ref this._hasNavigationBar, value, "HasNavigationBar");
			}
		}

		private bool _isVisibleSkipButton;
		public bool IsVisibleSkipButton 
		{ 
			get
			{
				return this._isVisibleSkipButton;
			}
			set 
			{
				SetProperty(ref this._isVisibleSkipButton, value, "IsVisibleSkipButton");
			}
		}

		/// <summary>
		/// Read when the instance is created; the introduction mode replaces it with its own start
		/// text.
		/// </summary>
		private string _doneButtonText = FENLEDEX.Resources.Localize.LocalizeStrings.gl_OK;

		public string DoneButtonText
		{ 
			get
			{
				return this._doneButtonText;
			}
			set 
			{
				SetProperty(ref this._doneButtonText, value, "DoneButtonText");
			}
		}

		private ICommand _closeCommand;
		public ICommand CloseCommand
		{
			get
			{
				if (this._closeCommand == null)
				{
					// Each command is created on first read and cached, so bindings keep one
					// instance.
					this._closeCommand = new DelegateCommand(Close);
				}

				return this._closeCommand;
			}
		}

		private ICommand _nextPageCommand;
		public ICommand NextPageCommand
		{
			get
			{
				if (this._nextPageCommand == null)
				{
					this._nextPageCommand = new DelegateCommand(ToNextPages);
				}

				return this._nextPageCommand;
			}
		}

		private ICommand _prevPageCommand;
		public ICommand PrevPageCommand
		{
			get
			{
				if (this._prevPageCommand == null)
				{
					this._prevPageCommand = new DelegateCommand(ToPrevPage);
				}

				return this._prevPageCommand;
			}
		}

		/// <summary>
		/// Defaults to true, so back handling stays normal when Initialize gets no IsEnableBackKey
		/// entry.
		/// </summary>
		private bool _isEnableBackKey = true;

		/// <summary>
		/// Kept so that an orientation change can rebuild the same pages.
		/// </summary>
		private string _pageContentsMode;

		public override void Initialize(object param)
		{
			base.Initialize(param);

			// A null param leaves PageItems unset. Otherwise the dictionary must contain the Mode
			// key, because its indexer throws when the key is absent.
			if (param != null)
			{
				var argument = param as Dictionary<string, string>;
				this._pageContentsMode = argument?[InitializeParamModeKey];
				if (argument.ContainsKey(InitializeParamIsEnableBackKey))
				{
					this._isEnableBackKey = argument?[InitializeParamIsEnableBackKey] == "1";
				}
				SettingPageContents(this._pageContentsMode);
			}
		}

		public override bool? OnBackButtonPressed()
		{
			if (!this._isEnableBackKey)
			{	
				// Returning true reports back as handled and skips the base handler, which keeps
				// the user on the walkthrough.
				return true;
			}
			return base.OnBackButtonPressed();
		}

		public override void OnOrientationChange(DeviceOrientation newOrientation)
		{
			base.OnOrientationChange(newOrientation);

			if (Device.RuntimePlatform == Device.Android)
			{
				// Rebuilding the page list on Android also sends Position back to the first page.
				SettingPageContents(this._pageContentsMode);
			}
		}

		private string LocaleIdentifer
		{
			get
			{
				// Hyphens are removed so the locale fits into image file names; for example,
				// "en-US" becomes "enUS" and yields img_man_cp2_qr_01_enUS.png.
				return LocalizeStrings.LocaleIdentifer.Replace("-", "");
			}
		}

		private void Close()
		{
			// Only Android animates the pop, and the pop is started without being awaited.
			bool animated = false;
			if (Device.RuntimePlatform == Device.Android) {
				animated = true;
			}
			PopAsyncNoAwait(null, animated);
		}

		private void ToNextPages()
		{
			// Past the last page the setter ignores the new value, so Position stays on the last
			// page.
			this.Position += 1;
		}

		private void ToPrevPage()
		{
			this.Position -= 1;
		}

		private void SettingPageContents(string mode)
		{
			// An unknown mode matches no case and leaves PageItems and Title as they were, but
			// Position is still reset.
			switch (mode)
			{
				case InitializeParamModeAppIntroduction:
					this.PageItems = new List<PageItem>() {
						new PageItem(){ Description = LocalizeStrings.gl_Introduction_Desctipton_1, ImageName = "img_introduction_001.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Introduction_Desctipton_2, ImageName = "img_introduction_002.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Introduction_Desctipton_3, ImageName = "img_introduction_003.png" }
					};
					// Only this mode changes these three properties; the manual modes set Title
					// instead and leave them at their field defaults.
					HasNavigationBar = false;
					IsVisibleSkipButton = true;
					DoneButtonText = LocalizeStrings.gl_Introduction_Start_Layout;
					break;
				case InitializeParamModeManualQX10Paper:
					this.Title = LocalizeStrings.gl_Manual_QX10_Paper_Title;
					this.PageItems = new List<PageItem>() {
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Paper_Step1, ImageName = "img_man_qx10_paper_01.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Paper_Step2, ImageName = "img_man_qx10_paper_02.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Paper_Step3, ImageName = "img_man_qx10_paper_03.png" }
					};
					break;
				case InitializeParamModeManualQX10Ink:
					this.Title = LocalizeStrings.gl_Manual_QX10_Ink_Title;
					this.PageItems = new List<PageItem>() {
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Ink_Step1, ImageName = "img_man_qx10_ink_01.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Ink_Step2, ImageName = "img_man_qx10_ink_02.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Ink_Step3, ImageName = "img_man_qx10_ink_03.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Ink_Step4, ImageName = "img_man_qx10_ink_04.png" }
					};
					break;

				case InitializeParamModeManualQX10Print:
					this.Title = LocalizeStrings.gl_Manual_QX10_Print_Title;
					this.PageItems = new List<PageItem>() {
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Print_Step1, ImageName = "img_man_qx10_print_01.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Print_Step2, ImageName = "img_man_qx10_print_02.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Print_Step3, ImageName = "img_man_qx10_print_03.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Print_Step4, ImageName = "img_man_qx10_print_04.png" }
					};
					break;

				case InitializeParamModeManualQX10Charge:
					this.Title = LocalizeStrings.gl_Manual_QX10_Charge_Title;
					this.PageItems = new List<PageItem>() {
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Charge_Step1, ImageName = "img_man_qx10_charge_01.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_QX10_Charge_Step2, ImageName = "img_man_qx10_charge_02.png" }
					};
					break;

				case InitializeParamModeManualCP1500Ink:
					this.Title = LocalizeStrings.gl_Manual_CP1500_Ink_Title;
					this.PageItems = new List<PageItem>() {
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Ink_Step1, ImageName = "img_man_cp2_ink_01.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Ink_Step2, ImageName = "img_man_cp2_ink_02.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Ink_Step3, ImageName = "img_man_cp2_ink_03.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Ink_Step4, ImageName = "img_man_cp2_ink_04.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Ink_Step5, ImageName = "img_man_cp2_ink_05.png" }
					};
					break;

				case InitializeParamModeManualCP1500Paper:
					this.Title = LocalizeStrings.gl_Manual_CP1500_Paper_Title;
					this.PageItems = new List<PageItem>() {
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Paper_Step1, ImageName = "img_man_cp2_paper_01.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Paper_Step2, ImageName = "img_man_cp2_paper_02.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Paper_Step3, ImageName = "img_man_cp2_paper_03.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Paper_Step4, ImageName = "img_man_cp2_paper_04.png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_Paper_Step5, ImageName = "img_man_cp2_paper_05.png" }
					};
					break;

				case InitializeParamModeManualCP1500QR:
					this.Title = LocalizeStrings.gl_Manual_CP1500_RegisterOtherSP_Title;
					// The only mode with locale-specific images: every file name here embeds
					// LocaleIdentifer.
					this.PageItems = new List<PageItem>() {
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_RegisterOtherSP_Step1, ImageName = "img_man_cp2_qr_01_"+LocaleIdentifer+".png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_RegisterOtherSP_Step2, ImageName = "img_man_cp2_qr_02_"+LocaleIdentifer+".png" },
						new PageItem(){ Description = LocalizeStrings.gl_Manual_CP1500_RegisterOtherSP_Step3, ImageName = "img_man_cp2_qr_03_"+LocaleIdentifer+".png" }
					};
					break;
					
			}
			// Always returns to the first page after the contents are set, which also recomputes
			// IsLastPage. For the two-page charge manual, page 0 is not the last page.
			this.Position = 0;
		}
	}

	/// <summary>
	/// Holds one page's text and image file name. Both raise change notifications through
	/// SetProperty, so a bound view updates when either one is replaced.
	/// </summary>
	public class PageItem : BindableBase
	{
		private string _description;
		public string Description
		{ 
			get
			{
				return this._description;
			}
			set 
			{
				SetProperty(ref this._description, value, "Description");
			}
		}

		private string _imageName;
		public string ImageName
		{ 
			get
			{
				return this._imageName;
			}
			set 
			{
				SetProperty(ref this._imageName, value, "ImageName");
			}
		}
	}
}
