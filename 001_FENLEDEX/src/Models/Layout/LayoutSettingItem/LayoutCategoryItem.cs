/*
 * Describes one layout category tile for the home screen. The constructor stores the category,
 * then derives the title, description, image names, paper icons and automation id from it through
 * separate lookups. It also keeps the callback that a completed tap invokes. Any category a switch
 * does not list gets an empty string for that value. Paper icons depend on the media types
 * PrintSettings reports for the printer held in the global application data model, so they reflect
 * the printer current when the tile is built.
 */
using System;
using System.Collections.Generic;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Layout.LayoutSettingItem.Base;
using FENLEDEX.Resources.Localize;

namespace FENLEDEX.Models.Layout.LayoutSettingItem
{
	public class LayoutCategoryItem : BaseLayoutSettingItem
	{
		#region Properties
		/// <summary>
		/// Fixed for the tile's lifetime; every derived value is computed once in the constructor,
		/// so a different category needs a new tile.
		/// </summary>
		public LayoutCategory Category {get;}

		private string _title;
		public string Title
		{
			get { return _title; }
			set
			{
				SetProperty(ref _title, value);
			}
		}

		private string _description;
		public string Description
		{
			get { return _description; }
			set
			{
				SetProperty(ref _description, value);
			}
		}

		private string _layoutImageName;
		public string LayoutImageName
		{
			get { return _layoutImageName; }
			set
			{
				SetProperty(ref _layoutImageName, value);
			}
		}

		private string _layoutHilightImageName;
		public string LayoutHilightImageName
		{
			get { return _layoutHilightImageName; }
			set
			{
				SetProperty(ref _layoutHilightImageName, value);
			}
		}

		private string _layoutBackgroundImageName;
		public string LayoutBackgroundImageName
		{
			get { return _layoutBackgroundImageName; }
			set
			{
				SetProperty(ref _layoutBackgroundImageName, value);
			}
		}

		private string _layoutBackgroundHilightImageName;
		public string LayoutBackgroundHilightImageName
		{
			get { return _layoutBackgroundHilightImageName; }
			set
			{
				SetProperty(ref _layoutBackgroundHilightImageName, value);
			}
		}

		private IEnumerable<string> _paperImageNames;
		public IEnumerable<string> PaperImageNames
		{
			get {return _paperImageNames; }
			set
			{
				SetProperty(ref _paperImageNames, value);
			}
		}

		/// <summary>
		/// Callback run with this tile on a completed tap while touch is enabled; it may be null
		/// because it is invoked with a null-conditional call.
		/// </summary>
		private Action<LayoutCategoryItem> _selectedAction;
		public Action<LayoutCategoryItem> SelectedAction
		{
			get {return _selectedAction; }
			set
			{
				SetProperty(ref _selectedAction, value);
			}
		}
		#endregion

		public LayoutCategoryItem(LayoutCategory category, Action<LayoutCategoryItem> selected)
		{
			// Must remain the first assignment, because every Get method below switches on
			// Category and would otherwise see default(LayoutCategory).
			Category = category;
			// The title comes from LayoutCategoryTitle; the remaining texts and names come from
			// the switches in this class.
			Title = GetTitle();
			Description = GetDescription();
			LayoutImageName = GetLayoutImageName();
			LayoutHilightImageName = GetLayoutHighlightImageName();
			LayoutBackgroundImageName = GetLayoutBackGroundImageName();
			LayoutBackgroundHilightImageName = GetLayoutBackGroundHighlightImageName();
			PaperImageNames = GetPaperImageNames();
			AutomationId = GetAutomationId();
			SelectedAction = selected;
		}

