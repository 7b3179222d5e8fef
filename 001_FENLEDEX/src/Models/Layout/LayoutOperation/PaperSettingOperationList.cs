/*
 * Builds the selectable paper-setting lists for a printer type and layout category and keeps their
 * selection in step with stored preferences. GetList finds the concrete list class by the name in
 * listKey, creates it by reflection and initializes it. It then stamps every item with that key as
 * its group and with a callback into the list's SelectItem. Initialize marks the preferred item as
 * selected, falling back to the printer default and then to the first item. Selecting an item
 * deselects all others and saves its key under the attribute key each subclass supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Models.Preference;
using PrinterType = FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType;

namespace FENLEDEX.Models.Layout.LayoutOperation
{
	static public class PaperSettingItemListGetter
	{
		static public ILayoutOperationList<PaperSettingItem> GetList(PrinterType printerType, LayoutCategory category, string listKey, IEnumerable<string> blackListKeys = null)
		{
			// listKey must be a class name in this namespace; for example "PaperTypeList" resolves
			// to FENLEDEX.Models.Layout.LayoutOperation.PaperTypeList, while an unknown name makes
			// Type.GetType return null and CreateInstance then throws.
			string listFactoryType = typeof(AbstractPaperSettingOperationList).Namespace + "." + listKey;
			var factoryType = Type.GetType(listFactoryType);
			// The argument array must match the (PrinterType, LayoutCategory, string) constructor
			// that every subclass here declares.
			var paperSettingList = (AbstractPaperSettingOperationList)Activator.CreateInstance(factoryType, new object[]{printerType, category, listKey});
			paperSettingList.Initialize(blackListKeys);
			foreach (PaperSettingItem item in paperSettingList.Items)
			{
				item.GroupKey = listKey;
				// Each item's tap is routed back to this list instance, which applies exclusive
				// selection and saves the preference.
				item.SelectedAction = paperSettingList.SelectItem;
			}
			return paperSettingList;
		}

		static public void ReleaseList(List<PaperSettingItem> list)
		{
			list.Clear();
		}
	}

	public abstract class AbstractPaperSettingOperationList : AbstractBaseLayoutSettingList<PaperSettingItem>
	{
		private const string PaperSettingJsonResourceNameSpace = "FENLEDEX.Resources.Layout.Operations.PaperSetting";

		protected AbstractPaperSettingOperationList(PrinterType printerType, LayoutCategory category, string listKey)
			:base(listKey, PaperSettingJsonResourceNameSpace, null)
		{
			PrinterType = printerType;
			Category = category;
		}

		public override void Initialize(IEnumerable<string> blackListKeys = null)
		{
			base.Initialize(blackListKeys);
			SelectPreferenceItem();
		}

		/// <summary>
		/// With an Undefined attribute key nothing is deselected or saved and only the base
		/// handling runs; each subclass shown here returns a defined key.
		/// </summary>
		public override void SelectItem(PaperSettingItem item)
		{
			if(TargetAttributeKey != AttributeKey.Undefined)
			{
				ExclusiveSelection(item.ItemKey);
				PrintSettingsPreference.Set(Category, TargetAttributeKey, item.ItemKey);
			}
			base.SelectItem(item);
		}

		/// <summary>
		/// The allowed keys are the string values PrintSettings reports for this printer, category
		/// and attribute.
		/// </summary>
		protected override IEnumerable<string> GetWhiteItemKeyList()
		{
			return FENLEDEX.Library.PrintSettings.
				PrintSettings.
				GetStringValueList(PrinterType, Category, TargetAttributeKey);
		}

		/// <summary>
		/// Only the key, caption and two image names are copied, so every converted item starts
		/// unselected, with no group and no callback until GetList sets them.
		/// </summary>
		protected override void SetItems(System.Collections.ObjectModel.ObservableCollection<LayoutOperationItem> items)
		{
			var operationItems = new System.Collections.ObjectModel.ObservableCollection<PaperSettingItem>();
			foreach (var item in items)
			{
				var operationItem = new PaperSettingItem
				{
					ItemKey = item.ItemKey,
					Caption = item.Caption,
					ImageName = item.ImageName,
					HighlightImageName = item.HighlightImageName,
				};
				operationItems.Add(operationItem);
			}

			Items = operationItems;
		}

		protected abstract AttributeKey TargetAttributeKey {get;}
		private PrinterType PrinterType {get; set;}
		private LayoutCategory Category {get; set;}

		/// <summary>
		/// Lookup order is the saved preference, then the printer default, then the first item. If
		/// the saved key is absent (say it was filtered out), the default is selected, and if that
		/// is missing too, Items[0] is. The chosen key is then written back so the preference names
		/// an existing item. Items is indexed without a length check, so it must not be empty here.
		/// </summary>
		private void SelectPreferenceItem()
		{
			var defaultItemKey = PrintSettings.GetDefaultValue(this.Category, this.TargetAttributeKey, this.PrinterType);
			var itemKey = PrintSettingsPreference.Get(this.Category, this.TargetAttributeKey,
			                                          defaultItemKey);
			var item = Items.FirstOrDefault(a => a.ItemKey == itemKey);
			// A preference hit returns early without rewriting the stored value.
			if(item is null == false)
			{
				item.IsSelected = true;
				return;
			}

			item = Items.FirstOrDefault(a => a.ItemKey == defaultItemKey);
			if(item is null == true)
			{
				item = Items[0];
			}
			item.IsSelected = true;

			PrintSettingsPreference.Set(this.Category, this.TargetAttributeKey, item.ItemKey);
		}

		/// <summary>
		/// When no item has selectItemKey, every item ends up deselected.
		/// </summary>
		protected void ExclusiveSelection(string selectItemKey)
		{
			foreach (PaperSettingItem item in this.Items)
			{
				if(item.ItemKey == selectItemKey)
				{
					item.IsSelected = true;
				}
				else
				{
					item.IsSelected = false;
				}
			}
		}
	}

	/// <summary>
	/// The subclasses differ only in TargetAttributeKey. Their class names are the listKey values
	/// that GetList resolves, and their Initialize overrides only forward to the base.
	/// </summary>
	public class LayoutTypeList : AbstractPaperSettingOperationList
	{
		public LayoutTypeList(PrinterType printerType, LayoutCategory category, string listKey)
			:base(printerType, category, listKey)
		{
		}

		public override void Initialize(IEnumerable<string> blackListKeys = null)
		{
			base.Initialize(blackListKeys);
		}

		protected override AttributeKey TargetAttributeKey
		{
			get{ return AttributeKey.PageLayout; }
		}
	}

	public class PaperTypeList : AbstractPaperSettingOperationList
	{
		public PaperTypeList(PrinterType printerType, LayoutCategory category, string listKey)
			:base(printerType, category, listKey)
		{
		}

		public override void Initialize(IEnumerable<string> blackListKeys = null)
		{
			base.Initialize(blackListKeys);
		}

		protected override AttributeKey TargetAttributeKey
		{
			get{ return AttributeKey.MediaType; }
		}
	}

	public class PrintFinishTypeList : AbstractPaperSettingOperationList
	{
		public PrintFinishTypeList(PrinterType printerType, LayoutCategory category, string listKey)
			:base(printerType, category, listKey)
		{
		}

		public override void Initialize(IEnumerable<string> blackListKeys = null)
		{
			base.Initialize(blackListKeys);
		}

		protected override AttributeKey TargetAttributeKey
		{
			get{ return AttributeKey.FinishingType; }
		}
	}

	public class AutoCorrectionList : AbstractPaperSettingOperationList
	{
		public AutoCorrectionList(PrinterType printerType, LayoutCategory category, string listKey)
			:base(printerType, category, listKey)
		{
		}

		public override void Initialize(IEnumerable<string> blackListKeys = null)
		{
			base.Initialize(blackListKeys);
		}

		protected override AttributeKey TargetAttributeKey
		{
			get{ return AttributeKey.FaceBrighten; }
		}
	}
}
