/*
 * Serves as a hash key built from a paper setting's paper, layout, print finish and printer-side
 * auto correction, and maps those four values to and from attribute keys. It can be built from the
 * individual values or copied from a PaperSetting. GetAttributeKeys and ContainsKey cover the same
 * four attribute keys. GetValueString turns one of them into the stored value's name, and the
 * static sort orders the value names of one attribute by their enum order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLEDEX.Library.PrintCapabilities
{
    public class PaperSettingDictionaryKey
    {
        public PaperType Paper { get; private set; }
        public LayoutType Layout { get; private set; }
        public PrintFinishType PrintFinish { get; private set; }
        public AutoCorrectionOnPrinterSide AutoCorrectionOnPrinterSide { get; private set; }

        public PaperSettingDictionaryKey(PaperType paperType, LayoutType layoutType, PrintFinishType printFinishType, AutoCorrectionOnPrinterSide autoCorrection)
        {
            Paper = paperType;
            Layout = layoutType;
            PrintFinish = printFinishType;
            AutoCorrectionOnPrinterSide = autoCorrection;
        }

        public PaperSettingDictionaryKey(PaperSetting paperSetting)
        {
            Paper = paperSetting.Paper;
            Layout = paperSetting.Layout;
            PrintFinish = paperSetting.PrintFinish;
            AutoCorrectionOnPrinterSide = paperSetting.AutoCorrectionOnPrinterSide;
        }

        /// <summary>
        /// Hashes only the concatenated names of paper, layout and auto correction, which keeps it
        /// consistent with Equals, since Equals compares the same three properties. Two keys that
        /// differ only in PrintFinish therefore compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            return (Paper.ToString() + Layout.ToString() + AutoCorrectionOnPrinterSide.ToString()).GetHashCode();
        }
        /// <summary>
        /// Any object that is not a PaperSettingDictionaryKey, including null, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(!(obj is PaperSettingDictionaryKey key))
            {
                return false;
            }
            return Paper == key.Paper && Layout == key.Layout && AutoCorrectionOnPrinterSide == key.AutoCorrectionOnPrinterSide;
        }

        public List<AttributeKey> GetAttributeKeys()
        {
            return new List<AttributeKey>()
            {
                AttributeKey.PaperType, AttributeKey.LayoutType, AttributeKey.PrintFinishType, AttributeKey.AutoCorrectionOnPrinterSide
            };
        }

        public static bool ContainsKey(AttributeKey key)
        {
            return key == AttributeKey.PaperType || key == AttributeKey.LayoutType || key == AttributeKey.PrintFinishType || key == AttributeKey.AutoCorrectionOnPrinterSide;
        }

        /// <summary>
        /// Returns the enum name of the matching property, or null when the key is not one of the
        /// four this class holds.
        /// </summary>
        public string GetValueString(AttributeKey key)
        {
            string valueString = null;
            switch (key)
            {
                case AttributeKey.PaperType: valueString = Paper.ToString(); break;
                case AttributeKey.LayoutType: valueString = Layout.ToString(); break;
                case AttributeKey.PrintFinishType: valueString = PrintFinish.ToString(); break;
                case AttributeKey.AutoCorrectionOnPrinterSide: valueString = AutoCorrectionOnPrinterSide.ToString(); break;
            }

            return valueString;
        }

        /// <summary>
        /// Parses each string as the enum of the given attribute, sorts by the enums' underlying
        /// values rather than alphabetically, and converts the result back to names. A name that
        /// cannot be parsed makes Enum.Parse throw.
        /// </summary>
        public static List<string> SortDetailAttributeValus(AttributeKey key, List<string> values)
        {
            var sortedValue = new List<string>();
            switch (key)
            {
                case AttributeKey.LayoutType:
                    var layoutTypes = values.Select(x => (LayoutType)Enum.Parse(typeof(LayoutType), x)).ToList();
                    layoutTypes.Sort();
                    sortedValue = layoutTypes.Select(x => x.ToString()).ToList();
                    break;
                case AttributeKey.PaperType:
                    var paperTypes = values.Select(x => (PaperType)Enum.Parse(typeof(PaperType), x)).ToList();
                    paperTypes.Sort();
                    sortedValue = paperTypes.Select(x => x.ToString()).ToList();
                    break;
                case AttributeKey.PrintFinishType:
                    var finishTypes = values.Select(x => (PrintFinishType)Enum.Parse(typeof(PrintFinishType), x)).ToList();
                    finishTypes.Sort();
                    sortedValue = finishTypes.Select(x => x.ToString()).ToList();
                    break;
                case AttributeKey.AutoCorrectionOnPrinterSide:
                    var autoCorrects = values.Select(x => (AutoCorrectionOnPrinterSide)Enum.Parse(typeof(AutoCorrectionOnPrinterSide), x)).ToList();
                    autoCorrects.Sort();
                    sortedValue = autoCorrects.Select(x => x.ToString()).ToList();
                    break;
            }

            // Keys outside the four attributes fall through the switch and yield an empty list,
            // not the input.
            return sortedValue;
        }
    }
}
