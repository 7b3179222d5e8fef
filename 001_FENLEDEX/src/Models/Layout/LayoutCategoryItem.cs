/*
 * Builds one bindable home-screen tile for a single layout category. The constructor wraps the
 * category in a PrintSettings, then fills in the title, the description, four image names, the
 * paper icons and an automation id; each of these comes from a switch on that category. ZeroMargin
 * and any unlisted category get empty strings. The three touch commands toggle Highlighted. A
 * release inside the tile passes the item to the Selected callback, but only while TouchEnabled is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Resources.Localize;

namespace FENLEDEX.Models.Layout
{
	/// <summary>
	/// レイアウトカテゴリ ビュー要素 モデル
	/// </summary>
	public class LayoutCategoryItem : BindableBase
	{
		/// <summary>
		/// Created once in the constructor and never replaced. Every Get helper below switches on
		/// its Category, so it has to exist before any of them runs.
		/// </summary>
		private PrintSettings _settings;
		public PrintSettings Settings => _settings;

		String _title;
		/// <summary>
		/// Like the other properties here, it is written through SetProperty of BindableBase rather
		/// than by assigning the field directly.
		/// </summary>
		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}

		String _description;
		public string Description
		{
			get => _description;
			set => SetProperty(ref _description, value);
		}

		String _layoutImageName;
		public string LayoutImageName
		{
			get => _layoutImageName;
			set => SetProperty(ref _layoutImageName, value);
		}

		String _layoutHilightImageName;
		public string LayoutHilightImageName
		{
			get => _layoutHilightImageName;
			set => SetProperty(ref _layoutHilightImageName, value);
		}

		String _layoutBackgroundImageName;
		public string LayoutBackgroundImageName
		{
			get => _layoutBackgroundImageName;
			set => SetProperty(ref _layoutBackgroundImageName, value);
		}

		String _layoutBackgroundHilightImageName;
		public string LayoutBackgroundHilightImageName
		{
			get => _layoutBackgroundHilightImageName;
			set => SetProperty(ref _layoutBackgroundHilightImageName, value);
		}

		IEnumerable<String> _paperImageNames;
		/// <summary>
		/// Holds the list built by GetPaperImageNames: one slot per paper type, plus two trailing
		/// empty slots.
		/// </summary>
		public IEnumerable<String> PaperImageNames
		{
			get => _paperImageNames;
			set => SetProperty(ref _paperImageNames, value);
		}

		String _automationId;
		public string AutomationId
		{
			get => _automationId;
			set => SetProperty(ref _automationId, value);
		}

		bool _highlighted;
		public bool Highlighted
		{
			get => _highlighted;
			set => SetProperty(ref _highlighted, value);
		}

		/// <summary>
		/// Starts true, so a newly built tile reacts to touch until a caller turns this off.
		/// </summary>
		bool _touchEnabled = true;
		public bool TouchEnabled
		{
			get => _touchEnabled;
			set => SetProperty(ref _touchEnabled, value);
		}

		Action<LayoutCategoryItem> _selected;
		/// <summary>
		/// Receives this item when a touch is released inside the tile while TouchEnabled is true.
		/// The callback can read Settings to learn the category.
		/// </summary>
		public Action<LayoutCategoryItem> Selected
		{
			get => _selected;
			set => SetProperty(ref _selected, value);
		}

		public LayoutCategoryItem(LayoutCategory category, Action<LayoutCategoryItem> selected)
		{
			// Must come first, because the eight helper calls that follow all read
			// _settings.Category.
			_settings = new PrintSettings(category);
			Title = GetTitle();
			Description = GetDescription();
			LayoutImageName = GetLayoutImageName();
			LayoutHilightImageName = GetLayoutHighlightImageName();
			LayoutBackgroundImageName = GetLayoutBackGroundImageName();
			LayoutBackgroundHilightImageName = GetLayoutBackGroundHighlightImageName();
			PaperImageNames = GetPaperImageNames();
			AutomationId = GetAutomationId();
			// Assigned last, after every displayed value is in place.
			Selected = selected;
		}


		#region " Implement "

		/// <summary>
		/// Maps the category to a localized string. ZeroMargin falls into default and leaves the
		/// initial empty string, so the title is never null.
		/// </summary>
		private string GetTitle()
		{
			string title = "";

			switch (_settings.Category)
			{
				case LayoutCategory.Single:
					title = LocalizeStrings.gl_Layout_Single;
					break;
				case LayoutCategory.NUp:
					title = LocalizeStrings.gl_Layout_Nup;
					break;
				case LayoutCategory.Bookmark:
					title = LocalizeStrings.gl_Layout_Bookmark;
					break;
				case LayoutCategory.Shuffle:
					title = LocalizeStrings.gl_Layout_Shuffle;
					break;
				case LayoutCategory.Seal:
					title = LocalizeStrings.gl_Layout_Seal;
					break;
				case LayoutCategory.Combination:
					title = LocalizeStrings.gl_Layout_Combination;
					break;
				case LayoutCategory.SquareSingle:
					title = LocalizeStrings.gl_Layout_SquareSingle;
					break;
				case LayoutCategory.SquareNup:
					title = LocalizeStrings.gl_Layout_SquareNup;
					break;
				case LayoutCategory.ZeroMargin:
				default:
					break;
			}

			return title;
		}

		/// <summary>
		/// Same mapping as GetTitle, using the description strings. ZeroMargin and unknown
		/// categories yield an empty string.
		/// </summary>
		private string GetDescription()
		{
			string description = "";

			switch (_settings.Category)
			{
				case LayoutCategory.Single:
					description = LocalizeStrings.gl_LayoutDescription_Single;
					break;
				case LayoutCategory.NUp:
					description = LocalizeStrings.gl_LayoutDescription_Nup;
					break;
				case LayoutCategory.Bookmark:
					description = LocalizeStrings.gl_LayoutDescription_Bookmark;
					break;
				case LayoutCategory.Shuffle:
					description = LocalizeStrings.gl_LayoutDescription_Shuffle;
					break;
				case LayoutCategory.Seal:
					description = LocalizeStrings.gl_LayoutDescription_Seal;
					break;
				case LayoutCategory.Combination:
					description = LocalizeStrings.gl_LayoutDescription_Combination;
					break;
				case LayoutCategory.SquareSingle:
					description = LocalizeStrings.gl_LayoutDescription_SquareSingle;
					break;
				case LayoutCategory.SquareNup:
					description = LocalizeStrings.gl_LayoutDescription_SquareNup;
					break;
				case LayoutCategory.ZeroMargin:
				default:
					break;
			}

			return description;
		}

		/// <summary>
		/// One name stem per category ends in _nml here. The footer helper adds _footer, and the
		/// two highlight helpers use _dwn in place of _nml. A new category has to be added to all
		/// four switches, or its tile gets an empty image name.
		/// </summary>
		private string GetLayoutImageName()
		{

			var layoutImageName = "";

			switch (_settings.Category)
			{
				case LayoutCategory.Single:
					layoutImageName = "img_home_single_nml";
					break;
				case LayoutCategory.NUp:
					layoutImageName = "img_home_nup_nml";
					break;
				case LayoutCategory.Bookmark:
					layoutImageName = "img_home_bookmark_nml";
					break;
				case LayoutCategory.Shuffle:
					layoutImageName = "img_home_shuffle_nml";
					break;
				case LayoutCategory.Seal:
					layoutImageName = "img_home_seal_nml";
					break;
				case LayoutCategory.Combination:
					layoutImageName = "img_home_combi_nml";
					break;
				case LayoutCategory.SquareSingle:
					layoutImageName = "img_home_square_single_nml";
					break;
				case LayoutCategory.SquareNup:
					layoutImageName = "img_home_square_nup_nml";
					break;
				case LayoutCategory.ZeroMargin:
				default:
					break;
			}

			return layoutImageName;
		}

		/// <summary>
		/// Footer counterpart of GetLayoutImageName. The stems are the same, with _footer inserted
		/// before _nml.
		/// </summary>
		private string GetLayoutBackGroundImageName()
		{

			var layoutImageName = "";

			switch (_settings.Category)
			{
				case LayoutCategory.Single:
					layoutImageName = "img_home_single_footer_nml";
					break;
				case LayoutCategory.NUp:
					layoutImageName = "img_home_nup_footer_nml";
					break;
				case LayoutCategory.Bookmark:
					layoutImageName = "img_home_bookmark_footer_nml";
					break;
				case LayoutCategory.Shuffle:
					layoutImageName = "img_home_shuffle_footer_nml";
					break;
				case LayoutCategory.Seal:
					layoutImageName = "img_home_seal_footer_nml";
					break;
				case LayoutCategory.Combination:
					layoutImageName = "img_home_combi_footer_nml";
					break;
				case LayoutCategory.SquareSingle:
					layoutImageName = "img_home_square_single_footer_nml";
					break;
				case LayoutCategory.SquareNup:
					layoutImageName = "img_home_square_nup_footer_nml";
					break;
				case LayoutCategory.ZeroMargin:
				default:
					break;
			}

			return layoutImageName;
		}

		/// <summary>
		/// Highlight counterpart of GetLayoutImageName, with _dwn in place of _nml.
		/// </summary>
		private string GetLayoutHighlightImageName()
		{

			var layoutHilightImageName = "";

			switch (_settings.Category)
			{
				case LayoutCategory.Single:
					layoutHilightImageName = "img_home_single_dwn";
					break;
				case LayoutCategory.NUp:
					layoutHilightImageName = "img_home_nup_dwn";
					break;
				case LayoutCategory.Bookmark:
					layoutHilightImageName = "img_home_bookmark_dwn";
					break;
				case LayoutCategory.Shuffle:
					layoutHilightImageName = "img_home_shuffle_dwn";
					break;
				case LayoutCategory.Seal:
					layoutHilightImageName = "img_home_seal_dwn";
					break;
				case LayoutCategory.Combination:
					layoutHilightImageName = "img_home_combi_dwn";
					break;
				case LayoutCategory.SquareSingle:
					layoutHilightImageName = "img_home_square_single_dwn";
					break;
				case LayoutCategory.SquareNup:
					layoutHilightImageName = "img_home_square_nup_dwn";
					break;
				case LayoutCategory.ZeroMargin:
				default:
					break;
			}

			return layoutHilightImageName;
		}

		/// <summary>
		/// Highlight counterpart of the footer image, for example img_home_single_footer_dwn for
		/// Single.
		/// </summary>
		private string GetLayoutBackGroundHighlightImageName()
		{

			var layoutImageName = "";

			switch (_settings.Category)
			{
				case LayoutCategory.Single:
					layoutImageName = "img_home_single_footer_dwn";
					break;
				case LayoutCategory.NUp:
					layoutImageName = "img_home_nup_footer_dwn";
					break;
				case LayoutCategory.Bookmark:
					layoutImageName = "img_home_bookmark_footer_dwn";
					break;
				case LayoutCategory.Shuffle:
					layoutImageName = "img_home_shuffle_footer_dwn";
					break;
				case LayoutCategory.Seal:
					layoutImageName = "img_home_seal_footer_dwn";
					break;
				case LayoutCategory.Combination:
					layoutImageName = "img_home_combi_footer_dwn";
					break;
				case LayoutCategory.SquareSingle:
					layoutImageName = "img_home_square_single_footer_dwn";
					break;
				case LayoutCategory.SquareNup:
					layoutImageName = "img_home_square_nup_footer_dwn";
					break;
				case LayoutCategory.ZeroMargin:
				default:
					break;
			}

			return layoutImageName;
		}


		/// <summary>
		/// Worked example: if the settings list Postcard and then L, the result is the postcard
		/// icon, the l icon and two empty strings, four entries in total.
		/// </summary>
		private IEnumerable<string> GetPaperImageNames()
		{
			List<String> list = new List<String>();

			// Produces one entry per value the settings return, in the order they are returned, so
			// the icons follow that order.
			foreach (var paperType in _settings.GetValueList<PaperType>(AttributeKey.PaperType))
			{
				switch (paperType)
				{
					case PaperType.Postcard:
						list.Add("ic_home_paper_postcard.png");
						break;
					case PaperType.L:
						list.Add("ic_home_paper_l.png");
						break;
					case PaperType.Card:
						list.Add("ic_home_paper_card.png");
						break;
					// Unsupported types still add an empty name, so every later icon keeps its
					// position in the list.
					case PaperType.ColorPapers:
					case PaperType.None:
					case PaperType.StandardSize:
					default:
						// 現在はPostcard/L/Cardのみ対応。
						list.Add("");
						break;
				}
			}

			// 5枚表示としたいが、現在は対応ペーパー種がてら0-3となるためN aシートを追加して4枚とする。
			list.Add("");
			// These two empty strings are appended whatever the paper types are. Even with no
			// paper types at all, the list therefore has two entries.
			list.Add("");

			return list;
		}

		/// <summary>
		/// Returns the UI automation identifier for the tile. ZeroMargin and unknown categories get
		/// an empty string.
		/// </summary>
		private string GetAutomationId()
		{
			var automationId = "";

			switch (_settings.Category)
			{
				case LayoutCategory.Single:
					automationId = "ctl_home_layout_single";
					break;
				case LayoutCategory.NUp:
					automationId = "ctl_home_layout_nup";
					break;
				case LayoutCategory.Bookmark:
					automationId = "ctl_home_layout_bookmark";
					break;
				case LayoutCategory.Shuffle:
					automationId = "ctl_home_layout_shuffle";
					break;
				case LayoutCategory.Seal:
					automationId = "ctl_home_layout_combination";
					break;
				case LayoutCategory.Combination:
					automationId = "ctl_home_layout_seal";
					break;
				case LayoutCategory.SquareSingle:
					automationId = "ctl_home_layout_single";
					break;
				case LayoutCategory.SquareNup:
					automationId = "ctl_home_layout_nup";
					break;
				case LayoutCategory.ZeroMargin:
				default:
					break;
			}

			return automationId;
		}

		#endregion // " Implement "

		#region " Touch Commnad "


		DelegateCommand _touchDown;
		/// <summary>
		/// Each command is created on first read and cached, so bindings always receive the same
		/// instance.
		/// </summary>
		public DelegateCommand TouchDown =>
				_touchDown ?? (_touchDown = new DelegateCommand(
							TouchDownCommand));

		DelegateCommand _touchUpOutside;
		public DelegateCommand TouchUpOutside =>
				_touchUpOutside ?? (_touchUpOutside = new DelegateCommand(
							TouchUpOutSideCommand));

		private void TouchUpOutSideCommand()
		{
			// Touch released outside the tile: the highlight is cleared and nothing is selected.
			Highlighted = false;
		}

		DelegateCommand _touchUpInside;
		public DelegateCommand TouchUpInside =>
				_touchUpInside ?? (_touchUpInside = new DelegateCommand(
							TouchUpInsideCommand));

		private void TouchDownCommand()
		{
			// When touch is disabled the item is neither highlighted nor selected.
			if (TouchEnabled)
			{
				// When touch is disabled, a press leaves Highlighted unchanged.
				Highlighted = true;
			}
		}


		private void TouchUpInsideCommand()
		{
			// Cleared before the TouchEnabled check, so a highlight set before touch was disabled
			// still goes away on release.
			Highlighted = false;
			if (TouchEnabled)
			{
				// Fires only after a press and release inside the tile. Releasing outside goes
				// through TouchUpOutSideCommand instead.
				Selected.Invoke(this);
			}
		}


		#endregion // " Touch Commnad "

	}
}
