// Stand-in for CarouselView.FormsPlugin.Abstractions.CarouselViewOrientation (CarouselView.FormsPlugin package).
namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation
    {
        Horizontal,
        Vertical,
    }
}
