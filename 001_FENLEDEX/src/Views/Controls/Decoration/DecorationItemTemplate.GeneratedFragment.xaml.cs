/*
 * Builds the visual tree for one decoration item in code: a centered grid whose offset, rotation
 * and size are bound to the item's properties, holding a selection frame and a delete handle. The
 * frame's thickness and visibility change through data triggers on the item's select, active, drag
 * and blank flags, and the delete handle is shown only when all of its multi-trigger conditions
 * hold. Handle styles are resolved by key through FindStaticResource, which searches the entries
 * of parentValues before the application resources. All bindings are by property name, so the
 * bound context must expose those names.
 */
using FENLEDEX.Common.Behavior;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.Decoration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecorationItemTemplate : ResourceDictionary
    {
        private sealed partial class dc
        {
            /// <summary>
            /// Creates a new grid on every call, so each templated item gets its own elements,
            /// bindings and triggers.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    RowSpacing = 0d,
                    ColumnSpacing = 0d
                };
                // Translation shifts the item away from its centered slot without changing its
                // layout position.
                grid.SetBinding(VisualElement.TranslationXProperty, "ShiftX");
                grid.SetBinding(VisualElement.TranslationYProperty, "ShiftY");
                grid.SetBinding(VisualElement.RotationProperty, "Rotation");
                grid.SetBinding(VisualElement.WidthRequestProperty, "Width");
                grid.SetBinding(VisualElement.HeightRequestProperty, "Height");
                // The grid ignores touches itself, but with cascading turned off its children,
                // such as the delete button, can still receive input.
                grid.InputTransparent = true;
                grid.CascadeInputTransparent = false;

                var frame = new FrameBoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                frame.SetBinding(View.MarginProperty, "OperationItemMargin");
                // By default the frame is visible only while IsSelect is true; the triggers below
                // can override this.
                frame.SetBinding(VisualElement.IsVisibleProperty, "IsSelect");
                frame.SetValue(FrameBoxView.FrameColorProperty, Color.FromHex("#F2933C"));
                frame.SetValue(FrameBoxView.FrameThicknessProperty, 2f);
                frame.SetValue(FrameBoxView.BorderColorProperty, Color.White);
                frame.SetValue(FrameBoxView.BorderThicknessProperty, 1f);

                // While IsActive is true, both thicknesses are doubled (2 to 4, 1 to 2) and the
                // frame is shown even if the item is not selected.
                frame.Triggers.Add(new DataTrigger(typeof(FrameBoxView))
                {
                    Binding = new Binding("IsActive"),
                    Value = "true",
                    Setters =
                    {
                        new Setter { Property = FrameBoxView.FrameThicknessProperty, Value = 4f },
                        new Setter { Property = FrameBoxView.BorderThicknessProperty, Value = 2f },
                        new Setter { Property = VisualElement.IsVisibleProperty, Value = true }
                    }
                });
                // Dragging thickens the outline in the same way but leaves visibility to IsSelect
                // and the other triggers.
                frame.Triggers.Add(new DataTrigger(typeof(FrameBoxView))
                {
                    Binding = new Binding("IsDraging"),
                    Value = "true",
                    Setters =
                    {
                        new Setter { Property = FrameBoxView.FrameThicknessProperty, Value = 4f },
                        new Setter { Property = FrameBoxView.BorderThicknessProperty, Value = 2f }
                    }
                });
                // Blank items hide the frame.
                frame.Triggers.Add(new DataTrigger(typeof(FrameBoxView))
                {
                    Binding = new Binding("IsBlank"),
                    Value = "true",
                    Setters =
                    {
                        new Setter { Property = VisualElement.IsVisibleProperty, Value = false }
                    }
                });
                grid.Children.Add(frame);

                var deleteButton = new CustomVisualButton();
                deleteButton.SetBinding(CustomVisualButton.CommandProperty, "RemoveCommand");
                // If the key is in no parent dictionary and not in the application resources,
                // FindStaticResource throws, so the template cannot be built without these styles.
                deleteButton.Style = (Style)FindStaticResource("DecorationDeleteHandleStyle");

                var deleteImage = new Image
                {
                    Style = (Style)FindStaticResource("DecorationDeleteHandleImageStyle")
                };
                deleteButton.SetValue(CustomVisualButton.ButtonVisualProperty, deleteImage);

                // All three conditions must hold at once, so the handle appears only for a
                // selected item that allows deletion and is not being dragged; if any one fails,
                // the setter's value is withdrawn.
                deleteButton.Triggers.Add(new MultiTrigger(typeof(CustomVisualButton))
                {
                    Conditions =
                    {
                        new BindingCondition { Binding = new Binding("IsVisibleDeleteButton"), Value = "true" },
                        new BindingCondition { Binding = new Binding("IsSelect"), Value = "true" },
                        new BindingCondition { Binding = new Binding("IsDraging"), Value = "false" }
                    },
                    Setters =
                    {
                        new Setter { Property = VisualElement.IsVisibleProperty, Value = true }
                    }
                });
                // Added after the frame, so it is drawn above it.
                grid.Children.Add(deleteButton);

                return grid;
            }

            /// <summary>
            /// Returns the first match while walking parentValues in order; each entry is used
            /// directly if it is a ResourceDictionary, or through its Resources if it is a
            /// VisualElement.
            /// </summary>
            private object FindStaticResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    ResourceDictionary resources = parent as ResourceDictionary ?? (parent as VisualElement)?.Resources;
                    if (resources != null && resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }

                // Application resources are checked only after every parent has missed.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                {
                    return applicationValue;
                }

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
