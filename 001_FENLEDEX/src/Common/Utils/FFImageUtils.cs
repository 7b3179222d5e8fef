using FENLEDEX.Models.Photo;
using FENLEDEX.Models.PrintHistory;

namespace FENLEDEX.Common
{
    /// <summary>
    /// Keys of the image cache: one picture of one photo for one use (the prefix).
    /// </summary>
    public static class FFImageUtils
    {
        public static string MakeImageCacheKey(string prefix, IPhoto photo)
        {
            return prefix + ":" + photo?.Id + ":" + photo?.Path;
        }

        public static string MakeCloudImageCacheKey(string prefix, IPhoto photo)
        {
            return prefix + ":" + photo?.LocationId + ":" + photo?.Id;
        }

        public static string MakeImageCacheKey(string prefix, HistoryImage image)
        {
            return prefix + ":" + image?.Id + ":" + image?.Path;
        }
    }
}
