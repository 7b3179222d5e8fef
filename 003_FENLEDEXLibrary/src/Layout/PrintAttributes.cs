/*
 * Turns a dictionary of print attribute strings, keyed by AttributeKey, into typed enum settings
 * for a print job, and serializes them back as enum names. The constructor looks up every key
 * first, then passes each raw string to a private string property. Each setter maps null or empty
 * text to that setting's default and otherwise parses the enum name. The same string properties
 * are the serialized members, so reading data applies the same defaults and parsing.
 * AdjustOvercoatColorType is a separate step that clears the overcoat colour when there is no
 * overcoat.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

using FENLEDEX.Library.Constants;
using FENLEDEX.Library.PrintCapabilities;
using static System.FormattableString;

namespace FENLEDEX.Library.Layout
{
    /// <summary>
    /// Every public enum property has a private setter except AutoCorrectionOnPrinterSide. Outside
    /// this class, only that property and AdjustOvercoatColorType can change an instance after
    /// construction.
    /// </summary>
    [DataContract]
    /// <summary>
    /// Class to hold print attributes.
    /// </summary>
    public class PrintAttributes
    {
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
        /// Borderless.
        /// </summary>
        public Borderless Borderless { get; private set; }

        /// <summary>
        /// BorderWidthType.
        /// </summary>
        public BorderWidthType BorderWidthType { get; private set; }

        /// <summary>
        /// FittingMethod.
        /// </summary>
        public FittingMethod FittingMethod { get; private set; }

        /// <summary>
        /// BorderColor.
        /// </summary>
        public BorderColor BorderColor { get; private set; }

        /// <summary>
        /// FillDots.
        /// </summary>
        public FillDots FillDots { get; private set; }

        /// <summary>
        /// LayoutOrientation.
        /// </summary>
        public LayoutOrientation LayoutOrientation { get; private set; }

        /// <summary>
        /// FrameType.
        /// </summary>
        public FrameType FrameType { get; private set; }

        /// <summary>
        /// FilterType.
        /// </summary>
        public FilterType FilterType { get; private set; }

        /// <summary>
        /// OvercoatType.
        /// </summary>
        public OvercoatType OvercoatType { get; private set; }

        /// <summary>
        /// DateType.
        /// </summary>
        public DateType DateType { get; private set; }

        /// <summary>
        /// OvercoatColorType.
        /// </summary>
        public OvercoatColorType OvercoatColorType { get; private set; }

        /// <summary>
        /// PrintFinishType.
        /// </summary>
        public PrintFinishType PrintFinishType { get; private set; }

        /// <summary>
        /// PrinterType.
        /// </summary>
        public PrinterTypeConstans.PrinterType PrinterType { get; private set; }

        /// <summary>
        /// AutoCorrectionOnPrinterSide.
        /// </summary>
        public AutoCorrectionOnPrinterSide AutoCorrectionOnPrinterSide { get; set; }

        /// <summary>
        /// CornerRadius.
        /// </summary>
        public CornerRadius CornerRadius { get; private set; }

        /// <summary>
        /// LayoutType.
        /// </summary>
        [DataMember(Name = "layoutType")]
        private string LayoutTypeString
        {
            // Enum.GetName returns null for a value that names no member, such as one parsed from
            // a numeric string. Such a value is written as null and comes back as LayoutType.None
            // when read again.
            get { return Enum.GetName(typeof(LayoutType), LayoutType); }
            // Null or empty text gives None. Anything else goes through case-sensitive Enum.Parse,
            // which throws ArgumentException on an unknown name and accepts numeric strings
            // without checking that they are defined.
            set { LayoutType = string.IsNullOrEmpty(value) ? LayoutType.None : (LayoutType)Enum.Parse(typeof(LayoutType), value); }
        }

        /// <summary>
        /// PaperType.
        /// </summary>
        [DataMember(Name = "paperType")]
        private string PaperTypeString
        {
            // PaperType and the settings after it use the same pattern, with None for a missing
            // value unless a comment says otherwise.
            get { return Enum.GetName(typeof(PaperType), PaperType); }
            set { PaperType = string.IsNullOrEmpty(value) ? PaperType.None : (PaperType)Enum.Parse(typeof(PaperType), value); }
        }

        /// <summary>
        /// PaperTypeLandscape.
        /// </summary>
        [DataMember(Name = "paperTypeLandscape")]
        private string PaperTypeLandscapeString
        {
            get { return Enum.GetName(typeof(PaperTypeLandscape), PaperTypeLandscape); }
            // A missing value gives False here, not None.
            set { PaperTypeLandscape = string.IsNullOrEmpty(value) ? PaperTypeLandscape.False : (PaperTypeLandscape)Enum.Parse(typeof(PaperTypeLandscape), value); }
        }

        /// <summary>
        /// Borderless.
        /// </summary>
        [DataMember(Name = "borderless")]
        private string BorderlessString
        {
            get { return Enum.GetName(typeof(Borderless), Borderless); }
            // A missing value gives Borderless.None, a third state alongside True and False.
            set { Borderless = string.IsNullOrEmpty(value) ? Borderless.None : (Borderless)Enum.Parse(typeof(Borderless), value); }
        }

        /// <summary>
        /// BorderWidthType.
        /// </summary>
        [DataMember(Name = "borderWidthType")]
        private string BorderWidthTypeString
        {
            get { return Enum.GetName(typeof(BorderWidthType), BorderWidthType); }
            set { BorderWidthType = string.IsNullOrEmpty(value) ? BorderWidthType.None : (BorderWidthType)Enum.Parse(typeof(BorderWidthType), value); }
        }

        /// <summary>
        /// FittingMethod.
        /// </summary>
        [DataMember(Name = "fittingMethod")]
        private string FittingMethodString
        {
            get { return Enum.GetName(typeof(FittingMethod), FittingMethod); }
            set { FittingMethod = string.IsNullOrEmpty(value) ? FittingMethod.None : (FittingMethod)Enum.Parse(typeof(FittingMethod), value); }
        }

        /// <summary>
        /// BorderColor.
        /// </summary>
        [DataMember(Name = "borderColor")]
        private string BorderColorString
        {
            get { return Enum.GetName(typeof(BorderColor), BorderColor); }
            set { BorderColor = string.IsNullOrEmpty(value) ? BorderColor.None : (BorderColor)Enum.Parse(typeof(BorderColor), value); }
        }

        /// <summary>
        /// FillDots.
        /// </summary>
        [DataMember(Name = "fillDots")]
        private string FillDotsString
        {
            get { return Enum.GetName(typeof(FillDots), FillDots); }
            set { FillDots = string.IsNullOrEmpty(value) ? FillDots.None : (FillDots)Enum.Parse(typeof(FillDots), value); }
        }

        /// <summary>
        /// LayoutOrientation.
        /// </summary>
        [DataMember(Name = "layoutOrientation")]
        private string LayoutOrientationString
        {
            get { return Enum.GetName(typeof(LayoutOrientation), LayoutOrientation); }
            set { LayoutOrientation = string.IsNullOrEmpty(value) ? LayoutOrientation.None : (LayoutOrientation)Enum.Parse(typeof(LayoutOrientation), value); }
        }

        /// <summary>
        /// FrameType.
        /// </summary>
        [DataMember(Name = "frameType")]
        private string FrameTypeString
        {
            get { return Enum.GetName(typeof(FrameType), FrameType); }
            set { FrameType = string.IsNullOrEmpty(value) ? FrameType.None : (FrameType)Enum.Parse(typeof(FrameType), value); }
        }

        /// <summary>
        /// FilterType.
        /// </summary>
        [DataMember(Name = "filterType")]
        private string FilterTypeString
        {
            get { return Enum.GetName(typeof(FilterType), FilterType); }
            set { FilterType = string.IsNullOrEmpty(value) ? FilterType.None : (FilterType)Enum.Parse(typeof(FilterType), value); }
        }

        /// <summary>
        /// OvercoatType.
        /// </summary>
        [DataMember(Name = "overcoatType")]
        private string OvercoatTypeString
        {
            get { return Enum.GetName(typeof(OvercoatType), OvercoatType); }
            // OvercoatType and OvercoatColorType are set independently of each other; only
            // AdjustOvercoatColorType ties them together afterwards.
            set { OvercoatType = string.IsNullOrEmpty(value) ? OvercoatType.None : (OvercoatType)Enum.Parse(typeof(OvercoatType), value); }
        }

        /// <summary>
        /// DateType.
        /// </summary>
        [DataMember(Name = "dateType")]
        private string DateTypeString
        {
            get { return Enum.GetName(typeof(DateType), DateType); }
            set { DateType = string.IsNullOrEmpty(value) ? DateType.None : (DateType)Enum.Parse(typeof(DateType), value); }
        }

        /// <summary>
        /// OvercoatColorType.
        /// </summary>
        [DataMember(Name = "overcoatColorType")]
        private string OvercoatColorTypeString
        {
            get { return Enum.GetName(typeof(OvercoatColorType), OvercoatColorType); }
            set { OvercoatColorType = string.IsNullOrEmpty(value) ? OvercoatColorType.None : (OvercoatColorType)Enum.Parse(typeof(OvercoatColorType), value); }
        }

        /// <summary>
        /// PrintFinishType.
        /// </summary>
        [DataMember(Name = "printFinishType")]
        private string PrintFinishTypeString
        {
            get { return Enum.GetName(typeof(PrintFinishType), PrintFinishType); }
            // A missing finish gives GlossyPrint, not None.
            set { PrintFinishType = string.IsNullOrEmpty(value) ? PrintFinishType.GlossyPrint : (PrintFinishType)Enum.Parse(typeof(PrintFinishType), value); }
        }

        /// <summary>
        /// PrinterType.
        /// </summary>
        [DataMember(Name = "printerType")]
        private string PrinterTypeString
        {
            get { return Enum.GetName(typeof(PrinterTypeConstans.PrinterType), PrinterType); }
            // A missing printer type gives Unknown.
            set { PrinterType = string.IsNullOrEmpty(value) ? PrinterTypeConstans.PrinterType.Unknown : (PrinterTypeConstans.PrinterType)Enum.Parse(typeof(PrinterTypeConstans.PrinterType), value); }
        }

        /// <summary>
        /// AutoCorrectionOnPrinterSideString.
        /// </summary>
        [DataMember(Name = "autoCorrectionOnPrinterSide")]
        private string AutoCorrectionOnPrinterSideString
        {
            // The public setter can store a value that names no member. The getter then returns
            // null, which reads back as On.
            get { return Enum.GetName(typeof(AutoCorrectionOnPrinterSide), AutoCorrectionOnPrinterSide); }
            // A missing value gives On, so any other setting must be named explicitly.
            set { AutoCorrectionOnPrinterSide = string.IsNullOrEmpty(value) ? AutoCorrectionOnPrinterSide.On : (AutoCorrectionOnPrinterSide)Enum.Parse(typeof(AutoCorrectionOnPrinterSide), value); }
        }

        /// <summary>
        /// CornerRadiusString.
        /// </summary>
        [DataMember(Name = "cornerRadius")]
        private string CornerRadiusString
        {
            // The getter writes the value after clamping, so a loaded radius below the minimum is
            // written back as the minimum.
            get { return Enum.GetName(typeof(CornerRadius), CornerRadius); }
            set
            {
                // Null or empty text keeps None and skips the minimum check below.
                CornerRadius cornerRadius = CornerRadius.None;

                if (string.IsNullOrEmpty(value) == false)
                {
                    // The minimum comes from AttributesExt and is fetched only when a radius name
                    // is given.
                    CornerRadius minimumRadius = AttributesExt.GetCornerRadiusMinimum();

                    cornerRadius = (CornerRadius)Enum.Parse(typeof(CornerRadius), value);
                    // Compares underlying enum values. A parsed radius below the minimum is raised
                    // to the minimum, and one at or above it is kept, so a non-empty value never
                    // yields a radius under the minimum.
                    cornerRadius = cornerRadius < minimumRadius ? minimumRadius : cornerRadius;
                }

                CornerRadius = cornerRadius;
            }
        }

        /// <summary>
        /// Constructor of PrintAttributes class.
        /// </summary>
        /// <param name="attributes">IReadOnlyDictionary(AttributeKey, string).</param>
        /// <param name="printerType">PrinterType.</param>
        public PrintAttributes(IReadOnlyDictionary<AttributeKey, string> attributes, PrinterTypeConstans.PrinterType printerType = PrinterTypeConstans.PrinterType.Unknown)
        {
            // TryGetValue leaves the out variable null for a missing key, and each setter below
            // turns that null into the setting's default. The attributes argument must not be
            // null, because it is dereferenced here.
            attributes.TryGetValue(AttributeKey.LayoutType, out var layoutType);
            attributes.TryGetValue(AttributeKey.PaperType, out var paperType);
            attributes.TryGetValue(AttributeKey.PaperTypeLandscape, out var paperTypeLandscape);
            attributes.TryGetValue(AttributeKey.Borderless, out var borderless);
            attributes.TryGetValue(AttributeKey.BorderWidthType, out var borderWidthType);
            attributes.TryGetValue(AttributeKey.FittingMethod, out var fittingMethod);
            attributes.TryGetValue(AttributeKey.BorderColor, out var borderColor);
            attributes.TryGetValue(AttributeKey.FillDots, out var fillDots);
            attributes.TryGetValue(AttributeKey.LayoutOrientation, out var layoutOrientation);
            attributes.TryGetValue(AttributeKey.FrameType, out var frameType);
            attributes.TryGetValue(AttributeKey.FilterType, out var filterType);
            attributes.TryGetValue(AttributeKey.OvercoatType, out var overcoatType);
            attributes.TryGetValue(AttributeKey.DateType, out var dateType);
            attributes.TryGetValue(AttributeKey.OvercoatColorType, out var overcoatColor);
            attributes.TryGetValue(AttributeKey.PrintFinishType, out var printFinishType);
            attributes.TryGetValue(AttributeKey.AutoCorrectionOnPrinterSide, out var autoCorrectionOnPrinterSide);
            attributes.TryGetValue(AttributeKey.CornerRadius, out var cornerRadius);

            // All lookups finish before any setter runs. A present but unknown name makes
            // Enum.Parse throw inside its setter, and the constructor then fails without producing
            // an instance.
            LayoutTypeString = layoutType;
            PaperTypeString = paperType;
            PaperTypeLandscapeString = paperTypeLandscape;
            BorderlessString = borderless;
            BorderWidthTypeString = borderWidthType;
            FittingMethodString = fittingMethod;
            BorderColorString = borderColor;
            FillDotsString = fillDots;
            LayoutOrientationString = layoutOrientation;
            FrameTypeString = frameType;
            FilterTypeString = filterType;
            // These three fallbacks give the same results the setters give for null, so a missing
            // overcoat type, overcoat colour or finish ends up as None, None and GlossyPrint
            // either way.
            OvercoatTypeString = overcoatType ?? OvercoatType.None.ToString();
            DateTypeString = dateType;
            OvercoatColorTypeString = overcoatColor ?? OvercoatColorType.None.ToString();
            PrintFinishTypeString = printFinishType ?? PrintFinishType.GlossyPrint.ToString();
            AutoCorrectionOnPrinterSideString = autoCorrectionOnPrinterSide;
            CornerRadiusString = cornerRadius;

            // The printer type comes from the parameter, not the dictionary. It is turned into its
            // name and parsed back by the setter, and it stays Unknown when the caller passes
            // nothing.
            PrinterTypeString = printerType.ToString();
        }

        /// <summary>
        /// Adjust OvercoatColorType corresponds clash.
        /// </summary>
        public void AdjustOvercoatColorType()
        {
            // Only an overcoat type of None changes anything: the overcoat colour is then forced
            // to None, and for any other overcoat type the colour is left as it was. The
            // constructor does not call this method, so callers who need the two settings to agree
            // must call it after construction.
            if (OvercoatType == OvercoatType.None)
            {
                OvercoatColorType = OvercoatColorType.None;
            }
        }

        /// <summary>
        /// ToShortString.
        /// </summary>
        /// <returns>string.</returns>
        public string ToShortString()
        {
            // Writes the integer value of each of the 18 settings in a fixed order inside
            // brackets, separated by commas without spaces. If every setting were 0, the result
            // would be [0,0,...,0] with 18 zeros. PrinterType comes before
            // AutoCorrectionOnPrinterSide here, unlike in the constructor. Changing the order or
            // the number of fields changes the text produced for the same settings.
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            // Each (int) cast writes the enum's numeric value, so this text depends on the enums'
            // declared numbers rather than their names.
            sb.Append(Invariant($"{(int)LayoutType}"));
            sb.Append(Invariant($",{(int)PaperType}"));
            sb.Append(Invariant($",{(int)PaperTypeLandscape}"));
            sb.Append(Invariant($",{(int)Borderless}"));
            sb.Append(Invariant($",{(int)BorderWidthType}"));
            sb.Append(Invariant($",{(int)FittingMethod}"));
            sb.Append(Invariant($",{(int)BorderColor}"));
            sb.Append(Invariant($",{(int)FillDots}"));
            sb.Append(Invariant($",{(int)LayoutOrientation}"));
            sb.Append(Invariant($",{(int)FrameType}"));
            sb.Append(Invariant($",{(int)FilterType}"));
            sb.Append(Invariant($",{(int)OvercoatType}"));
            sb.Append(Invariant($",{(int)DateType}"));
            sb.Append(Invariant($",{(int)OvercoatColorType}"));
            sb.Append(Invariant($",{(int)PrintFinishType}"));
            sb.Append(Invariant($",{(int)PrinterType}"));
            sb.Append(Invariant($",{(int)AutoCorrectionOnPrinterSide}"));
            sb.Append(Invariant($",{(int)CornerRadius}"));
            sb.Append("]");

            return sb.ToString();
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            // Writes Name=Value pairs using enum names, joined by commas without spaces. A value
            // that names no member prints as its number.
            StringBuilder sb = new StringBuilder();
            sb.Append(Invariant($"{nameof(LayoutType)}={LayoutType}"));
            sb.Append(Invariant($",{nameof(PaperType)}={PaperType}"));
            sb.Append(Invariant($",{nameof(PaperTypeLandscape)}={PaperTypeLandscape}"));
            sb.Append(Invariant($",{nameof(Borderless)}={Borderless}"));
            sb.Append(Invariant($",{nameof(BorderWidthType)}={BorderWidthType}"));
            sb.Append(Invariant($",{nameof(FittingMethod)}={FittingMethod}"));
            sb.Append(Invariant($",{nameof(BorderColor)}={BorderColor}"));
            sb.Append(Invariant($",{nameof(FillDots)}={FillDots}"));
            sb.Append(Invariant($",{nameof(LayoutOrientation)}={LayoutOrientation}"));
            sb.Append(Invariant($",{nameof(FrameType)}={FrameType}"));
            sb.Append(Invariant($",{nameof(FilterType)}={FilterType}"));
            sb.Append(Invariant($",{nameof(OvercoatType)}={OvercoatType}"));
            sb.Append(Invariant($",{nameof(DateType)}={DateType}"));
            sb.Append(Invariant($",{nameof(OvercoatColorType)}={OvercoatColorType}"));
            sb.Append(Invariant($",{nameof(PrintFinishType)}={PrintFinishType}"));
            sb.Append(Invariant($",{nameof(PrinterType)}={PrinterType}"));
            sb.Append(Invariant($",{nameof(AutoCorrectionOnPrinterSide)}={AutoCorrectionOnPrinterSide}"));
            sb.Append(Invariant($",{nameof(CornerRadius)}={CornerRadius}"));

            return sb.ToString();
        }
    }
}
