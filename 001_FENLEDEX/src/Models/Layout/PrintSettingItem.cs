/*
 * A bindable print setting choice: its name, title, image names for normal, highlighted and
 * selected display, selection state and automation id. Every setter routes through SetProperty
 * with a property expression, so bindings are told of each change.
 */
using FENLEDEX.Common.Binding;

namespace FENLEDEX.Models.Layout
{
    public class PrintSettingItem : BindableBase
    {
        private string _settingName;
        private string _settingTitle;
        private string _imageName;
        private string _highlightImageName;
        private string _selectedImageName;
        /// <summary>
        /// Selection state for this choice only. Nothing here clears the other items when one is
        /// selected, so callers must keep the choices exclusive.
        /// </summary>
        private bool _isSelect;
        private string _automationId;

        public string SettingName
        {
            get { return _settingName; }
            set { SetProperty(ref _settingName, value, () => SettingName); }
        }
        public string SettingTitle
        {
            get { return _settingTitle; }
            set { SetProperty(ref _settingTitle, value, () => SettingTitle); }
        }
        public string ImageName
        {
            get { return _imageName; }
            set { SetProperty(ref _imageName, value, () => ImageName); }
        }
        public string HighlightImageName
        {
            get { return _highlightImageName; }
            set { SetProperty(ref _highlightImageName, value, () => HighlightImageName); }
        }
        public string SelectedImageName
        {
            get { return _selectedImageName; }
            set { SetProperty(ref _selectedImageName, value, () => SelectedImageName); }
        }
        public bool IsSelect
        {
            get { return _isSelect; }
            set { SetProperty(ref _isSelect, value, () => IsSelect); }
        }
        public string AutomationId
        {
            get { return _automationId; }
            set { SetProperty(ref _automationId, value, () => AutomationId); }
        }
    }
}
