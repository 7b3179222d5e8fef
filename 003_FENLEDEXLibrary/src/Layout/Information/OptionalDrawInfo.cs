/*
 * Describes one extra shape drawn with a layout: a rectangle and its fill colour type. The private
 * FillColor property reads the colour type from the data as an enum name.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Text;
using static System.FormattableString;

namespace FENLEDEX.Library.Layout.Information
{
    [DataContract]
    /// <summary>
    /// Manage drawing option
    /// </summary>
    public class OptionalDrawInfo
    {
        /// <summary>
        /// FillColorType.
        /// </summary>
        public FillColorType FillColorType { get; private set; }

        /// <summary>
        /// DrawRect.
        /// </summary>
        [DataMember(Name = "draw_rect")]
        public Rectangle DrawRect { get; private set; }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            // Formats the rectangle as (X, Y, Width, Height) using the invariant culture.
            string rect2str(Rectangle r)
            {
                return Invariant($"({r.X}, {r.Y}, {r.Width}, {r.Height})");
            }

            var sb = new StringBuilder();
            sb.Append(Invariant($"{nameof(FillColorType)}={FillColorType}"));
            sb.Append(Invariant($", DrawRect={rect2str(DrawRect)}"));
            return sb.ToString();
        }

        /// <summary>
        /// FillColor.
        /// </summary>
        [DataMember(Name = "fill_color")]
        private string FillColor
        {
            get { return FillColorType.ToString(); }
            // Case-sensitive Enum.Parse throws on a null, empty or unknown name while the data is
            // read.
            set { FillColorType = (FillColorType)Enum.Parse(typeof(FillColorType), value); }
        }
    }
}
