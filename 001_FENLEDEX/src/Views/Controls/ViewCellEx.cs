using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// List cell with a normal and a pressed background colour; the platform renderer switches
    /// between them while the cell is pressed.
    /// </summary>
    public class ViewCellEx : ViewCell
    {
        public static readonly BindableProperty NomalCellColorProperty =
            BindableProperty.Create(nameof(NomalCellColor), typeof(Color), typeof(ViewCellEx), Color.White);

        public static readonly BindableProperty PressedCellColorProperty =
            BindableProperty.Create(nameof(PressedCellColor), typeof(Color), typeof(ViewCellEx), Color.LightGray);

        public Color NomalCellColor
        {
            get { return (Color)GetValue(NomalCellColorProperty); }
            set { SetValue(NomalCellColorProperty, value); }
        }

        public Color PressedCellColor
        {
            get { return (Color)GetValue(PressedCellColorProperty); }
            set { SetValue(PressedCellColorProperty, value); }
        }
    }
}
