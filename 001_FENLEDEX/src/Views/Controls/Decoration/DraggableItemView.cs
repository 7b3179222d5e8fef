using System.Collections.Generic;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.Decoration
{
    /// <summary>
    /// Decoration item container that can be selected and dragged inside its parent (or inside
    /// DragAreaRect). The platform renderer moves it and reports IsDragging and the detection area
    /// under the finger (EnterArea).
    /// </summary>
    public class DraggableItemView : Grid
    {
        public static readonly BindableProperty CanDragProperty =
            BindableProperty.Create(nameof(CanDrag), typeof(bool), typeof(DraggableItemView), false);

        public static readonly BindableProperty CanSelectProperty =
            BindableProperty.Create(nameof(CanSelect), typeof(bool), typeof(DraggableItemView), true);

        /// <summary>Zero means the whole parent; otherwise an area centred on the parent, offset by X and Y.</summary>
        public static readonly BindableProperty DragAreaRectProperty =
            BindableProperty.Create(nameof(DragAreaRect), typeof(Rectangle), typeof(DraggableItemView), Rectangle.Zero);

        public static readonly BindableProperty DragDetectionAreasProperty =
            BindableProperty.Create(nameof(DragDetectionAreas), typeof(List<DetectionArea>), typeof(DraggableItemView), null);

        public static readonly BindableProperty EnterAreaProperty =
            BindableProperty.Create(nameof(EnterArea), typeof(DetectionArea), typeof(DraggableItemView), null, BindingMode.TwoWay);

        public static readonly BindableProperty IsDraggingProperty =
            BindableProperty.Create(nameof(IsDragging), typeof(bool), typeof(DraggableItemView), false, BindingMode.TwoWay);

        /// <summary>When true, dragging starts only after a long press.</summary>
        public static readonly BindableProperty IsLongTapModeProperty =
            BindableProperty.Create(nameof(IsLongTapMode), typeof(bool), typeof(DraggableItemView), false);

        public bool CanDrag
        {
            get { return (bool)GetValue(CanDragProperty); }
            set { SetValue(CanDragProperty, value); }
        }

        public bool CanSelect
        {
            get { return (bool)GetValue(CanSelectProperty); }
            set { SetValue(CanSelectProperty, value); }
        }

        public Rectangle DragAreaRect
        {
            get { return (Rectangle)GetValue(DragAreaRectProperty); }
            set { SetValue(DragAreaRectProperty, value); }
        }

        public List<DetectionArea> DragDetectionAreas
        {
            get { return (List<DetectionArea>)GetValue(DragDetectionAreasProperty); }
            set { SetValue(DragDetectionAreasProperty, value); }
        }

        public DetectionArea EnterArea
        {
            get { return (DetectionArea)GetValue(EnterAreaProperty); }
            set { SetValue(EnterAreaProperty, value); }
        }

        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }

        public bool IsLongTapMode
        {
            get { return (bool)GetValue(IsLongTapModeProperty); }
            set { SetValue(IsLongTapModeProperty, value); }
        }
    }
}
