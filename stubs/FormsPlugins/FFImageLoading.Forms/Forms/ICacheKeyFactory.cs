// Stand-in for FFImageLoading.Forms.ICacheKeyFactory (FFImageLoading.Forms package).
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public interface ICacheKeyFactory
    {
        /// <summary>The key the image of this source is cached under.</summary>
        string GetKey(ImageSource imageSource, object bindingContext);
    }
}