		private string GetTitle()
		{
			return LayoutCategoryTitle.Get(Category);
		}
		/// <summary>
		/// Localized description per category; an unlisted category keeps the initial empty string
		/// rather than null.
		/// </summary>
		private string GetDescription()
		{
			string desc = "";
			switch(Category)
			{
			case LayoutCategory.SingleLayout:
				desc = LocalizeStrings.gl_LayoutDescription_Single;
				break;
			case LayoutCategory.NupLayout:
				desc = LocalizeStrings.gl_LayoutDescription_Nup;
				break;
			case LayoutCategory.BookmarkLayout:
				desc = LocalizeStrings.gl_LayoutDescription_Bookmark;
				break;
			case LayoutCategory.ShuffleLayout:
				desc = LocalizeStrings.gl_LayoutDescription_Shuffle;
				break;
			case LayoutCategory.CombinationLayout:
				desc = LocalizeStrings.gl_LayoutDescription_Combination;
				break;
			case LayoutCategory.IdPhotoLayout:
				desc = LocalizeStrings.gl_LayoutDescription_IdPhoto;
				break;
			case LayoutCategory.SealPrintLayout:
				desc = LocalizeStrings.gl_LayoutDescription_Seal;
				break;
			case LayoutCategory.SquareSingleLayout:
				desc = LocalizeStrings.gl_LayoutDescription_SquareSingle;
				break;
			case LayoutCategory.SquareNupLayout:
				desc = LocalizeStrings.gl_LayoutDescription_SquareNup;
				break;
			}
			return desc;
		}
		/// <summary>
		/// Normal-state tile images use the _nml suffix; GetLayoutHighlightImageName returns the
		/// matching _dwn names for the pressed state.
		/// </summary>
		private string GetLayoutImageName()
		{
			string name = "";
			switch(Category)
			{
			case LayoutCategory.SingleLayout:
				name = "img_home_single_nml";
				break;
			case LayoutCategory.NupLayout:
				name = "img_home_nup_nml";
				break;
			case LayoutCategory.BookmarkLayout:
				name = "img_home_bookmark_nml";
				break;
			case LayoutCategory.ShuffleLayout:
				name = "img_home_shuffle_nml";
				break;
			case LayoutCategory.CombinationLayout:
				name = "img_home_combi_nml";
				break;
			case LayoutCategory.IdPhotoLayout:
				name = "img_home_id_photo_nml";
				break;
			case LayoutCategory.SealPrintLayout:
				name = "img_home_seal_nml";
				break;
			case LayoutCategory.SquareSingleLayout:
				name = "img_home_square_single_nml";
				break;
			case LayoutCategory.SquareNupLayout:
				name = "img_home_square_nup_nml";
				break;
			}
			return name;
		}
		/// <summary>
		/// Footer background images. IdPhotoLayout maps to the seal footer name and SealPrintLayout
		/// to the bookmark footer name, so those tiles share artwork with other categories.
		/// </summary>
		private string GetLayoutBackGroundImageName()
		{
			string name = "";
			switch(Category)
			{
			case LayoutCategory.SingleLayout:
				name = "img_home_single_footer_nml";
				break;
			case LayoutCategory.NupLayout:
				name = "img_home_nup_footer_nml";
				break;
			case LayoutCategory.BookmarkLayout:
				name = "img_home_bookmark_footer_nml";
				break;
			case LayoutCategory.ShuffleLayout:
				name = "img_home_shuffle_footer_nml";
				break;
			case LayoutCategory.CombinationLayout:
				name = "img_home_combi_footer_nml";
				break;
			case LayoutCategory.IdPhotoLayout:
				name = "img_home_seal_footer_nml";
				break;
			case LayoutCategory.SealPrintLayout:
				name = "img_home_bookmark_footer_nml";
				break;
			case LayoutCategory.SquareSingleLayout:
				name = "img_home_square_single_footer_nml";
				break;
			case LayoutCategory.SquareNupLayout:
				name = "img_home_square_nup_footer_nml";
				break;
			}
			return name;
		}
		/// <summary>
		/// Pressed-state counterparts of GetLayoutImageName, case for case.
		/// </summary>
		private string GetLayoutHighlightImageName()
		{
			string name = "";
			switch(Category)
			{
			case LayoutCategory.SingleLayout:
				name = "img_home_single_dwn";
				break;
			case LayoutCategory.NupLayout:
				name = "img_home_nup_dwn";
				break;
			case LayoutCategory.BookmarkLayout:
				name = "img_home_bookmark_dwn";
				break;
			case LayoutCategory.ShuffleLayout:
				name = "img_home_shuffle_dwn";
				break;
			case LayoutCategory.CombinationLayout:
				name = "img_home_combi_dwn";
				break;
			case LayoutCategory.IdPhotoLayout:
				name = "img_home_id_photo_dwn";
				break;
			case LayoutCategory.SealPrintLayout:
				name = "img_home_seal_dwn";
				break;
			case LayoutCategory.SquareSingleLayout:
				name = "img_home_square_single_dwn";
				break;
			case LayoutCategory.SquareNupLayout:
				name = "img_home_square_nup_dwn";
				break;
			}
			return name;
		}
		/// <summary>
		/// Pressed-state footer names, with the same IdPhotoLayout and SealPrintLayout mapping as
		/// the normal footers.
		/// </summary>
		private string GetLayoutBackGroundHighlightImageName()
		{
			string name = "";
			switch(Category)
			{
			case LayoutCategory.SingleLayout:
				name = "img_home_single_footer_dwn";
				break;
			case LayoutCategory.NupLayout:
				name = "img_home_nup_footer_dwn";
				break;
			case LayoutCategory.BookmarkLayout:
				name = "img_home_bookmark_footer_dwn";
				break;
			case LayoutCategory.ShuffleLayout:
				name = "img_home_shuffle_footer_dwn";
				break;
			case LayoutCategory.CombinationLayout:
				name = "img_home_combi_footer_dwn";
				break;
			case LayoutCategory.IdPhotoLayout:
				name = "img_home_seal_footer_dwn";
				break;
			case LayoutCategory.SealPrintLayout:
				name = "img_home_bookmark_footer_dwn";
				break;
			case LayoutCategory.SquareSingleLayout:
				name = "img_home_square_single_footer_dwn";
				break;
			case LayoutCategory.SquareNupLayout:
				name = "img_home_square_nup_footer_dwn";
				break;
			}
			return name;
		}

