/*
 * Loads the paper-setting entries for one printer type and layout category from a JSON file
 * embedded in the executing assembly. GetPaperSettingList turns the printer type into a resource
 * name and passes it to the PaperSettingList constructor. That constructor deserializes the whole
 * file, keeps the items of the category whose string equals the enum name, and maps each one into
 * a PaperSettingListSettingItem. Captions in the JSON are treated as names of public static
 * LocalizeStrings properties and are replaced by the property value when the lookup succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.Common;
using FENLEDEX.Resources.Localize;
using PrinterType = FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType;

namespace FENLEDEX.Models.Layout.LayoutOperation
{
	static public class PaperSettingListGetter
	{
		private const string PaperSettingJsonResourceNameSpace = "FENLEDEX.Resources.Layout.Operations.PaperSetting";
		private const string PaperSettingJsonFilePrefix = "PaperSettingList";

		/// <summary>
		/// The resource name is built from the printer type, for example
		/// "FENLEDEX.Resources.Layout.Operations.PaperSetting.PaperSettingList" followed by the
		/// printer type name and ".json", so each printer type needs its own embedded file.
		/// </summary>
		static public PaperSettingList GetPaperSettingList(PrinterType printerType, LayoutCategory category)
		{
			// The enum's ToString name is interpolated, so renaming a PrinterType member changes
			// the resource name that is looked up.
			var path = PaperSettingJsonResourceNameSpace + $".{PaperSettingJsonFilePrefix}{printerType}.json";
			return new PaperSettingList(printerType, category, path);
		}
	}

	public class PaperSettingList
	{
		public PrinterType PrinterType {get; private set;}
		public LayoutCategory LayoutCategory {get; private set;}
		public IEnumerable<PaperSettingListSettingItem> Items {get; private set;}

		public PaperSettingList(PrinterType printerType, LayoutCategory category, string jsonPath)
		{
			this.PrinterType = printerType;
			this.LayoutCategory = category;

			var assembly = System.Reflection.Assembly.GetExecutingAssembly();
			// The resource is read from the assembly that contains this code, so the JSON has to
			// be embedded in that assembly.
			var jsonData = JSonUtils.DeserializeFromResourceFile<JsonData>(assembly, jsonPath);

			foreach(var jsonCategory in jsonData.Categories)
			{
				// Matching uses exact, case-sensitive string equality with the enum name. With no
				// match Items stays null, and if several categories match, the last one wins.
				if(jsonCategory.LayoutCategory == category.ToString())
				{
					// Select is deferred, so the projection and its reflection lookup run again,
					// producing new item objects, each time Items is enumerated.
					this.Items = jsonCategory.Items.Select(a=>a.PaperSettingListSettingItem());
				}
			}
		}

		#region json
		[DataContract()]
		private class JsonPaperSettingItem
		{

			[DataMember(Name = "itemKey")]
			public string ItemKey {get; private set;}

			[DataMember(Name = "detailListKey")]
			public string DetailListKey {get; private set;}

			[DataMember(Name = "caption")]
			public string Caption {get; private set;}

			public PaperSettingListSettingItem PaperSettingListSettingItem()
			{
				var caption = GetReflectionStaticString(typeof(LocalizeStrings), this.Caption);
				return new PaperSettingListSettingItem(this.ItemKey, this.DetailListKey, caption);
			}

			/// <summary>
			/// Returns memberName unchanged when it is null or empty, or when the property getter
			/// throws (wrapped as TargetInvocationException); otherwise returns the static
			/// property's value, so a caption naming an existing LocalizeStrings property becomes
			/// that localized text.
			/// </summary>
			private string GetReflectionStaticString(Type type, string memberName)
			{
				string text = memberName;
				if (!string.IsNullOrEmpty(memberName))
				{
					try
					{
						text = (string)type.InvokeMember(memberName, BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty, null, null, null);
					}
					catch (TargetInvocationException)
					{
					}
				}
				return text;
			}
		}

		[DataContract()]
		private class JsonCategoryItem
		{

			[DataMember(Name = "layoutCategory")]
			public string LayoutCategory {get; private set;}

			[DataMember(Name = "items")]
			public JsonPaperSettingItem[] Items {get; private set;}
		}

		[DataContract()]
		private class JsonData
		{
			[DataMember(Name = "categories")]
			public JsonCategoryItem[] Categories {get; private set;}
		}

		#endregion

	}

	public class PaperSettingListSettingItem
	{
		public PaperSettingListSettingItem(string itemKey, string detailListKey, string caption)
		{
			this.ItemKey = itemKey;
			this.DetailListKey = detailListKey;
			this.Caption = caption;
		}

		public string ItemKey {get; private set;}
		public string DetailListKey {get; private set;}
		public string Caption {get; private set;}
	}
}
