/*
 * Holds an ID, an index and a rectangle as change-notifying properties through BindableBase's
 * SetProperty, and formats them as ID:Index:Area.
 */
using Xamarin.Forms;
using FENLEDEX.Common.Binding;

namespace FENLEDEX.Views.Controls.Decoration
{
    public class DetectionArea : BindableBase
    {
        private string _id;
        private int _index;
        private Rectangle _area;

        public string ID
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public int Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }

        public Rectangle Area
        {
            get => _area;
            set => SetProperty(ref _area, value);
        }

        /// <summary>
        /// A null ID gives an empty first part, because string concatenation treats null as empty.
        /// </summary>
        public override string ToString() { return ID + ":" + Index + ":" + Area; }
    }
}
