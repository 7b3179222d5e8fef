/*
 * Chooses which of four image sources an attached Xamarin.Forms Image shows, based on two tests.
 * The first test is whether the bound CurrentMode equals this behavior's ActiveMode. The second is
 * whether the bound CurrentColor appears in the colour list for that branch. Only changes to
 * CurrentMode or CurrentColor run UpdateImage, which writes the result straight to the associated
 * Image. Changing the image sources, ActiveMode or either colour list takes effect only on the
 * next such change.
 */
using System;
using System.Collections.Generic;
using FENLEDEX.Models.Layout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Behavior
{
    public class TextOperationImageChangeBehavior : BaseBindingBehavior<Xamarin.Forms.Image>
    {
        public ImageSource DefaultImage
        {
            get { return (ImageSource) GetValue(DefaultImageProperty); }
            set { SetValue(DefaultImageProperty, value); }
        }

        public ImageSource ExtensionImage
        {
            get { return (ImageSource) GetValue(ExtensionImageProperty); }
            set { SetValue(ExtensionImageProperty, value); }
        }

        public ImageSource ActiveImage
        {
            get { return (ImageSource) GetValue(ActiveImageProperty); }
            set { SetValue(ActiveImageProperty, value); }
        }

        public ImageSource ActiveExtensionImage
        {
            get { return (ImageSource) GetValue(ActiveExtensionImageProperty); }
            set { SetValue(ActiveExtensionImageProperty, value); }
        }

        /// <summary>
        /// The mode this image stands for. Both modes default to None, so when neither is set they
        /// compare equal and the active images are chosen.
        /// </summary>
        public TextSettingMode ActiveMode
        {
            get { return (TextSettingMode) GetValue(ActiveModeProperty); }
            set { SetValue(ActiveModeProperty, value); }
        }

        public TextSettingMode CurrentMode
        {
            get { return (TextSettingMode) GetValue(CurrentModeProperty); }
            set { SetValue(CurrentModeProperty, value); }
        }

        /// <summary>
        /// Colours for which ExtensionImage replaces DefaultImage while this image is not the
        /// active mode. A null list means no colour swaps the image.
        /// </summary>
        public IList<Color> ExtensionImageColors
        {
            get { return (IList<Color>) GetValue(ExtensionImageColorsProperty); }
            set { SetValue(ExtensionImageColorsProperty, value); }
        }

        /// <summary>
        /// Same role as ExtensionImageColors but for the active branch, swapping ActiveImage for
        /// ActiveExtensionImage.
        /// </summary>
        public IList<Color> ActiveExtensionImageColors
        {
            get { return (IList<Color>) GetValue(ActiveExtensionImageColorsProperty); }
            set { SetValue(ActiveExtensionImageColorsProperty, value); }
        }

        public Color CurrentColor
        {
            get { return (Color) GetValue(CurrentColorProperty); }
            set { SetValue(CurrentColorProperty, value); }
        }

        public static readonly BindableProperty DefaultImageProperty =
            BindableProperty.Create(nameof(DefaultImage), typeof(ImageSource), typeof(TextOperationImageChangeBehavior));
        
        public static readonly BindableProperty ExtensionImageProperty =
            BindableProperty.Create(nameof(ExtensionImage), typeof(ImageSource), typeof(TextOperationImageChangeBehavior));
        
        public static readonly BindableProperty ActiveImageProperty =
            BindableProperty.Create(nameof(ActiveImage), typeof(ImageSource), typeof(TextOperationImageChangeBehavior));
        
        public static readonly BindableProperty ActiveExtensionImageProperty =
            BindableProperty.Create(nameof(ActiveExtensionImage), typeof(ImageSource), typeof(TextOperationImageChangeBehavior));
        
        public static readonly BindableProperty ActiveModeProperty = 
            BindableProperty.Create(nameof(ActiveMode), typeof(TextSettingMode), typeof(TextOperationImageChangeBehavior), TextSettingMode.None, BindingMode.OneWay);
        
        /// <summary>
        /// Setting a new CurrentMode re-picks the image.
        /// </summary>
        public static readonly BindableProperty CurrentModeProperty = 
            BindableProperty.Create(nameof(CurrentMode), typeof(TextSettingMode), typeof(TextOperationImageChangeBehavior), TextSettingMode.None, BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var behavior = (TextOperationImageChangeBehavior) bindable;
                    behavior.UpdateImage();
                });
        
        public static readonly BindableProperty ExtensionImageColorsProperty =
            BindableProperty.Create(nameof(ExtensionImageColors), typeof(IList<Color>), typeof(TextOperationImageChangeBehavior), null,
                BindingMode.OneWay);

        public static readonly BindableProperty ActiveExtensionImageColorsProperty =
            BindableProperty.Create(nameof(ActiveExtensionImageColors), typeof(IList<Color>),
                typeof(TextOperationImageChangeBehavior), null,
                BindingMode.OneWay);
        
        /// <summary>
        /// A colour change also re-picks the image, so moving to a listed colour switches to the
        /// extension variant at once.
        /// </summary>
        public static readonly BindableProperty CurrentColorProperty = 
            BindableProperty.Create(nameof(CurrentColor), typeof(Color), typeof(TextOperationImageChangeBehavior), new Color(), BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var behavior = (TextOperationImageChangeBehavior) bindable;
                    behavior.UpdateImage();
                });

        /// <summary>
        /// Example: ActiveMode and CurrentMode are both None, and ActiveExtensionImageColors holds
        /// CurrentColor, so ActiveExtensionImage is shown. If CurrentMode instead differs and
        /// ExtensionImageColors is null, DefaultImage is shown.
        /// </summary>
        private void UpdateImage()
        {
            ImageSource source;
            
            if (ActiveMode == CurrentMode)
            {
                source = ActiveImage;
                // The null-conditional with ?? false treats a missing list as "no match", so the
                // base image is kept. Membership uses Color equality via Contains.
                if (ActiveExtensionImageColors?.Contains(CurrentColor) ?? false)
                {
                    source = ActiveExtensionImage;
                }
            }
            else
            {
                source = DefaultImage;
                if (ExtensionImageColors?.Contains(CurrentColor) ?? false)
                {
                    source = ExtensionImage;
                }
            }

            // The chosen property is assigned as it stands, so an unset image source leaves the
            // Image with a null Source.
            AssociatedObject.Source = source;
        }
    }
}
