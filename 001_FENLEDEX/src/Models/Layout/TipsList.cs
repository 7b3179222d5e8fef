/*
 * Decides which tips to show for each layout category and remembers which ones the user turned
 * off. The full tip list per category comes from an embedded JSON resource, and the turned-off
 * tips are stored as a JSON dictionary under one preference key. TipsToShow returns a category's
 * whole list unless every tip in it is marked off. SetTipsToDisable marks the whole list off, and
 * RestoreDisabledTips resets every category to empty. Reading stored data through GetDisabledTips
 * also rewrites it with exactly the default set of categories.
 */
using System.Collections.Generic;
using FENLEDEX.ViewModels.Pages;
using System.Reflection;
using System.Runtime.Serialization;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Preference;
using static FENLEDEX.ViewModels.Pages.TipsViewModel;

namespace FENLEDEX.Models.Layout
{
    public class TipsList
    {
        /// <summary>
        /// Shape of one entry in the resource: a category name and the names of its tip types, both
        /// parsed later with Enum.Parse.
        /// </summary>
        [DataContract]
        private class JsonItem
        {
            [DataMember(Name = "layout_category")]
            public string LayoutCategory { get; private set; }

            [DataMember(Name = "tips_types")]
            public List<string> TipsTypes { get; private set; }
        }

        [DataContract]
        private class JsonData
        {
            [DataMember(Name = "tips")]
            public JsonItem[] Items { get; private set; }
        }

        const string TipsJsonResourceNameSpace = "FENLEDEX.Resources.Layout.Tips.json";

        const string _disabledTipsPreferenceKey = "TipsDisabledLayoutList";

        /// <summary>
        /// Gets list of tips associated with the layout.
        /// </summary>
        /// <returns>List of tips to show.</returns>
        public static List<TipsType> TipsToShow(LayoutCategory layoutCategory)
        {
            var disabledTipsDictionary = GetDisabledTips();
            var tipsListDictionary = GetSpecificTipsList();

            // Throws KeyNotFoundException if the category has no entry in the resource. The
            // disabled dictionary always has an entry, since GetDisabledTips fills in every
            // default category.
            foreach (var tips in tipsListDictionary[layoutCategory])
            {
                // Example: the resource lists A and B for Layout1. If both A and B are stored as
                // off, an empty list is returned. If only A is stored, B is found missing, so the
                // stored list is cleared and saved, and A and B are returned.
                if (disabledTipsDictionary[layoutCategory].Contains(tips) == false)
                {
                    disabledTipsDictionary[layoutCategory].Clear();
                    string json = CreateTipsJson(disabledTipsDictionary);
                    PreferenceUtil.Save(_disabledTipsPreferenceKey, json);

                    return tipsListDictionary[layoutCategory];
                }
            }

            return new List<TipsType>();
        }

        public static void SetTipsToDisable(LayoutCategory layoutCategory)
        {
            var tipsList = GetSpecificTipsList();
            var dic = CreateTipsDictionary(PreferenceUtil.Load(_disabledTipsPreferenceKey, string.Empty));

            // A missing stored value starts from the defaults; otherwise all stored categories are
            // kept as they are, without merging.
            if (dic == null) dic = CreateDefaultDisabledTips();
            // The whole resource list is copied, so afterwards TipsToShow returns nothing for this
            // category until the stored list is cleared again.
            dic[layoutCategory] = tipsList[layoutCategory];

            string json = CreateTipsJson(dic);
            PreferenceUtil.Save(_disabledTipsPreferenceKey, json);
        }

        public static void RestoreDisabledTips()
        {
            // Every category gets an empty off-list, so every tip shows again on the next
            // TipsToShow call.
            string json = CreateTipsJson(CreateDefaultDisabledTips());
            PreferenceUtil.Save(_disabledTipsPreferenceKey, json);
        }

        private static Dictionary<LayoutCategory, List<TipsType>> CreateTipsDictionary(string json)
        {
            return JSonUtils.Deserialize<Dictionary<LayoutCategory, List<TipsType>>>(json);
        }