		/// <summary>
		/// Produces one icon name per reported paper type, in the reported order, with an empty
		/// string for any type other than postcard, L and card, followed by the A4 and A6 icons.
		/// For example, media types [PostCardPaper, Card] give postcard, card, A4, A6, and an empty
		/// type list still gives A4 and A6.
		/// </summary>
		private IEnumerable<string> GetPaperImageNames()
		{
			var paperTypes = Library.PrintSettings.
				PrintSettings.
				GetValueList<PaperType>(
					App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType,
					this.Category,
					AttributeKey.MediaType);

			var list = new List<string>();
			foreach(var paperType in paperTypes)
			{
				switch(paperType)
				{
				case PaperType.PostCardPaper:
					list.Add("ic_home_paper_postcard.png");
					break;
				case PaperType.L_Paper:
					list.Add("ic_home_paper_l.png");
					break;
				case PaperType.Card:
					list.Add("ic_home_paper_card.png");
					break;
				default:
					// Keeps the number of entries equal to the number of paper types, so positions
					// still correspond to the reported list.
					list.Add("");
					break;
				}
			}
			list.Add("ic_home_paper_a4.png");
			list.Add("ic_home_paper_a6.png");
			return list;
		}
		/// <summary>
		/// The square categories reuse the single and nup ids, and IdPhotoLayout has no case, so
		/// its id is empty.
		/// </summary>
		private string GetAutomationId()
		{
			string name = "";
			switch(Category)
			{
			case LayoutCategory.SingleLayout:
				name = "ctl_home_layout_single";
				break;
			case LayoutCategory.NupLayout:
				name = "ctl_home_layout_nup";
				break;
			case LayoutCategory.BookmarkLayout:
				name = "ctl_home_layout_bookmark";
				break;
			case LayoutCategory.ShuffleLayout:
				name = "ctl_home_layout_shuffle";
				break;
			case LayoutCategory.CombinationLayout:
				name = "ctl_home_layout_combination";
				break;
			case LayoutCategory.SealPrintLayout:
				name = "ctl_home_layout_seal";
				break;
			case LayoutCategory.SquareSingleLayout:
				name = "ctl_home_layout_single";
				break;
			case LayoutCategory.SquareNupLayout:
				name = "ctl_home_layout_nup";
				break;
			}
			return name;
		}

		/// <summary>
		/// The highlight is cleared before the callback so the tile is no longer pressed-looking if
		/// the callback navigates away. A tile whose touch is disabled is not selected.
		/// </summary>
		protected override void TouchUpInsideCommand()
		{
			Highlighted = false;
			if(TouchEnabled == true)
			{
				SelectedAction?.Invoke(this);
			}
		}
	}
}
