/*
 * Describes one layout read from serialized layout data: layout, paper, border and rotation
 * settings, the rectangles for each image, and extra shapes drawn before and after the images.
 * Enum settings are not serialized directly. Private keyword properties carry them as text and
 * parse them into the public properties when the data is read, and the bool _borderless backs the
 * Borderless enum. MakeKey joins the layout type, paper type, borderless flag and border width
 * type into one string, so layouts with the same four values produce the same key.
 */
using System;
using System.Runtime.Serialization;
using static System.FormattableString;
using System.Text;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Library.Layout.Information
{
    [DataContract]
    /// <summary>
    /// Change LayoutInfomation from spi_file
    /// </summary>
    public class LayoutInfo
    {
        /// <summary>
        /// Borderless flag.
        /// </summary>
        [DataMember(Name = "borderless")]
        private bool _borderless;

        /// <summary>
        /// LayoutType.
        /// </summary>
        public LayoutType LayoutType { get; private set; }

        /// <summary>
        /// PaperType.
        /// </summary>
        public PaperType PaperType { get; private set; }

        /// <summary>
        /// PaperTypeLandscape.
        /// </summary>
        public PaperTypeLandscape PaperTypeLandscape { get; private set; }

        /// <summary>
        /// ImageDeployType.
        /// </summary>
        public ImageDeployType ImageDeployType { get; private set; }

        /// <summary>
        /// Borderless.
        /// </summary>
        public Borderless Borderless
        {
            // Only ever yields True or False, driven by the serialized bool; no other Borderless
            // value comes from this getter.
            get { return _borderless ? Borderless.True : Borderless.False; }
        }

        /// <summary>
        /// BorderWidthType.
        /// </summary>
        public BorderWidthType BorderWidthType { get; private set; }

        /// <summary>
        /// BorderWidth.
        /// </summary>
        [DataMember(Name = "border_width")]
        public int BorderWidth { get; private set; }

        /// <summary>
        /// Rotation.
        /// </summary>
        [DataMember(Name = "rotation")]
        public bool Rotation { get; private set; }

        /// <summary>
        /// ImageRotation.
        /// </summary>
        [DataMember(Name = "image_auto_rotation")]
        public bool ImageAutoRotation { get; private set; }

        /// <summary>
        /// SaveImageClipInflate.
        /// </summary>
        [DataMember(Name = "save_image_clip_inflate")]
        public RectInflate SaveImageClipInflate { get; private set; }

        /// <summary>
        /// ImageRects.
        /// </summary>
        [DataMember(Name = "image_rects")]
        public ImageRect[] ImageRects { get; private set; }

        /// <summary>
        /// ChangeableBorderColor.
        /// </summary>
        public ChangeableBorderColor ChangeableBorderColor { get; private set; }

        /// <summary>
        /// PreDrawInfo.
        /// </summary>
        [DataMember(Name = "pre_draw_info")]
        public OptionalDrawInfo[] PreDrawInfo { get; private set; }

        /// <summary>
        /// PostDrawInfo.
        /// </summary>
        [DataMember(Name = "post_draw_info")]
        public OptionalDrawInfo[] PostDrawInfo { get; private set; }

        /// <summary>
        /// LayoutInfo.
        /// </summary>
        public LayoutInfo()
        {
            // DataContractSerializer does not run this constructor. For objects it loads,
            // _borderless comes from the borderless member or stays at the field default of false.
            _borderless = false;
        }

        /// <summary>
        /// MakeKey.
        /// </summary>
        /// <returns>string.</returns>
        internal string MakeKey()
        {
            return MakeKey(LayoutType, PaperType, Borderless, BorderWidthType);
        }

        /// <summary>
        /// MakeKey.
        /// </summary>
        /// <param name="layoutType">LayoutType</param>
        /// <param name="paperType">PaperType</param>
        /// <param name="borderless">Borderless</param>
        /// <param name="borderWidthType">BorderWidthType</param>
        /// <returns></returns>
        internal static string MakeKey(LayoutType layoutType, PaperType paperType, Borderless borderless, BorderWidthType borderWidthType)
        {
            // Joins the four enum names with newline separators. Enum names cannot contain a
            // newline, so the parts cannot run into each other. When the key comes from a
            // LayoutInfo, Borderless appears as the text True or False.
            return Invariant($"{layoutType}\n{paperType}\n{borderless}\n{borderWidthType}");
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            // Arrays show only their length. A missing array prints as "Length=" with nothing
            // after it, because a null value in an interpolation renders as empty. Rotation and
            // ImageAutoRotation are not included.
            var sb = new StringBuilder();
            sb.Append(Invariant($"{nameof(LayoutType)}={LayoutType}"));
            sb.Append(Invariant($", {nameof(PaperType)}={PaperType}"));
            sb.Append(Invariant($", {nameof(PaperTypeLandscape)}={PaperTypeLandscape}"));
            sb.Append(Invariant($", {nameof(Borderless)}={Borderless}"));
            sb.Append(Invariant($", {nameof(BorderWidthType)}={BorderWidthType}"));
            sb.Append(Invariant($", {nameof(BorderWidth)}={BorderWidth}"));
            sb.Append(Invariant($", {nameof(SaveImageClipInflate)}={SaveImageClipInflate}"));
            sb.Append(Invariant($", {nameof(ImageRects)}=(Length={ImageRects?.Length})"));
            sb.Append(Invariant($", {nameof(ChangeableBorderColor)}={ChangeableBorderColor}"));
            sb.Append(Invariant($", {nameof(PreDrawInfo)}=(Length={PreDrawInfo?.Length})"));
            sb.Append(Invariant($", {nameof(PostDrawInfo)}=(Length={PostDrawInfo?.Length})"));
            return sb.ToString();
        }

        /// <summary>
        /// LayoutTypeKeyword.
        /// </summary>
        [DataMember(Name = "layout_type")]
        private string LayoutTypeKeyword
        {
            // Written as the enum member name. On reading, case-sensitive Enum.Parse throws on a
            // null, empty or unknown name and stops loading, but it accepts a numeric string even
            // if the number names no member.
            get { return LayoutType.ToString(); }
            set { LayoutType = (LayoutType)Enum.Parse(typeof(LayoutType), value); }
        }

        /// <summary>
        /// PaperTypeKeyword.
        /// </summary>
        [DataMember(Name = "paper_type")]
        private string PaperTypeKeyword
        {
            get { return PaperType.ToString(); }
            set { PaperType = (PaperType)Enum.Parse(typeof(PaperType), value); }
        }

        /// <summary>
        /// PaperTypeLandscapeKeyword.
        /// </summary>
        [DataMember(Name = "paper_type_landscape")]
        private string PaperTypeLandscapeKeyword
        {
            get { return PaperTypeLandscape.ToString(); }
            // Convert.ToBoolean accepts True or False in any letter case, treats null as false and
            // throws on any other text. The getter writes the enum name, so True and False
            // round-trip.
            set { PaperTypeLandscape = Convert.ToBoolean(value) ? PaperTypeLandscape.True : PaperTypeLandscape.False; }
        }

        /// <summary>
        /// ImageDeployTypeKeyword.
        /// </summary>
        [DataMember(Name = "image_deploy_type")]
        private string ImageDeployTypeKeyword
        {
            get { return ImageDeployType.ToString(); }
            set { ImageDeployType = (ImageDeployType)Enum.Parse(typeof(ImageDeployType), value); }
        }

        /// <summary>
        /// BorderWidthTypeKeyword.
        /// </summary>
        [DataMember(Name = "border_width_type")]
        private string BorderWidthTypeKeyword
        {
            get { return BorderWidthType.ToString(); }
            set { BorderWidthType = (BorderWidthType)Enum.Parse(typeof(BorderWidthType), value); }
        }

        /// <summary>
        /// ChangeableBorderColorValue.
        /// </summary>
        [DataMember(Name = "changeable_border_color")]
        private bool ChangeableBorderColorValue
        {
            // Serialized as a real bool rather than text. The getter gives true only for
            // ChangeableBorderColor.True, so every other enum value is written as false.
            get { return ChangeableBorderColor == ChangeableBorderColor.True; }
            // Convert.ToBoolean on a bool returns it unchanged, so true maps to True and false
            // maps to False.
            set { ChangeableBorderColor = Convert.ToBoolean(value) ? ChangeableBorderColor.True : ChangeableBorderColor.False; }
        }
    }
}