        private static string CreateTipsJson(Dictionary<LayoutCategory, List<TipsType>> keyValuePairs)
        {
            return JSonUtils.Serialize(keyValuePairs);
        }

        private static Dictionary<LayoutCategory, List<TipsType>> GetSpecificTipsList()
        {
            Dictionary<LayoutCategory, List<TipsType>> tipsListDic = new Dictionary<LayoutCategory, List<TipsType>>();

            var jsonData = JSonUtils.DeserializeFromResourceFile<JsonData>(
                Assembly.GetExecutingAssembly(), TipsJsonResourceNameSpace);
            // Enum.Parse throws on a name that is not a member, and Dictionary.Add throws if the
            // resource lists a category twice.
            foreach (JsonItem items in jsonData.Items)
            {
                List<TipsType> jsons = new List<TipsType>();
                foreach (string s in items.TipsTypes)
                {
                    jsons.Add((TipsType)System.Enum.Parse(typeof(TipsType), s));
                }

                tipsListDic.Add((LayoutCategory)System.Enum.Parse(typeof(LayoutCategory), items.LayoutCategory), jsons);
            }

            return tipsListDic;
        }

        private static Dictionary<LayoutCategory, List<TipsType>> GetDisabledTips()
        {
            var disabledTips = CreateTipsDictionary(PreferenceUtil.Load(_disabledTipsPreferenceKey, string.Empty));
            var defaultTips = CreateDefaultDisabledTips();
            var mergedResult = new Dictionary<LayoutCategory, List<TipsType>>();


            // When deserialization yields null, the defaults are used, with an empty list for
            // every category.
            if (disabledTips == null)
            {
                mergedResult = defaultTips;
            }
            else
            {
                // For each key value pair we add any items that exist the default dic
                // and not the disabled dic - ignore any items that are aleady there.
                // We should always add any layout categories that exist in the defaults
                foreach (var kvp in defaultTips)
                {
                    // Keys come only from the defaults, so a stored category not among them is
                    // dropped from the result and from the saved data.
                    var key = kvp.Key;

                    // This check makes sure the layout is in the disabled tips,
                    // and addeds it if it is not there.
                    if (disabledTips.ContainsKey(key))
                    {
                        mergedResult.Add(key, disabledTips[key]);
                    }
                    else
                    {
                        mergedResult.Add(key, defaultTips[key]);
                    }

                }
            }

            // The data is saved again in case it was changed
            string json = CreateTipsJson(mergedResult);
            PreferenceUtil.Save(_disabledTipsPreferenceKey, json);

            return mergedResult;
        }

        private static Dictionary<LayoutCategory, List<TipsType>> CreateDefaultDisabledTips()
        {
            // One empty list for each of the 18 categories; a category missing here would also be
            // missing from the merged result of GetDisabledTips.
            return new Dictionary<LayoutCategory, List<TipsType>>
            {
                {LayoutCategory.Document, new List<TipsType>() },
                {LayoutCategory.Layout1, new List<TipsType>() },
                {LayoutCategory.Layout2, new List<TipsType>() },
                {LayoutCategory.Layout3, new List<TipsType>() },
                {LayoutCategory.Layout4, new List<TipsType>() },
                {LayoutCategory.Layout5, new List<TipsType>() },
                {LayoutCategory.Layout6, new List<TipsType>() },
                {LayoutCategory.Layout7, new List<TipsType>() },
                {LayoutCategory.Layout8, new List<TipsType>() },
                {LayoutCategory.Single, new List<TipsType>() },
                {LayoutCategory.Nup, new List<TipsType>() },
                {LayoutCategory.Bookmark, new List<TipsType>() },
                {LayoutCategory.Shuffle, new List<TipsType>() },
                {LayoutCategory.Combination, new List<TipsType>() },
                {LayoutCategory.IdPhoto, new List<TipsType>() },
                {LayoutCategory.Seal, new List<TipsType>() },
                {LayoutCategory.SquareSingle, new List<TipsType>() },
                {LayoutCategory.SquareNup, new List<TipsType>() }
            };
        }
    }
}
