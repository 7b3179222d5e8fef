/*
 * Loads a JSON resource embedded in the executing assembly and turns each of its items into a
 * LayoutSettingItem.LayoutOperationItem. ReadItemList deserializes the resource into the private
 * JsonData and JsonItem contract types, then maps each JsonItem through ToLayoutOperationItem.
 * That mapping copies every field unchanged except Caption, which is looked up by name against the
 * public static properties of LocalizeStrings.
 */
namespace FENLEDEX.Models.Layout
{
    using FENLEDEX.Models.Layout;
    using FENLEDEX.Library.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;

    public static class LayoutOperationItemReader
    {
        /// <summary>
        /// Top-level JSON object; its "items" array becomes Items.
        /// </summary>
        [DataContract]
        private class JsonData
        {
            [DataMember(Name = "items")]
            public JsonItem[] Items { get; private set; }
        }

        [DataContract]
        private class JsonItem
        {
            /// <summary>
            /// そのレイアウトアイテムのキー
            /// </summary>
            [DataMember(Name = "itemKey")]
            public string ItemKey { get; private set; }

            /// <summary>
            /// このアイテム選択後に使用するアイテムリストのキー
            /// </summary>
            [DataMember(Name = "nextListKeys")]
            public List<string> NextListKeys { get; private set; }

            /// <summary>
            /// アイコン画像ファイル名
            /// </summary>
            [DataMember(Name = "iconImageName")]
            public string IconImageName { get; private set; }

            /// <summary>
            /// アイコン画像ファイル名（ハイライト時）
            /// </summary>
            [DataMember(Name = "highlightIconImageName")]
            public string HighlightIconImageName { get; private set; }

            /// <summary>
            /// アイコン画像ファイル名（選択時）
            /// </summary>
            [DataMember(Name = "selectedIconImageName")]
            public string SelectedIconImageName { get; private set; }

            /// <summary>
            /// 説明テキスト
            /// </summary>
            [DataMember(Name = "caption")]
            public string Caption { get; private set; }

            /// <summary>
            /// アイテムのオートメーションID
            /// </summary>
            [DataMember(Name = "automationId")]
            public string AutomationId { get; private set; }

            /// <summary>
            /// プリント画像のプレビュー画像ファイル名
            /// </summary>
            [DataMember(Name = "previewImageName", IsRequired = false)]
            public string PreviewImageName { get; private set; }

            /// <summary>
            /// プレビュー画像のプリント画像ファイル名
            /// </summary>
            [DataMember(Name = "printImageName", IsRequired = false)]
            public string PrintImageName { get; private set; }

            /// <summary>
            /// Caption is the only field changed on the way through; the image names, keys and
            /// automation ID are passed as read.
            /// </summary>
            public LayoutSettingItem.LayoutOperationItem ToLayoutOperationItem()
            {
                return new LayoutSettingItem.LayoutOperationItem
                {
                    ItemKey = ItemKey,
                    Caption = GetReflectionStaticString(typeof(Resources.Localize.LocalizeStrings), Caption),
                    AutomationId = AutomationId,
                    ImageName = IconImageName,
                    HighlightImageName = HighlightIconImageName,
                    SelectedImageName = SelectedIconImageName,
                    NextListKeys = NextListKeys,
                    PreviewImageName = PreviewImageName,
                    PrintImageName = PrintImageName
                };
            }

            /// <summary>
            /// Treats memberName as the name of a public static property on type and returns that
            /// property's value. memberName itself comes back unchanged if it is null or empty, if
            /// no such property exists, or if the getter throws. For example, a caption "Foo" with
            /// no Foo property shows as the literal text "Foo".
            /// </summary>
            private string GetReflectionStaticString(Type type, string memberName)
            {
                string value = memberName;
                if (!string.IsNullOrEmpty(memberName))
                {
                    try
                    {
                        // Target is null because only static members are looked up.
                        value = (string)type.InvokeMember(memberName, BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty, null, null, null);
                    }
                    catch (TargetInvocationException)
                    {
                    }
                    catch (MissingMemberException)
                    {
                        // メンバー名の指定ミスはすっ飛ばす
                    }
                }
                return value;
            }
        }

        /// <summary>
        /// path names a resource inside this assembly, not a file on disk. If the JSON has no
        /// "items" array, Items is null and Select throws ArgumentNullException.
        /// </summary>
        public static IEnumerable<LayoutSettingItem.LayoutOperationItem> ReadItemList(string path)
        {
            var jsonData = JSonUtils.DeserializeFromResourceFile<JsonData>(Assembly.GetExecutingAssembly(), path);
            // Select is deferred, so conversion and the reflection lookups run each time the
            // result is enumerated.
            return jsonData.Items.Select(a => a.ToLayoutOperationItem());
        }
    }
}
