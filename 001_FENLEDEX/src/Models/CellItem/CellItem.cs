/*
 * Bindable row model for the settings list; each property change goes through SetProperty so bound
 * cells update. Type picks the cell template in CellItemDataTemplateSelector, and setting IsOn
 * also calls the ChangeValue callback with the item, so a switch or check cell can report its new
 * state to the owner.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using FENLEDEX.Common.Binding;
using FENLEDEX.Models.Printer;

namespace FENLEDEX.Models.CellItem
{
    /// <summary>
    /// Class used for the display items in the "Settings-Information" screen.
    /// </summary>
    public class CellItem : BindableBase
    {
        public enum CellType
        {
            TextCell,
            TextDisclosureNextCell,
            TextDisclosureExternalLinkCell,
            SwitchCell,
            CheckCell,
            FontListCheckCell
        }

        /// <summary>
        /// -1 until a caller assigns a real identifier.
        /// </summary>
        private int _id = -1;
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private CellType _type;

        /// <summary>
        /// Read by CellItemDataTemplateSelector to choose the cell template.
        /// </summary>
        public CellType Type 
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        private string _automationId;
        public string AutomationId
        {
            get { return _automationId; }
            set { SetProperty(ref _automationId, value); }
        }

        public string _title;
        public string Title
        {
            get 
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value); 
            }
        }

        private string _fontfamily;

        public string FontFamily
        {
            get 
            {
                return _fontfamily;
            }
            set
            {
                SetProperty(ref _fontfamily, value); 
            }
        }

        /// <summary>
        /// Callback set by the list owner; it receives the item whose IsOn was set.
        /// </summary>
        public Action<CellItem> _changeValue; 

        public Action<CellItem> ChangeValue
        {
            get
            {
                return _changeValue;
            }
            set
            {
                SetProperty(ref _changeValue, value);
            }
        }
        private bool _isOn;
        public bool IsOn
        {
            get
            {
                return _isOn;
            }
            set
            {
                SetProperty(ref _isOn, value);
                // Runs after every assignment, even one that sets the same value, and is skipped
                // when no callback is set.
                ChangeValue?.Invoke(this);
            }
        }
    }
}
