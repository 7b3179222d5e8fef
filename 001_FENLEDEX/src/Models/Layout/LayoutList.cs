/*
 * Three operation lists built on AbstractLayoutOperationListWithPrintSettings, each with exclusive
 * selection and its own target attribute. LayoutList targets LayoutType, and PaperTypeList targets
 * TabInformation. OperationListQX10 targets Unsupported and supplies its own list of item keys.
 * Each list passes its list key and the print settings to the base constructor.
 */
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using System;
using System.Collections.Generic;

namespace FENLEDEX.Models.Layout
{
    public class OperationListQX10 : AbstractLayoutOperationListWithPrintSettings
    {
        public OperationListQX10(string listKey, PrintSettings.PrintSettings printSettings ) : base(listKey, printSettings)
        {
        }
        protected override bool IsExclusiveSelection => true;
        protected override AttributeKey TargetAttributeKey => AttributeKey.Unsupported;
        protected override IEnumerable<string> GetWhiteItemKeyList()
        {
            // Each pair links an operation item key name to the attribute that is checked for it.
            // Stamp, Text, Paint, SelectPhotos and DeletePage are paired with Unsupported, while
            // the others name a real print attribute.
            Tuple<string, AttributeKey>[] temp = {
                Tuple.Create(OperationItemKey.Layout.ToString(), AttributeKey.LayoutType),
                Tuple.Create(OperationItemKey.TabOrientation.ToString(),AttributeKey.TabInformation),
                Tuple.Create(OperationItemKey.BorderWidth.ToString(),AttributeKey.BorderWidthType),
                Tuple.Create(OperationItemKey.Frame.ToString(),AttributeKey.ImageRectNumber),
                Tuple.Create(OperationItemKey.Stamp.ToString(),AttributeKey.Unsupported),
                Tuple.Create(OperationItemKey.Text.ToString(),AttributeKey.Unsupported),
                Tuple.Create(OperationItemKey.Paint.ToString(),AttributeKey.Unsupported),
                Tuple.Create(OperationItemKey.Filter.ToString(),AttributeKey.ImageFilter),
                Tuple.Create(OperationItemKey.Overcoat.ToString(),AttributeKey.Overcoat),
                Tuple.Create(OperationItemKey.SelectPhotos.ToString(),AttributeKey.Unsupported),
                Tuple.Create(OperationItemKey.DeletePage.ToString(),AttributeKey.Unsupported),
                Tuple.Create(OperationItemKey.DateType.ToString(),AttributeKey.DateType),
            };

            // The pairs are handed to the base class, which applies the attribute check to them
            // and returns the resulting key list.
            return GetWhiteItemKeyListWithCheckAttribute(temp);
        }
    }
    public class LayoutList : AbstractLayoutOperationListWithPrintSettings
    {
        public LayoutList(string listKey, PrintSettings.PrintSettings printSettings) :base(listKey, printSettings)
        {
        }

        protected override bool IsExclusiveSelection => true;

        protected override AttributeKey TargetAttributeKey => AttributeKey.LayoutType;
    }
    public class PaperTypeList : AbstractLayoutOperationListWithPrintSettings
    {
        public PaperTypeList(string listKey, PrintSettings.PrintSettings printSettings ) : base(listKey, printSettings)
        {
        }

        protected override bool IsExclusiveSelection
        {
            get { return true; }
        }

        /// <summary>
        /// This list drives the TabInformation attribute, not a paper-type attribute.
        /// </summary>
        protected override AttributeKey TargetAttributeKey => AttributeKey.TabInformation;
    }
}
