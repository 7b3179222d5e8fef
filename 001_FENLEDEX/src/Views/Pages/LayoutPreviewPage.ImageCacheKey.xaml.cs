/*
 * Gives FFImageLoading cache keys for layout preview images by returning the key carried by a
 * LayoutStreamImageSource. The page class is only declared here, with an empty body.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using FENLEDEX.Common.Binding;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using FENLEDEX.Models.Layout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Args;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages.Base;

namespace FENLEDEX.Views.Pages
{
    public partial class LayoutPreviewPage : BasePage, INavigationView<LayoutPreviewViewModel>
    {
    }

    public class LayoutPreviewImageCacheKeyFactory : ICacheKeyFactory
    {
        public string GetKey(ImageSource imageSource, object bindingContext)
        {
            // A null source yields a null key rather than an error.
            if (imageSource == null) return null;

            if (imageSource is LayoutStreamImageSource s)
            {
                DebugLog.Info(this, $"[KEY]{s.Key}");
                return s.Key;
            }

            // Any other ImageSource type throws, so images using this factory must be
            // LayoutStreamImageSource instances.
            throw new Exception("imageSource Not Supported.");
        }
    }
}
