/*
 * Loads drawables according to the API level. CreateInstance returns LollipopMr1OSUtils on API 22
 * and later, which uses Context.GetDrawable, and otherwise BaseOSUtils, which calls the obsolete
 * Resources.GetDrawable with its warning suppressed.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;

namespace FENLEDEX.Android.Common
{
    // OSの機能を提供する支援クラス
    public abstract class OSUtils
    {
        public static OSUtils CreateInstance()
        {
            if (22 <= (int)Build.VERSION.SdkInt)
            {
                // API Level 22 or after.
                return new LollipopMr1OSUtils();
            }
            return new BaseOSUtils();
        }

        public abstract Drawable GetDrawable(int id);

        public class BaseOSUtils : OSUtils
        {
            public override Drawable GetDrawable(int id)
            {
#pragma warning disable 618
                return Application.Context.Resources.GetDrawable(id);
#pragma warning restore 618
            }
        }

        public class LollipopMr1OSUtils : BaseOSUtils
        {
            public override Drawable GetDrawable(int id)
            {
                return Application.Context.GetDrawable(id);
            }
        }
    }
}
