using Xunit;

namespace FENLEDEX.Tests.Android
{
    /// <summary>Tests that touch the Android stand-in's global state (data root, main thread, Forms) run one at a time.</summary>
    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection
    {
    }
}
