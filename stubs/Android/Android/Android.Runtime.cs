// Stand-in for Android.Runtime (Xamarin.Android's binding glue): the attributes the code carries and the
// resource-id update call of the generated Resource class. Ids need no update here.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }

        public bool Conditional { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>The generated Resource class calls this; the ids it holds are used as they are.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
