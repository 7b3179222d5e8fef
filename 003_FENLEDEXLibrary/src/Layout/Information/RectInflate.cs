using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Text;
using static System.FormattableString;

namespace FENLEDEX.Library.Layout.Information
{
    /// <summary>
    /// Margins added to a rectangle on each side; a positive value grows that side outward and a
    /// negative one shrinks it.
    /// </summary>
    [DataContract]
    /// <summary>
    /// Change property dealing with x/y size of canvas
    /// </summary>
    public class RectInflate
    {
        /// <summary>
        /// Left.
        /// </summary>
        [DataMember(Name = "left")]
        public int Left { get; private set; }

        /// <summary>
        /// Top.
        /// </summary>
        [DataMember(Name = "top")]
        public int Top { get; private set; }

        /// <summary>
        /// Right.
        /// </summary>
        [DataMember(Name = "right")]
        public int Right { get; private set; }

        /// <summary>
        /// Bottom.
        /// </summary>
        [DataMember(Name = "bottom")]
        public int Bottom { get; private set; }

        /// <summary>
        /// Inflate(Rectangle rect).
        /// </summary>
        /// <param name="rect">Rectangle rect.</param>
        /// <returns>Rectangle</returns>
        public Rectangle Inflate(Rectangle rect)
        {
            // Moves the origin back by Left/Top and widens by both sides. Example: (10,10,100,50)
            // with all sides 5 gives (5,5,110,60).
            return new Rectangle(
                rect.X - Left,
                rect.Y - Top,
                rect.Width + Left + Right,
                rect.Height + Top + Bottom);
        }

        /// <summary>
        /// TrimInflate(Rectangle rect)
        /// Clip image by measurements. if mesurements is positive means no change.
        /// </summary>
        /// <param name="rect">Rectangle rect.</param>
        /// <returns>Rectangle</returns>
        public Rectangle TrimInflate(Rectangle rect)
        {
            // Only negative margins are applied and positive ones count as zero, so the result
            // never extends beyond rect. Example: Left=5, Right=-3 on (10,10,100,50) gives
            // (10,10,97,50).
            int leftNoTrim = 0 < Left ? 0 : Left;
            int topNoTrim = 0 < Top ? 0 : Top;
            int rightNoTrim = 0 < Right ? 0 : Right;
            int bottomNoTrim = 0 < Bottom ? 0 : Bottom;
            return new Rectangle(
                rect.X - leftNoTrim,
                rect.Y - topNoTrim,
                rect.Width + leftNoTrim + rightNoTrim,
                rect.Height + topNoTrim + bottomNoTrim);
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(Invariant($"{nameof(Left)}={Left}"));
            sb.Append(Invariant($", {nameof(Top)}={Top}"));
            sb.Append(Invariant($", {nameof(Right)}={Right}"));
            sb.Append(Invariant($", {nameof(Bottom)}={Bottom}"));
            return sb.ToString();
        }
    }
}
