// Stand-in for FFImageLoading.Cache.CacheType (FFImageLoading package).
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
    }
}
