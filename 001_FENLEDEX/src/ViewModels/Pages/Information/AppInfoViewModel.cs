/*
 * Backs the about-the-app page: the constructor builds the list of tappable cells once, and the
 * CellTapped command routes each tap to an action chosen by the cell's Id. Three cells open the
 * same EulaViewModel page with different argument dictionaries, one pushes the version page, and
 * the privacy-policy cell leaves the app for the system browser. The analytics and cloud-link
 * cells appear only when their static flags are true at construction time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using FENLEDEX.Models.CellItem;

using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Photo;
using FENLEDEX.Library.CloudLinkService;

namespace FENLEDEX.ViewModels.Pages.Information
{
	public class AppInfoViewModel : FENLEDEX.ViewModels.ModelBase.ApplicationViewModelBase
	{
		/// <summary>
		/// These values are stored in CellItem.Id and compared in SelectCellItem, so they must stay
		/// unique. The order of cells on screen comes from the constructor, not from these numbers.
		/// </summary>
		enum CellId
		{
			VersionInfoCell = 0,
			SoftwareLicenseInfoCell = 1,
			AnalyticsCell = 2,
			CloudLinkTerms = 3,
			PrivacyPolicyCell = 4
		}

		/// <summary>
		/// Resolved once by key when the type is first used, with the second argument as the
		/// fallback, so a later change to the setting does not reach a running app.
		/// </summary>
		private static readonly string PrivacyPolicyURL = FENLEDEX.Constants.AddressSettings.Get("FENLEDEX_PRIVACY_POLICY_URL", "https://www.privacy.example/en/privacy/apps.html");

		private IEnumerable<CellItem> _cellItems;
		public IEnumerable<CellItem> CellItems
		{
			get { return this._cellItems; }
			set { SetProperty(ref this._cellItems, value, "CellItems"); }
		}

		private AsyncDelegateCommand<CellItem> _cellTapped;
		public AsyncDelegateCommand<CellItem> CellTapped
		{
			get
			{
				if (this._cellTapped == null)
				{
					// Created on first read and then cached, so every binding gets the same
					// command instance.
					this._cellTapped = new AsyncDelegateCommand<CellItem>(SelectCellItem);
				}

				return this._cellTapped;
			}
		}

		public AppInfoViewModel()
		{
			// The version and license cells always come first, optional cells follow, and the
			// privacy policy is always last. For example, with analytics available but terms not
			// agreed, the Ids run 0, 1, 2, 4.
			var items = new List<CellItem>()
			{
				new CellItem(){ Id=(int)CellId.VersionInfoCell, Type=CellItem.CellType.TextDisclosureNextCell,Title=LocalizeStrings.gl_AboutApp_Version },
				new CellItem(){ Id=(int)CellId.SoftwareLicenseInfoCell, Type=CellItem.CellType.TextDisclosureNextCell,Title=LocalizeStrings.gl_AboutApp_LicenseInfo },
			};

			// Both flags are read only here, so showing or hiding these cells after a change needs
			// a new view model.
			if(AnalystLogger.IsAnalystAvailable)
			{
				items.Add(new CellItem() { Id = (int)CellId.AnalyticsCell, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Menu_Extended_Survey });
			}

			if(CloudLinkTerm.IsTermsAgreed)
			{
				items.Add(new CellItem() { Id = (int)CellId.CloudLinkTerms, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_WebService_Terms });
			}

			items.Add(new CellItem() { Id = (int)CellId.PrivacyPolicyCell, Type = CellItem.CellType.TextDisclosureExternalLinkCell, Title = LocalizeStrings.gl_AboutApp_Privacy_Policy });

			this.CellItems = items;
		}

		/// <summary>
		/// An Id that matches no branch is ignored, and the tap does nothing.
		/// </summary>
		private async Task SelectCellItem(CellItem item)
		{
			if (item.Id == (int)CellId.VersionInfoCell)
			{
				await ToVersionInfo();
			}
			else if (item.Id == (int)CellId.SoftwareLicenseInfoCell)
			{
				await ToLicence();
			}
			else if(item.Id == (int)CellId.AnalyticsCell)
			{
				await ToAnalytics();
			}
			else if(item.Id == (int)CellId.CloudLinkTerms)
			{
				await ToCloudLinkTerms();
			}
			else if (item.Id == (int)CellId.PrivacyPolicyCell)
			{
				await ToPrivacyPolicy();
			}
		}

		private async Task ToVersionInfo()
		{
			await NavigationService.Instance.PushAsync<VersionInfoViewModel>();
		}

		private async Task ToLicence()
		{
			// EulaViewModel reads these string keys. Mode picks the document, and IsVisibleButton
			// is "0" here, while the analytics page passes "1".
			var argument = new Dictionary<string, string>
							{
								{ "Mode", "License" },
								{ "IsVisibleButton", "0" },
								{ "DistTransition", "Back" }
							};
			await NavigationService.Instance.PushAsync<EulaViewModel>(argument);
		}

		private async Task ToAnalytics()
		{
			var argument = new Dictionary<string, string>
							{
								{ "Mode", "Analytics" },
								{ "IsVisibleButton", "1" },
								{ "DistTransition", "Back" }
							};
			await NavigationService.Instance.PushAsync<EulaViewModel>(argument);
		}

		private async Task ToCloudLinkTerms()
		{
			var argument = new Dictionary<string, string>
							{
								{ "Mode", "CloudLinkTerms" },
								{ "IsVisibleButton", "0" },
								{ "DistTransition", "Back" }
							};
			await NavigationService.Instance.PushAsync<EulaViewModel>(argument);
		}

		private async Task ToPrivacyPolicy()
		{
			try
			{
				// Any exception, such as having no browser, is logged and reported with an alert
				// instead of escaping from the tap command.
				await Xamarin.Essentials.Browser.OpenAsync(PrivacyPolicyURL, Xamarin.Essentials.BrowserLaunchMode.External);
			}
			catch(Exception e)
			{
				DebugLog.Error(this, e);
				await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_No_Available_Web_Browser, LocalizeStrings.gl_OK);
			}
		}
	}
}
