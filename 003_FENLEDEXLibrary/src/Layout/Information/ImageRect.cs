/*
 * Holds one image slot from layout data: an image index, a base rectangle and three margin sets.
 * The draw, trim, clip and dot-mask rectangles are not stored. Each read computes one from
 * BaseRect through a RectInflate, so the results always follow the current margins.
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
    /// Change information of images on material
    /// </summary>
    public class ImageRect
    {
        /// <summary>
        /// ImageIndex.
        /// </summary>
        [DataMember(Name = "image_index")]
        public int ImageIndex { get; private set; }

        /// <summary>
        /// BaseRect.
        /// </summary>
        [DataMember(Name = "base_rect")]
        public Rectangle BaseRect { get; private set; }

        /// <summary>
        /// DrawRect.
        /// </summary>
        public Rectangle DrawRect
        {
            // Grows BaseRect by the draw margins. For BaseRect (10, 20, 100, 50) with Left 2, Top
            // 3, Right 4 and Bottom 5, the result is (8, 17, 106, 58). Negative margins shrink the
            // rectangle instead.
            get
            {
                return DrawInflate.Inflate(BaseRect);
            }
        }

        /// <summary>
        /// TrimRect.
        /// </summary>
        public Rectangle TrimRect
        {
            // Uses the same draw margins, but TrimInflate treats every positive side as 0, so the
            // result can only shrink. With Left -2 and Right 4 on a width of 100, the rectangle
            // moves 2 to the right and is 98 wide.
            get
            {
                return DrawInflate.TrimInflate(BaseRect);
            }
        }

        /// <summary>
        /// ClipRect.
        /// </summary>
        public Rectangle ClipRect
        {
            // The clip and dot-mask rectangles apply their own margin sets in the same way. Each
            // getter dereferences its margin member, so that member must be present in the data.
            get
            {
                return ClipInflate.Inflate(BaseRect);
            }
        }

        /// <summary>
        /// DotMaskRect.
        /// </summary>
        public Rectangle DotMaskRect
        {
            get
            {
                return DotMaskInflate.Inflate(BaseRect);
            }
        }

        /// <summary>
        /// DrawInflate.
        /// </summary>
        [DataMember(Name = "draw_inflate")]
        private RectInflate DrawInflate { get; set; }

        /// <summary>
        /// ClipInflate.
        /// </summary>
        [DataMember(Name = "clip_inflate")]
        private RectInflate ClipInflate { get; set; }

        /// <summary>
        /// DotMaskInflate.
        /// </summary>
        [DataMember(Name = "dot_mask_inflate")]
        private RectInflate DotMaskInflate { get; set; }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            string rect2str(Rectangle r)
            {
                return Invariant($"({r.X}, {r.Y}, {r.Width}, {r.Height})");
            }

            // DrawRect and TrimRect are not part of this text.
            var sb = new StringBuilder();
            sb.Append(Invariant($"{nameof(ImageIndex)}={ImageIndex}"));
            sb.Append(Invariant($", BaseRect={rect2str(BaseRect)}"));
            sb.Append(Invariant($", ClipRect={rect2str(ClipRect)}"));
            sb.Append(Invariant($", DotMaskRect={rect2str(DotMaskRect)}"));
            return sb.ToString();
        }
    }
}
