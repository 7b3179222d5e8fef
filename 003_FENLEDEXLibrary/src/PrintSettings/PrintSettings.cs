/*
 * Holds one print job's attributes for a printer type and layout category, storing each as an enum
 * name keyed by AttributeKey. Construction and Reset merge a shared single-layout default table
 * with a per-category table, take the capability service's first allowed value for keys with no
 * default, and then apply the supplied paper setting. Each write through SetValue or
 * SetStringValue forces any attribute that has exactly one allowed value, then checks whether the
 * print finish and overcoat conflict. A conflict stays pending until AcceptConflictAttributeChange
 * or RejectConflictAttributeChange applies its prepared edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Library.PrintSettings
{
    /// <summary>
    /// Values are kept as enum names rather than enums, so attributes of different enum types fit
    /// in one dictionary; the typed getters parse them back.
    /// </summary>
    public class PrintSettings
    {
        /// <summary>
        /// Each read wraps the live dictionary in a new read-only view rather than copying it, so
        /// callers see later changes but cannot write through it.
        /// </summary>
        public IReadOnlyDictionary<AttributeKey, string> Attributes => new ReadOnlyDictionary<AttributeKey, string>(_attributes);
        private readonly Dictionary<AttributeKey, string> _attributes = new Dictionary<AttributeKey, string>();

        /// <summary>
        /// Base defaults shared by every category; the per-category tables below hold only the keys
        /// that differ and override these in GetDefaultSettingDict.
        /// </summary>
        private static readonly IReadOnlyDictionary<AttributeKey, string> SingleDefaultSetting =
            new Dictionary<AttributeKey, string>
            {
                { AttributeKey.LayoutType, LayoutType.Single.ToString() },
                { AttributeKey.PaperType, PaperType.P.ToString() },
                { AttributeKey.PaperTypeLandscape, PaperTypeLandscape.False.ToString() },
                { AttributeKey.Borderless, Borderless.False.ToString() },
                { AttributeKey.BorderWidthType, BorderWidthType.None.ToString() },
                { AttributeKey.FittingMethod, FittingMethod.Crop.ToString() },
                { AttributeKey.LayoutOrientation, LayoutOrientation.Portrait.ToString() },
                { AttributeKey.FillDots, FillDots.True.ToString() },
                { AttributeKey.BorderColor, BorderColor.White.ToString() },
                { AttributeKey.FrameType, FrameType.None.ToString() },
                { AttributeKey.FilterType, FilterType.None.ToString() },
                { AttributeKey.OvercoatType, OvercoatType.None.ToString() },
                { AttributeKey.DateType, DateType.None.ToString() },
                { AttributeKey.OvercoatColorType, OvercoatColorType.None.ToString() },
                { AttributeKey.PrintFinishType, PrintFinishType.GlossyPrint.ToString() },
                { AttributeKey.AutoCorrectionOnPrinterSide, AutoCorrectionOnPrinterSide.On.ToString() }
            };

        private static readonly IReadOnlyDictionary<AttributeKey, string> NupDefaultSettingDiff =
            new Dictionary<AttributeKey, string>
            {
                { AttributeKey.LayoutType, LayoutType.Nup_2.ToString() }
            };

        private static readonly IReadOnlyDictionary<AttributeKey, string> BookMarkDefaultSettingDiff =
            new Dictionary<AttributeKey, string>
            {
                { AttributeKey.LayoutType, LayoutType.Bookmark.ToString() }
            };

        private static readonly IReadOnlyDictionary<AttributeKey, string> CombinationDefaultSettingDiff =
            new Dictionary<AttributeKey, string>
            {
                { AttributeKey.LayoutType, LayoutType.Combination_4x3.ToString() }
            };

        /// <summary>
        /// Besides its layout, ID photo turns FillDots off, where the base table has it on.
        /// </summary>
        private static readonly IReadOnlyDictionary<AttributeKey, string> IdPhotoDefaultSettingDiff =
            new Dictionary<AttributeKey, string>
            {
                { AttributeKey.LayoutType, LayoutType.IdPhoto_2x2i.ToString() },
                { AttributeKey.FillDots, FillDots.False.ToString() }
            };
        
        private static readonly IReadOnlyDictionary<AttributeKey, string> SealDefaultSettingDiff =
            new Dictionary<AttributeKey, string>
            {
                { AttributeKey.LayoutType, LayoutType.Seal_Square.ToString() },
                { AttributeKey.PaperType, PaperType.C.ToString() }
            };

        /// <summary>
        /// FittingMethod here repeats the base value Crop, so only the layout actually differs for
        /// Shuffle.
        /// </summary>
        private static readonly IReadOnlyDictionary<AttributeKey, string> ShuffleDefaultSettingDiff =
            new Dictionary<AttributeKey, string>
            {
                { AttributeKey.LayoutType, LayoutType.Shuffle_8.ToString() },
                { AttributeKey.FittingMethod, FittingMethod.Crop.ToString() }
            };
        
       /// <summary>
       /// The square tables add CornerRadius, a key the base table lacks, so only square categories
       /// get a CornerRadius default.
       /// </summary>
       private static readonly IReadOnlyDictionary<AttributeKey, string> SquareSingleDefaultSettingDiff =
            new Dictionary<AttributeKey, string>
            {
                { AttributeKey.LayoutType, LayoutType.Square_Single.ToString() },
                { AttributeKey.PaperType, PaperType.SB.ToString() },
                { AttributeKey.Borderless, Borderless.True.ToString() },
                { AttributeKey.BorderWidthType, BorderWidthType.Normal.ToString() },
                { AttributeKey.CornerRadius, AttributesExt.GetCornerRadiusMinimum().ToString() }
            };
       
       private static readonly IReadOnlyDictionary<AttributeKey, string> SquareNupDefaultSettingDiff =
           new Dictionary<AttributeKey, string>
           {
               { AttributeKey.LayoutType, LayoutType.Square_1x2.ToString() },
               { AttributeKey.PaperType, PaperType.SB.ToString() },
               { AttributeKey.Borderless, Borderless.True.ToString() },
               { AttributeKey.BorderWidthType, BorderWidthType.Normal.ToString() },
               { AttributeKey.CornerRadius, AttributesExt.GetCornerRadiusMinimum().ToString() }
           };

        /// <summary>
        /// Initialization runs here, so a capability lookup failure or a paper setting missing a
        /// value propagates out of the constructor; Reset logs the same failures instead.
        /// </summary>
        public PrintSettings(PrinterTypeConstans.PrinterType printer, LayoutCategory category, PaperSetting paperSetting)
        {
            Printer = printer;
            Category = category;
            DefaultPaper = paperSetting;

            InitializeSetting();
        }
        public PrinterTypeConstans.PrinterType Printer { get; }
        public LayoutCategory Category { get; }
        public PaperSetting DefaultPaper { get; }
        /// <summary>
        /// AttributeKey.None means no pending conflict; otherwise it holds the key whose change
        /// caused the finish/overcoat conflict.
        /// </summary>
        public AttributeKey ConflictAttribute { get; private set; }
        /// <summary>
        /// Edits applied by AcceptConflictAttributeChange; CheckPrintFinishAndOvercoatConflict
        /// fills this and the reject list as a pair.
        /// </summary>
        private List<KeyValuePair<AttributeKey, string>> _settingsAcceptAttributeChange = new List<KeyValuePair<AttributeKey, string>>();
        private List<KeyValuePair<AttributeKey, string>> _settingsRejectAttributeChange = new List<KeyValuePair<AttributeKey, string>>();

        //値を設定する。
        public void SetValue<T>(AttributeKey key, T value)
        {
            // The value is stored by its ToString text, so an enum argument becomes its member
            // name, the form GetValue<T> parses back.
            try
            {
                SetStringValue(key, value.ToString());
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
        }

        public void SetStringValue(AttributeKey key, string value)
        {
            try
            {
                // The raw value is stored before correction, so if a later step throws, the write
                // is kept without correction or a conflict check.
                _attributes[key] = value;
                // Correction runs before the conflict check, so the check sees a finish or
                // overcoat value the capability service has forced.
                CorrectPrintSettings();
                CheckPrintFinishAndOvercoatConflict(key);
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
        }

        // 現在設定値を取得
        public T GetValue<T>(AttributeKey key)
        {
            try
            {
                // A missing key returns an empty string from the string overload, which Enum.Parse
                // rejects, so T's default is returned after logging.
                return (T)Enum.Parse(typeof(T), GetValue(key));
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
                return default(T);
            }
        }
        public string GetValue(AttributeKey key)
        {
            try
            {
                // A key not in the set throws KeyNotFoundException; that is logged and turned into
                // an empty string.
                return _attributes[key];
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
                return "";
            }
        }

        // 現在設定可能な値リストを返す
        public IEnumerable<T> GetValueList<T>(AttributeKey key)
        {
            // Unlike GetValue<T>, parse failures here are not caught and reach the caller.
            return GetStringValueList(key).Select(i => (T)Enum.Parse(typeof(T), i)).ToList();
        }

        public IEnumerable<string> GetStringValueList(AttributeKey key)
        {
            // Allowed values depend on the current paper, layout, finish and printer-side
            // correction, so they change as those attributes change.
            return AttributeCapabilityService.Instance.GetValues(Printer, Category, GetCurrentPaperSetting(), key);
        }

        public static IEnumerable<T> GetValueList<T>(PrinterTypeConstans.PrinterType printer, LayoutCategory category, AttributeKey key)
        {
            return GetStringValueList(printer, category, key).Select(i => (T)Enum.Parse(typeof(T), i)).ToList();
        }
        public static IEnumerable<string> GetStringValueList(PrinterTypeConstans.PrinterType printer, LayoutCategory category, AttributeKey key)
        {
            // With no current settings, this passes a null paper setting and asks for values by
            // printer and category alone.
            return AttributeCapabilityService.Instance.GetValues(printer, category, null, key);
        }
        public static IEnumerable<LayoutCategory> GetCategoryList(PrinterTypeConstans.PrinterType printerType)
        {
            return AttributeCapabilityService.Instance.GetLayoutCategories(printerType);
        }

        //カテゴリのデフォルト値を返す
        public string GetDefaultValue(AttributeKey key)
        {
            try
            {
                // GetDefaultSettingDict builds a new dictionary on each call, so the CP/QX
                // override below never changes the shared static tables.
                Dictionary<AttributeKey, string> currentDefaultSetting = GetDefaultSettingDict(Category);
                if (Printer == PrinterTypeConstans.PrinterType.CP || Printer == PrinterTypeConstans.PrinterType.QX)
                {
                    currentDefaultSetting[AttributeKey.AutoCorrectionOnPrinterSide] = AutoCorrectionOnPrinterSide.Off.ToString();
                }

                // Keys in neither the base table nor the category's table throw here, and the
                // caller gets an empty string.
                return currentDefaultSetting[key];
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
                return "";
            }
        }
        /// <summary>
        /// Same lookup as the instance overload, but failures return an empty string without
        /// logging.
        /// </summary>
        public static string GetDefaultValue(LayoutCategory category, AttributeKey key, PrinterTypeConstans.PrinterType printer)
        {
            try
            {
                Dictionary<AttributeKey, string> currentDefaultSetting = GetDefaultSettingDict(category);
                if (printer == PrinterTypeConstans.PrinterType.CP || printer == PrinterTypeConstans.PrinterType.QX)
                {
                    currentDefaultSetting[AttributeKey.AutoCorrectionOnPrinterSide] = AutoCorrectionOnPrinterSide.Off.ToString();
                }

                return currentDefaultSetting[key];
            }
            catch (Exception)
            {
                return "";
            }
        }
        
        //カテゴリのデフォルト値をセット
        public void Reset()
        {
            try
            {
                InitializeSetting();
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
        }

        private void InitializeSetting()
        {
            // Only keys the capability service lists for this printer, category and default paper
            // are created; everything in _attributes is dropped first.
            IEnumerable<AttributeKey> keys = AttributeCapabilityService.Instance.GetKeys(Printer, Category, DefaultPaper);

            Dictionary<AttributeKey, string> currentDefaultSetting = GetDefaultSettingDict(Category);
            if (Printer == PrinterTypeConstans.PrinterType.CP || Printer == PrinterTypeConstans.PrinterType.QX)
            {
                currentDefaultSetting[AttributeKey.AutoCorrectionOnPrinterSide] = AutoCorrectionOnPrinterSide.Off.ToString();
            }

            _attributes.Clear();
            foreach (AttributeKey key in keys)
            {
                //設定値がない場合は、選択肢の最初の値を設定
                string defaultValue;
                // When the key is absent, TryGetValue leaves defaultValue null, which selects the
                // fallback below.
                currentDefaultSetting.TryGetValue(key, out defaultValue);
                // First() throws if the service allows no values for the key, which ends
                // initialization partway with the dictionary half filled.
                string value = defaultValue ?? AttributeCapabilityService.Instance.GetValues(Printer, Category, DefaultPaper, key).First();

                _attributes.Add(key, value);
            }
            // These four are written even if the service did not list them, because
            // GetCurrentPaperSetting, called by CorrectPrintSettings next, parses all four and
            // would throw without them.
            _attributes[AttributeKey.PaperType] = DefaultPaper.Paper.ToString();
            _attributes[AttributeKey.LayoutType] = DefaultPaper.Layout.ToString();
            _attributes[AttributeKey.PrintFinishType] = DefaultPaper.PrintFinish.ToString();
            // These writes replace the table defaults, so for CP or QX the Off set above is
            // replaced by the paper setting's own value.
            _attributes[AttributeKey.AutoCorrectionOnPrinterSide] = DefaultPaper.AutoCorrectionOnPrinterSide.ToString();
            
            CorrectPrintSettings();
            // A fresh set starts with no pending conflict, so any earlier accept or reject edits
            // are dropped.
            ClearConflictInfo();
        }

        private static Dictionary<AttributeKey, string> GetDefaultSettingDict(LayoutCategory category)
        {
            IReadOnlyDictionary<AttributeKey, string> defaultSettingDiff;
            switch (category)
            {
                case LayoutCategory.Single:
                    defaultSettingDiff = new Dictionary<AttributeKey, string>();
                    break;
                case LayoutCategory.Nup:
                    defaultSettingDiff = NupDefaultSettingDiff;
                    break;
                case LayoutCategory.Bookmark:
                    defaultSettingDiff = BookMarkDefaultSettingDiff;
                    break;
                case LayoutCategory.Shuffle:
                    defaultSettingDiff = ShuffleDefaultSettingDiff;
                    break;
                case LayoutCategory.Combination:
                    defaultSettingDiff = CombinationDefaultSettingDiff;
                    break;
                case LayoutCategory.IdPhoto:
                    defaultSettingDiff = IdPhotoDefaultSettingDiff;
                    break;
                case LayoutCategory.Seal:
                    defaultSettingDiff = SealDefaultSettingDiff;
                    break;
                case LayoutCategory.SquareSingle:
                    defaultSettingDiff = SquareSingleDefaultSettingDiff;
                    break;
                case LayoutCategory.SquareNup:
                    defaultSettingDiff = SquareNupDefaultSettingDiff;
                    break;
                default:
                    defaultSettingDiff = new Dictionary<AttributeKey, string>();
                    break;
            }

            // Pairs from the category table come after the base pairs, so Last() picks the
            // category value for shared keys; for Seal, LayoutType becomes Seal_Square and
            // PaperType becomes C, while the other keys keep their base values.
            return SingleDefaultSetting.Concat(defaultSettingDiff)
                .GroupBy(p => p.Key)
                .ToDictionary(g => g.Key, g => g.Last().Value);
        }

        //現在の印刷設定状態
        private PrintCapabilities.PaperSetting GetCurrentPaperSetting()
        {
            // Throws if any of the four attributes is missing or is not a member name of its enum;
            // SetStringValue and Reset catch that, while the constructor does not.
            return new PaperSetting
            {
                Paper = (PaperType)Enum.Parse(typeof(PaperType), _attributes[AttributeKey.PaperType]),
                Layout = (LayoutType)Enum.Parse(typeof(LayoutType), _attributes[AttributeKey.LayoutType]),
                PrintFinish = (PrintFinishType)Enum.Parse(typeof(PrintFinishType), _attributes[AttributeKey.PrintFinishType]),
                AutoCorrectionOnPrinterSide = (AutoCorrectionOnPrinterSide)Enum.Parse(typeof(AutoCorrectionOnPrinterSide), _attributes[AttributeKey.AutoCorrectionOnPrinterSide])
            };
        }

        //選択可能な値が一つだけの場合、その値に修正
        private void CorrectPrintSettings()
        {
            // The paper setting is read once, before any correction, so a forced paper or layout
            // change does not affect which values the other keys are checked against in this pass.
            PaperSetting paper = GetCurrentPaperSetting();
            // Corrections are collected first because assigning into _attributes while enumerating
            // it would throw InvalidOperationException.
            Dictionary<AttributeKey, string> correctValue = new Dictionary<AttributeKey, string>();

            foreach (KeyValuePair<AttributeKey, string> setting in _attributes)
            {
                IEnumerable<string> attributes = AttributeCapabilityService.Instance.GetValues(Printer, Category, paper, setting.Key);
                // Only a single allowed value forces a change; with zero or several allowed
                // values, the stored value stays even if it is not among them.
                if(attributes.Count() == 1 && setting.Value != attributes.First())
                {
                    correctValue.Add(setting.Key, attributes.First());
                }
            }
            foreach (KeyValuePair<AttributeKey, String> pair in correctValue)
            {
                _attributes[pair.Key] = pair.Value;
            }
        }

        private void CheckPrintFinishAndOvercoatConflict(AttributeKey key)
        {
            // Only a change to PrintFinishType or OvercoatType, with both present, is checked; any
            // other write leaves a pending conflict as it is.
            if (!_attributes.ContainsKey(key)) {
                return;
            }
            if (key != AttributeKey.PrintFinishType && key != AttributeKey.OvercoatType) {
                return;
            }
            if (!_attributes.ContainsKey(AttributeKey.PrintFinishType)) {
                return;
            }
            if (!_attributes.ContainsKey(AttributeKey.OvercoatType)) {
                return;
            }

            String printFinish = _attributes[AttributeKey.PrintFinishType];
            // The pair conflicts only when an overcoat is set and the finish is not GlossyPrint;
            // either condition failing clears a pending conflict.
            if (_attributes[AttributeKey.OvercoatType] == OvercoatType.None.ToString() ||
                printFinish == PrintFinishType.GlossyPrint.ToString()) {
                ClearConflictInfo();
                return;
            }

            ConflictAttribute = key;
            _settingsAcceptAttributeChange.Clear();
            _settingsRejectAttributeChange.Clear();
            // Accepting keeps the user's new overcoat by making the finish GlossyPrint, and
            // rejecting undoes it by setting the overcoat to None.
            if (key == AttributeKey.OvercoatType) {
                var printFinishAccept = new KeyValuePair<AttributeKey, string>(AttributeKey.PrintFinishType, PrintFinishType.GlossyPrint.ToString());
                _settingsAcceptAttributeChange.Add(printFinishAccept);

                var overcoatReject = new KeyValuePair<AttributeKey, string>(AttributeKey.OvercoatType, OvercoatType.None.ToString());
                _settingsRejectAttributeChange.Add(overcoatReject);
            }
            else {
                // For a finish change, accepting keeps the new finish by dropping the overcoat,
                // and rejecting returns the finish to GlossyPrint.
                var overcoatAccept = new KeyValuePair<AttributeKey, string>(AttributeKey.OvercoatType, OvercoatType.None.ToString());
                _settingsAcceptAttributeChange.Add(overcoatAccept);

                var printFinishReject = new KeyValuePair<AttributeKey, string>(AttributeKey.PrintFinishType, PrintFinishType.GlossyPrint.ToString());
                _settingsRejectAttributeChange.Add(printFinishReject);
            }
        }

        /// <summary>
        /// With no pending conflict the accept list is empty, so this only clears the conflict
        /// state.
        /// </summary>
        public void AcceptConflictAttributeChange()
        {
            try
            {
                // These writes skip CorrectPrintSettings and the conflict check, so forced values
                // are not re-evaluated after the change.
                foreach (KeyValuePair<AttributeKey, string> pair in _settingsAcceptAttributeChange)
                {
                    _attributes[pair.Key] = pair.Value;
                    if (pair.Key == AttributeKey.PrintFinishType) {
                        // DefaultPaper's finish is updated too, so a later Reset keeps the
                        // accepted finish instead of returning to the original one.
                        DefaultPaper.PrintFinish = (PrintFinishType)Enum.Parse(typeof(PrintFinishType), pair.Value);
                    }
                }
                ClearConflictInfo();
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
        }

        public void RejectConflictAttributeChange()
        {
            try
            {
                // Unlike accept, this leaves DefaultPaper unchanged; a Reset starts again from the
                // paper setting's finish.
                foreach (KeyValuePair<AttributeKey, string> pair in _settingsRejectAttributeChange)
                {
                    _attributes[pair.Key] = pair.Value;
                }
                ClearConflictInfo();
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
        }

        private void ClearConflictInfo() 
        {
            // Clearing both lists together keeps an old accept or reject from being applied after
            // its conflict is gone.
            ConflictAttribute = AttributeKey.None;
            _settingsAcceptAttributeChange.Clear();
            _settingsRejectAttributeChange.Clear();
        }
    }
}
