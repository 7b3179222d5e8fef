/*
 * Debug contract with an initialize call, a CPU usage query that returns nothing, and used memory
 * as a long.
 */
namespace FENLEDEX.Library.DebugUtils
{
    public interface ISystemInfo
    {
        void Initialize();
        void GetCpuUsage();
        long GetUsedMemory();
    }
}
