// Stand-in for CarouselView.FormsPlugin.Abstractions.IEnumerableExtensions (CarouselView.FormsPlugin package):
// the item count of any sequence.
using System.Collections;

namespace CarouselView.FormsPlugin.Abstractions
{
    public static class IEnumerableExtensions
    {
        public static int GetCount(this IEnumerable source)
        {
            if (source is ICollection collection)
            {
                return collection.Count;
            }
            var count = 0;
            foreach (var item in source)
            {
                count++;
            }
            return count;
        }
    }
}
