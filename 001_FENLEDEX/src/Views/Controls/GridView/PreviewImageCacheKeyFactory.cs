/*
 * Builds image cache keys for preview images from the view model bound to the image, choosing the
 * key prefix by view model type.
 */
namespace FENLEDEX.Views.Controls.GridView
{
    using System;
    using FENLEDEX.Common;
    using FFImageLoading.Forms;
    using Xamarin.Forms;
    using ViewModels.Pages.Information;
    using Models.PrintHistory;
    using ViewModels.Pages;
    using Models.Photo;

    public class PreviewImageCacheKeyFactory : ICacheKeyFactory
    {
        public string GetKey(ImageSource imageSource, object bindingContext)
        {
            // A missing image source gets no key.
            if (imageSource == null)
            {
                return null;
            }
            else if (bindingContext is PhotoSelectViewModel)
            {
                var vm = bindingContext as PhotoSelectViewModel;
                if (vm.PreviewInfo?.Image is IPhoto img)
                {
                    return FFImageUtils.MakeImageCacheKey("PhotoPreview", img);
                }
            }
            else if (bindingContext is PrintHistoryViewModel)
            {
                var vm = bindingContext as PrintHistoryViewModel;
                if (vm.PreviewInfo?.Image is HistoryImage img)
                {
                    return FFImageUtils.MakeImageCacheKey("HistoryPreview", img);
                }
            }
            // Reached for any other binding context, and also when a supported view model's
            // preview image is missing or of another type.
            throw new Exception("BindingContext Not Supported.");
        }
    }
}
