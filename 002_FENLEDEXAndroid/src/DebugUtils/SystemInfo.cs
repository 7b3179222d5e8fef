/*
 * Reports how much Java heap memory the Android process is using, and keeps the first instance
 * that calls Initialize as the shared static instance.
 */
using Java.Lang;

namespace FENLEDEX.Android.DebugUtils
{
    public class SystemInfo : FENLEDEX.Library.DebugUtils.ISystemInfo
    {
        /// <summary>
        /// Thread safety singleton
        /// </summary>
        public static SystemInfo Instance { get; private set; }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize()
        {
            // Later Initialize calls from other instances leave the first registered one in place.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// CPU使用率取得
        /// </summary>
        public void GetCpuUsage() { }

        /// <summary>
        /// メモリ使用量取得
        /// </summary>
        /// <returns></returns>
        public long GetUsedMemory()
        {
            Runtime rt = Runtime.GetRuntime();
            // Requests a collection first, so the figure leans toward live objects. For example,
            // 64 MB total with 16 MB free returns 48 MB.
            rt.Gc();
            //使用メモリサイズを取得
            return rt.TotalMemory() - rt.FreeMemory();
        }
    }
}
