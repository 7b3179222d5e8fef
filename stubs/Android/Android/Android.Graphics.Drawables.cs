// Stand-in for Android.Graphics.Drawables: a picture (decoded with BitmapFactory), a plain colour and a
// list picked by view state, as backgrounds and images of views.
using System.Collections.Generic;
using System.IO;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        /// <summary>A bitmap drawable of the picture in the stream, or null when it is not a picture.</summary>
        public static Drawable CreateFromStream(Stream stream, string srcName)
        {
            var bitmap = BitmapFactory.DecodeStream(stream, null, null);
            return bitmap == null ? null : new BitmapDrawable(bitmap);
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; set; }
    }

    public class StateListDrawable : Drawable
    {
        private readonly List<(int[] states, Drawable drawable)> _states = new List<(int[], Drawable)>();

        public void AddState(int[] stateSet, Drawable drawable) => _states.Add((stateSet ?? new int[0], drawable));
    }
}
