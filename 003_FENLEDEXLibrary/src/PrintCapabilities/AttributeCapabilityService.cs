/*
 * Builds, once per printer type, a lookup of which print attributes and values a printer offers
 * for each layout category and each paper/layout combination, and answers queries against it.
 * GetKeys and GetValues first call CreateCapabilityCache. It returns at once if that printer's
 * cache exists; otherwise it walks LayoutInfoGetterService's layout list, gathers attribute values
 * as strings, then copies them into a final cache with each list sorted by enum order. The three
 * caches live on the single instance reached through Instance and are not rebuilt once set. Query
 * failures are logged and become empty results rather than exceptions.
 */
using Newtonsoft.Json;
using FENLEDEX.Library.Layout.Information;
using FENLEDEX.Library.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLEDEX.Library.PrintCapabilities
{
    class AttributeCapabilityService
    {
        /// <summary>
        /// Categories for CP and CP2ndG. CreateCapabilityCache keeps only layouts whose category is
        /// in this list, so a category left out gets no cache entry and lookups for it throw
        /// KeyNotFoundException inside the query methods.
        /// </summary>
        private List<LayoutCategory> _categoryListCP = new List<LayoutCategory>()
        {
            LayoutCategory.Single,
            LayoutCategory.Nup,
            LayoutCategory.Bookmark,
            LayoutCategory.Shuffle,
            LayoutCategory.Combination,
            LayoutCategory.IdPhoto,
            LayoutCategory.Seal
        };
        /// <summary>
        /// Categories for QX: only the two square ones, so the QX cache holds nothing for the CP
        /// categories.
        /// </summary>
        private List<LayoutCategory> _categoryListQX = new List<LayoutCategory>()
        {
            LayoutCategory.SquareSingle,
            LayoutCategory.SquareNup
        };
        /// <summary> // CP
        /// Key: LayoutCategory  -> 本体条件
        ///   Key: PaperType, LayoutType  -> (Paper, Layout, Border紙厚)
        ///     Key: AttributeKey -> Attribute    value：implements Enum
        ///       List<string>
        /// </summary> // CP
        private Dictionary<LayoutCategory, Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>>> _cacheCP = null;
        /// <summary> // QX
        /// Key: LayoutCategory  -> 本体条件
        ///   Key: PaperType, LayoutType  -> (Paper, Layout, Border紙厚)
        ///     Key: AttributeKey -> Attribute    value：implements Enum
        ///       List<string>
        /// </summary> // QX
        private Dictionary<LayoutCategory, Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>>> _cacheQX = null;
        /// <summary> //CP2ndG
        /// Key: LayoutCategory  -> 本体条件
        ///   Key: PaperType, LayoutType  -> (Paper, Layout, Border紙厚)
        ///     Key: AttributeKey -> Attribute    value：implements Enum
        ///       List<string>
        /// </summary>CP2ndG
        private Dictionary<LayoutCategory, Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>>> _cacheCP2ndG = null;

        /// <summary>
        /// Lazily created single instance; the lock around the null check keeps two threads from
        /// each constructing one.
        /// </summary>
        private static AttributeCapabilityService _instance;
        private static object _instanceCreateLocker = new object();
        public static AttributeCapabilityService Instance
        {
            get
            {
                lock (_instanceCreateLocker)
                {
                    if (_instance == null) _instance = new AttributeCapabilityService();
                }
                return _instance;              
            }
        }
        /// <summary>
        /// Private, so the only instance is the one handed out by Instance.
        /// </summary>
        private AttributeCapabilityService()
        {
        }
        /// <summary>
        /// CP2ndG shares CP's category list. Unknown, and any value the switch does not name, falls
        /// through to an empty list. For the known printers the field's own list object is
        /// returned, not a copy.
        /// </summary>
        public IEnumerable<LayoutCategory> GetLayoutCategories(
            FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType printer)
        {
            List<LayoutCategory> result = null;
            switch (printer)
            {
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP:
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG:
                    result = this._categoryListCP;
                    break;
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.QX:
                    result = this._categoryListQX;
                    break;
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.Unknown:
                    break;
            }
            return result ?? new List<LayoutCategory>();
        }
        /// <param name="paperSetting">null が指定された場合、全紙の属性を取得する</param>
        public IEnumerable<AttributeKey> GetKeys(FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType printer, LayoutCategory category, PaperSetting paperSetting)
        {
            // Each branch builds the cache before indexing it. A category absent from that
            // printer's cache, or a paper setting absent from the category, throws
            // KeyNotFoundException, which the catch logs. Unknown leaves result null. Both cases
            // end as an empty list.
            List<AttributeKey> result = null;
            try
            {
                switch (printer)
                {
                    case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP:
                        //レイアウトの一覧をロード
                        CreateCapabilityCache(printer);
                        result = this.GetKeys(paperSetting, this._cacheCP[category]);
                        break;
                    case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.QX:
                        //レイアウトの一覧をロード
                        CreateCapabilityCache(printer);
                        result = this.GetKeys(paperSetting, this._cacheQX[category]);
                        break;
                    case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG:
                        //レイアウトの一覧をロード
                        CreateCapabilityCache(printer);
                        result = this.GetKeys(paperSetting, this._cacheCP2ndG[category]);
                        break;
                    case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.Unknown:
                        break;
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
            }
            return result ?? new List<AttributeKey>();
        }
        /// <param name="paperSetting">null が指定された場合、全紙の属性を取得する</param>
        public IEnumerable<string> GetValues(FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType printer, LayoutCategory category, PaperSetting paperSetting, AttributeKey key)
        {             
            // Unknown skips the cache build and leaves dict null, giving an empty list. A category
            // missing from the printer's cache throws at the indexer and is caught and logged the
            // same way.
            List<string> result = null;

            try
            {
                if (printer != FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.Unknown) CreateCapabilityCache(printer);

                Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>> dict = null;
                switch (printer)
                {
                    case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP:
                        dict = this._cacheCP[category];
                        break;
                    case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.QX:
                        dict = this._cacheQX[category];
                        break;
                    case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG:
                        dict = this._cacheCP2ndG[category];
                        break;
                    case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.Unknown:
                        break;
                }

                if (dict != null)
                {
                    // For the LayoutCategory key the answer is not read from dict: it is the names
                    // of the attribute keys GetKeys finds for this category and paper, e.g.
                    // "Borderless", "FillDots". The nested GetKeys calls CreateCapabilityCache
                    // again, which returns at once because the cache now exists.
                    if (key == AttributeKey.LayoutCategory)
                    {
                        result = this.GetKeys(printer, category, paperSetting).Select(x => x.ToString()).ToList(); ;
                    }
                    else
                    {
                        // Every other key goes to the private overload, which chooses by the kind
                        // of key and by whether paperSetting is null.
                        result = this.GetValues(printer, paperSetting, dict, key);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
            }
            return result ?? new List<string>();
        }

        /// <summary>
        /// Builds the printer's cache in two passes: first an unsorted working dictionary from the
        /// layout list, then a copy whose value lists are sorted by enum order. The field is
        /// assigned only at the end, so a cache that exists is complete, and a set field makes
        /// later calls return immediately.
        /// </summary>
        private void CreateCapabilityCache(FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType printer)
        {
            // Every cache key uses GlossyPrint. PaperSettingDictionaryKey ignores the finish, so a
            // PaperSetting with another finish still finds its entry in GetKeys and GetValues.
            PrintFinishType finishType = PrintFinishType.GlossyPrint;

            List<LayoutCategory> categoryList;
            Dictionary<LayoutCategory, Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>>> cache;
            switch (printer)
            {
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP:
                    cache = this._cacheCP;
                    categoryList = this._categoryListCP;
                    break;
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.QX:
                    cache = this._cacheQX;
                    categoryList = this._categoryListQX;
                    break;
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG:
                    cache = this._cacheCP2ndG;
                    categoryList = this._categoryListCP;
                    break;
                // Unknown and any other printer value build nothing.
                default:
                    return;
            }
            // Once built, the cache is reused as is; later changes to LayoutInfos do not reach it.
            if (cache != null) return;

            var dict_work = new Dictionary<LayoutCategory, Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>>>();
            // Each layout whose category belongs to this printer contributes. Several layouts with
            // the same paper and layout type merge into one attribute dictionary, and
            // AddCategoryAttribute drops repeated values.
            foreach (LayoutInfo info in LayoutInfoGetterService.Instance.LayoutInfos)
            {
                LayoutCategory category = info.LayoutType.ToLayoutCategory();
                if (categoryList.Contains(category))
                {
                    // The two keys differ only in AutoCorrectionOnPrinterSide and map to one
                    // shared attribute dictionary, so a PaperSetting with correction on or off
                    // finds the same attributes.
                    PaperSettingDictionaryKey layoutConditionKey = new PaperSettingDictionaryKey(info.PaperType, info.LayoutType, finishType, AutoCorrectionOnPrinterSide.On);
                    PaperSettingDictionaryKey layoutConditionKey2 = new PaperSettingDictionaryKey(info.PaperType, info.LayoutType, finishType, AutoCorrectionOnPrinterSide.Off);

                    Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>> categoryAttributesForPaperLayout = null;
                    Dictionary<AttributeKey, List<string>> categoryAttributes = null;

                    if (dict_work.ContainsKey(category))
                    {
                        categoryAttributesForPaperLayout = dict_work[category];
                        // Only the On key is checked because the Off key is always added together
                        // with it, so finding one means the other is present too.
                        if (categoryAttributesForPaperLayout.ContainsKey(layoutConditionKey))
                        {
                            categoryAttributes = categoryAttributesForPaperLayout[layoutConditionKey];
                        }
                        else
                        {
                            categoryAttributes = new Dictionary<AttributeKey, List<string>>();
                            categoryAttributesForPaperLayout.Add(layoutConditionKey, categoryAttributes);
                            categoryAttributesForPaperLayout.Add(layoutConditionKey2, categoryAttributes);
                        }
                    }
                    else
                    {
                        categoryAttributesForPaperLayout = new Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>>();
                        dict_work.Add(category, categoryAttributesForPaperLayout);
                        categoryAttributes = new Dictionary<AttributeKey, List<string>>();
                        categoryAttributesForPaperLayout.Add(layoutConditionKey, categoryAttributes);
                        categoryAttributesForPaperLayout.Add(layoutConditionKey2, categoryAttributes);
                    }

                    // Values are stored as enum names. The second pass parses them back with
                    // Enum.Parse, so each string must be a member name of the enum that its key is
                    // sorted by.
                    AddCategoryAttribute(categoryAttributes, AttributeKey.PaperTypeLandscape, info.PaperTypeLandscape.ToString());
                    AddCategoryAttribute(categoryAttributes, AttributeKey.Borderless, info.Borderless.ToString());
                    AddCategoryAttribute(categoryAttributes, AttributeKey.BorderWidthType, info.BorderWidthType.ToString());
                    // Only rotatable layouts get a LayoutOrientation key at all, and then with
                    // both Portrait and Landscape.
                    if (info.Rotation)
                    {
                        AddCategoryAttribute(categoryAttributes, AttributeKey.LayoutOrientation, LayoutOrientation.Portrait.ToString());
                        AddCategoryAttribute(categoryAttributes, AttributeKey.LayoutOrientation, LayoutOrientation.Landscape.ToString());
                    }
                    AddCategoryAttribute(categoryAttributes, AttributeKey.FittingMethod, FittingMethod.Inside.ToString());
                    // Shuffle layouts offer only Inside fitting; every other category also offers
                    // Crop.
                    if (category != LayoutCategory.Shuffle)
                    {
                        AddCategoryAttribute(categoryAttributes, AttributeKey.FittingMethod, FittingMethod.Crop.ToString());
                    }

                    // FillDots, and further down FilterType, offer every member of their enum for
                    // every layout.
                    foreach (object value in Enum.GetValues(typeof(FillDots)))
                    {
                        AddCategoryAttribute(categoryAttributes, AttributeKey.FillDots, value.ToString());
                    }

                    // Border colors are offered only on CP and CP2ndG, and only for layouts whose
                    // ChangeableBorderColor is anything but False; QX layouts never get a
                    // BorderColor key.
                    if (printer == FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP || printer == FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG)
                    {
                        if (info.ChangeableBorderColor != ChangeableBorderColor.False)
                        {
                            foreach (object value in Enum.GetValues(typeof(BorderColor)))
                            {
                                AddCategoryAttribute(categoryAttributes, AttributeKey.BorderColor, value.ToString());
                            }
                        }
                    }
                    // Square layouts use the frame list for paper SB, other layouts the list for P;
                    // both are every FrameType.
                    if (category.IsSquareLayout())
                    {
                        foreach (FrameType type in PaperType.SB.GetFrameList())
                        {
                            AddCategoryAttribute(categoryAttributes, AttributeKey.FrameType, type.ToString());
                        }
                    }
                    else
                    {
                        foreach (FrameType type in PaperType.P.GetFrameList())
                        {
                            AddCategoryAttribute(categoryAttributes, AttributeKey.FrameType, type.ToString());
                        }
                    }

                    foreach (object value in Enum.GetValues(typeof(FilterType)))
                    {
                        AddCategoryAttribute(categoryAttributes, AttributeKey.FilterType, value.ToString());
                    }

                    // Overcoat options: QX for every category, CP2ndG only for Single, Nup and
                    // Combination, plain CP never. QX skips the Heart_Rotate overcoat type.
                    if (printer == FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.QX ||
                        (printer == FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG && (category == LayoutCategory.Single || category == LayoutCategory.Nup || category == LayoutCategory.Combination )))
                    {
                        foreach (object value in Enum.GetValues(typeof(OvercoatType)))
                        {
                            if (printer == FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.QX && (OvercoatType)value == OvercoatType.Heart_Rotate) continue;
                            AddCategoryAttribute(categoryAttributes, AttributeKey.OvercoatType, value.ToString());
                        }
                        foreach (object value in Enum.GetValues(typeof(OvercoatColorType)))
                        {
                            AddCategoryAttribute(categoryAttributes, AttributeKey.OvercoatColorType, value.ToString());
                        }
                    }

                    // Date imprint is offered only on the single-photo layouts, square or not.
                    if (category == LayoutCategory.Single || category == LayoutCategory.SquareSingle)
                    {
                        foreach (object value in Enum.GetValues(typeof(DateType)))
                        {
                            AddCategoryAttribute(categoryAttributes, AttributeKey.DateType, value.ToString());
                        }
                    }

                    // Corner rounding is offered only on QX.
                    if (printer == FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.QX)
                    {
                        foreach (object value in Enum.GetValues(typeof(CornerRadius)))
                        {
                            AddCategoryAttribute(categoryAttributes, AttributeKey.CornerRadius, value.ToString());
                        }
                    }

                }
            }

            // Second pass: a fresh dictionary at every level. The On and Off keys that shared one
            // attribute dictionary in dict_work each get their own copy here, with equal contents.
            var caches = new Dictionary<LayoutCategory, Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>>>();
            foreach (KeyValuePair<LayoutCategory, Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>>> item1 in dict_work)
            {
                Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>> d = new Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>>();
                foreach (KeyValuePair<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>> item2 in item1.Value)
                {
                    Dictionary<AttributeKey, List<string>> ad = new Dictionary<AttributeKey, List<string>>();
                    foreach (KeyValuePair<AttributeKey, List<string>> item3 in item2.Value)
                    {
                        // Starts empty, so AttributeKey.None, a key the switch does not name, or a
                        // value that fails to parse still gets an entry, just with no values.
                        List<string> ldata = new List<string>();
                        try
                        {
                            // Each key's strings are parsed back into its own enum type and sorted
                            // by underlying value. For example, FittingMethod values collected as
                            // Inside then Crop come out in FittingMethod's declared numeric order.
                            switch (item3.Key)
                            {
                                case AttributeKey.LayoutCategory:
                                    ldata = SortEnumOrder<LayoutCategory>(item3.Value).ToList();
                                    break;
                                case AttributeKey.LayoutType:
                                    ldata = SortEnumOrder<LayoutType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.PaperType:
                                    ldata = SortEnumOrder<PaperType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.PaperTypeLandscape:
                                    ldata = SortEnumOrder<PaperTypeLandscape>(item3.Value).ToList();
                                    break;
                                case AttributeKey.Borderless:
                                    ldata = SortEnumOrder<Borderless>(item3.Value).ToList();
                                    break;
                                case AttributeKey.BorderWidthType:
                                    ldata = SortEnumOrder<BorderWidthType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.FittingMethod:
                                    ldata = SortEnumOrder<FittingMethod>(item3.Value).ToList();
                                    break;
                                case AttributeKey.LayoutOrientation:
                                    ldata = SortEnumOrder<LayoutOrientation>(item3.Value).ToList();
                                    break;
                                case AttributeKey.FillDots:
                                    ldata = SortEnumOrder<FillDots>(item3.Value).ToList();
                                    break;
                                case AttributeKey.BorderColor:
                                    ldata = SortEnumOrder<BorderColor>(item3.Value).ToList();
                                    break;
                                case AttributeKey.FrameType:
                                    ldata = SortEnumOrder<FrameType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.FilterType:
                                    ldata = SortEnumOrder<FilterType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.OvercoatType:
                                    ldata = SortEnumOrder<OvercoatType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.OvercoatColorType:
                                    ldata = SortEnumOrder<OvercoatColorType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.DateType:
                                    ldata = SortEnumOrder<DateType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.PrintFinishType:
                                    ldata = SortEnumOrder<PrintFinishType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.PrinterType:
                                    ldata = SortEnumOrder<FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType>(item3.Value).ToList();
                                    break;
                                case AttributeKey.AutoCorrectionOnPrinterSide:
                                    ldata = SortEnumOrder<AutoCorrectionOnPrinterSide>(item3.Value).ToList();
                                    break;
                                case AttributeKey.CornerRadius:
                                    ldata = SortEnumOrder<CornerRadius>(item3.Value).ToList();
                                    break;
                                case AttributeKey.None:
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A parse failure is logged, and that key keeps an empty list instead
                            // of aborting the whole cache build.
                            DebugLog.Error(this, ex);
                        }
                        ad.Add(item3.Key, ldata);
                    }
                    d.Add(item2.Key, ad);
                }
                caches.Add(item1.Key, d);
            }
            // Publishing the finished cache only here is what the null check near the start of
            // this method relies on.
            switch (printer)
            {
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP:
                    this._cacheCP = caches;
                    break;
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.QX:
                    this._cacheQX = caches;
                    break;
                case FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG:
                    this._cacheCP2ndG = caches;
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// AddCategoryAttribute
        /// </summary>
        private static void AddCategoryAttribute(Dictionary<AttributeKey, List<string>> categoryAttributes, AttributeKey key, string value)
        {
            // Creates the key's list on first use and appends value only if it is absent, so each
            // list holds distinct strings in first-seen order.
            List<string> values;
            if (categoryAttributes.ContainsKey(key))
            {
                values = categoryAttributes[key];
            }
            else
            {
                values = new List<string>();
                categoryAttributes.Add(key, values);
            }
            if (values.Contains(value) == false)
            {
                values.Add(value);
            }
        }
        /// <summary>
        /// SortEnumOrder
        /// </summary>
        private static IEnumerable<string> SortEnumOrder<T>(IEnumerable<string> values)
        {
            // Enum.Parse throws for a string that is not a member name of T, and the caller
            // catches that. List.Sort on an enum compares underlying integers, so the result
            // follows the members' numeric order, not alphabetical order. The returned sequence is
            // lazy and is materialised by the caller's ToList.
            List<T> list = values.Select<string, T>(x => (T)Enum.Parse(typeof(T), x)).ToList<T>();
            list.Sort();
            return list.Select<T, string>(x => x.ToString());
        }

        /// <summary>
        /// Get Keys.
        /// </summary>
        private List<AttributeKey> GetKeys(PaperSetting paperSetting, Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>> cache)
        {
            // With no paper setting, takes the union over every paper/layout entry of the entry's
            // attribute keys plus those GetAttributeKeys reports for its key; Distinct removes the
            // repeats across entries. With a paper setting, only that entry is read, and
            // KeyNotFoundException is thrown if the category has no such paper and layout.
            List<AttributeKey> keys;

            if (paperSetting == null)
            {// 全体の属性一覧を返す。
                keys = new List<AttributeKey>();
                foreach (KeyValuePair<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>> item in cache)
                {
                    keys.AddRange(item.Value.Keys.ToList<AttributeKey>());
                    keys.AddRange(item.Key.GetAttributeKeys());
                }
            }
            else
            {// 指定された紙を使用する属性一覧を返す。
                PaperSettingDictionaryKey layoutConditionKey = new PaperSettingDictionaryKey(paperSetting);
                keys = cache[layoutConditionKey].Keys.ToList<AttributeKey>();
                keys.AddRange(layoutConditionKey.GetAttributeKeys());
            }
            return keys.Distinct().ToList<AttributeKey>();
        }
        private List<string> GetValues(FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType printer, PaperSetting paperSetting, Dictionary<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>> cache, AttributeKey key)
        {
            // Four cases, in order. PrintFinishType has a fixed list. Keys that belong to
            // PaperSettingDictionaryKey are gathered from the cache's keys. Any other key comes
            // from one entry when paperSetting is given, and from all entries otherwise.
            List<string> values = new List<string>();

            // The finish list does not depend on category, paper or cache: CP2ndG offers
            // GlossyPrint, Pattern2 and Pattern3, and every other printer only GlossyPrint.
            if (key == AttributeKey.PrintFinishType)
            {
                //調色モードは、プリンタ側で変更可能なものが存在するが、対応は不要
                //プリンタ側が変更されたら取得できない、あるはずのない設定値の場合は、SPL上の設定値で出力する
                //挙動は以下の通りとすることとしたので、それに基づき実装する

                //a)	液晶の設定値では絵柄ありが選択できていてプリンタ側に対応する絵柄が入っていない場合は、プリンタ側を優先する（標準動作）
                //b)	液晶の設定値で絵柄ありが選択できていて、なおかつプリンタ側には対応する絵柄が入っている場合は、液晶の設定を優先する
                if (printer == FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP2ndG)
                {
                    values = new List<string>() { PrintFinishType.GlossyPrint.ToString(), PrintFinishType.Pattern2.ToString(), PrintFinishType.Pattern3.ToString() };
                }
                else
                {
                    values = new List<string>() { PrintFinishType.GlossyPrint.ToString() };
                }                  
            }
            else if (PaperSettingDictionaryKey.ContainsKey(key))
            {
                // For attributes held in the key itself, paperSetting is ignored. Each cache key
                // contributes its string for this attribute, duplicates are removed, and
                // SortDetailAttributeValus sets the order.
                List<string> allLayoutCondition = new List<string>();
                foreach (PaperSettingDictionaryKey eachKey in cache.Keys)
                {
                    allLayoutCondition.Add(eachKey.GetValueString(key));
                }
                var allLayoutConditionUnique = allLayoutCondition.Distinct().ToList();
                values = PaperSettingDictionaryKey.SortDetailAttributeValus(key, allLayoutConditionUnique);
            }
            else if (paperSetting != null)
            {
                // Direct lookup: a paper setting absent from the cache, or an attribute that entry
                // lacks, throws KeyNotFoundException, which the public GetValues logs before
                // returning an empty list.
                PaperSettingDictionaryKey layoutConditionKey = new PaperSettingDictionaryKey(paperSetting);
                values.AddRange(cache[layoutConditionKey][key]);
            }
            else
            {
                foreach (KeyValuePair<PaperSettingDictionaryKey, Dictionary<AttributeKey, List<string>>> item in cache)
                {
                    // A paper setting may lack the key, for example LayoutOrientation on a layout
                    // that cannot rotate; such settings add nothing.
                    if (item.Value.ContainsKey(key)) values.AddRange(item.Value[key]);
                }
                // Each entry's list is sorted and distinct, but their concatenation can repeat
                // values. Distinct keeps first-seen order, so the merged result is not re-sorted
                // across entries.
                values = values.Distinct().ToList();
            }
            return values;
        }
    }
}
