/*
 * A bindable entry of an operation list. It holds the item key, caption, icon names or stream for
 * the normal, highlighted and selected looks, automation id, selection state and the keys of the
 * lists that follow it. Setters go through SetProperty so that views see changes. The preview and
 * print image names and IsTextButton are plain properties without notification.
 */
using FENLEDEX.Common.Binding;
using System.Collections.Generic;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout.Information;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintSettings;

namespace FENLEDEX.Models.Layout
{
    public class LayoutOperationItem : BindableBase
    {
        private string _itemKey;
        private string _caption;
        /// <summary>
        /// These backing fields are public. Writing to them directly skips SetProperty, so bound
        /// views are not told of the change.
        /// </summary>
        public string _iconImageName;
        public System.IO.Stream _iconImageStream;
        public string _highlightIconImageName;
        public string _selectedIconImageName;
        public string _automationId;
        public bool _isSelect;
        /// <summary>
        /// Keys of the lists reached from this item. Replacing the list goes through the setter,
        /// but adding to or removing from it in place does not, so bindings are not told.
        /// </summary>
        private List<string> _nextListKeys;
        public string ItemKey
        {
            get { return _itemKey; }
            // The only setter here without a property expression, so its notification relies on
            // SetProperty's own naming.
            set { SetProperty(ref _itemKey, value); }
        }
        public string Caption
        {
            get { return _caption; }
            set { SetProperty(ref _caption, value, () => Caption); }
        }
        public string IconImageName
        {
            get { return _iconImageName; }
            set { SetProperty(ref _iconImageName, value, () => IconImageName); }
        }
        public System.IO.Stream IconImageStream
        {
            get { return _iconImageStream; }
            set { SetProperty(ref _iconImageStream, value, () => IconImageStream); }
        }
        public string HighlightIconImageName
        {
            get { return _highlightIconImageName; }
            set { SetProperty(ref _highlightIconImageName, value, () => HighlightIconImageName); }
        }
        public string SelectedIconImageName
        {
            get { return _selectedIconImageName; }
            set { SetProperty(ref _selectedIconImageName, value, () => SelectedIconImageName); }
        }
        public string AutomationId
        {
            get { return _automationId; }
            set { SetProperty(ref _automationId, value, () => AutomationId); }
        }
        public bool IsSelect
        {
            get { return _isSelect; }
            set { SetProperty(ref _isSelect, value, () => IsSelect); }
        }
        public List<string> NextListKeys
        {
            get { return _nextListKeys; }
            set { SetProperty(ref _nextListKeys, value, () => NextListKeys); }
        }
        /// <summary>
        /// BPプレビュー表示用画像名
        /// </summary>
        public string PreviewImageName { get; set; }
        /// <summary>
        /// 印刷時の帯情報表示用画像名
        /// </summary>
        public string PrintImageName { get; set; }
        /// <summary>
        /// Like PreviewImageName and PrintImageName, this is a plain auto-property, so a change
        /// made after binding is not announced to views.
        /// </summary>
        public bool IsTextButton { get; set; }
    }
}
