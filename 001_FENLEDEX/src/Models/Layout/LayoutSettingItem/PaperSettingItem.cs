/*
 * Paper-setting entry that records its list key as its group and forwards a completed tap to its
 * selection callback.
 */
using System;
using FENLEDEX.Models.Layout.LayoutSettingItem.Base;

namespace FENLEDEX.Models.Layout.LayoutSettingItem
{
	public class PaperSettingItem : BaseLayoutSettingItem
	{
		#region Properties
		private string _groupKey;
		public string GroupKey 
		{ 
			get { return _groupKey; }
			set
			{
				SetProperty (ref _groupKey, value);
			}
		}

		private string _groupHeaderText;
		public string GroupHeaderText 
		{ 
			get { return _groupHeaderText; }
			set
			{
				SetProperty (ref _groupHeaderText, value);
			}
		}

		private Action<PaperSettingItem> _selectedAction;
		public Action<PaperSettingItem> SelectedAction
		{
			get { return _selectedAction; }
			set
			{
				SetProperty(ref _selectedAction, value);
			}
		}
		#endregion

		/// <summary>
		/// Unlike the category and operation tiles, no enabled check happens here; GetList wires
		/// SelectedAction to the owning list's SelectItem.
		/// </summary>
		protected override void TouchUpInsideCommand()
		{
			Highlighted = false;
			SelectedAction?.Invoke(this);
		}
	}
}
