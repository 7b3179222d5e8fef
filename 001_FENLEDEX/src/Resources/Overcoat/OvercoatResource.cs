using System;
using System.Collections.Generic;
using System.Text;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Overcoat;
using FENLEDEX.Library.Layout;
using System.Drawing;

namespace FENLEDEX.Resources.Overcoat
{
    /// <summary>
    /// Builds embedded resource names for overcoat images and binaries, plus the CP overcoat size.
    /// Every path depends on the current printer type, and any series other than QX or CP gets
    /// null.
    /// </summary>
    public static class OvercoatResource
    {
        // path of QX-based machine image resource
        private const string OvercoatPreviewImagePathQX = @"FENLEDEX.Resources.Overcoat.QX.Preview.";
        private const string OvercoatPreviewImagePathCP = @"FENLEDEX.Resources.Overcoat.CP.Preview.";

        private const string OvercoatPrintImagePathQX= @"FENLEDEX.Resources.Overcoat.QX.Print.";
        private const string OvercoatPrintImagePathCP = @"FENLEDEX.Resources.Overcoat.CP.Print.";

        // path of QX-based machine binary resource
        private const string OvercoatBinaryPathQX = @"FENLEDEX.Resources.Overcoat.QX.Binary.";
        private const string OvercoatBinaryPathCP = @"FENLEDEX.Resources.Overcoat.CP.Binary.";

        // each part of the image file name
        private const string OvercoatPreviewNameBase = @"overcoat_preview";
        private const string OvercoatPrintNameBase = @"overcoat_print";
        private const string OvercoatBinaryNameBase = @"overcoat";

        // machine series
        private const string OvercoatPrinterSeriesQX = @"_QX";
        private const string OvercoatPrinterSeriesCP = @"_CP";

        // border part
        private const string OvercoatNameBorder = @"_border";
        private const string OvercoatNameBorderless = @"_borderless";

        // width of the border part
        private const string OvercoatNameBorder_Narrow = @"_768";
        /// <summary>
        /// These width codes are used only in QX names. NARROW gives "_768", NORMAL "_732" and WIDE
        /// "_702".
        /// </summary>
        private const string OvercoatNameBorder_Normal = @"_732";
        private const string OvercoatNameBorder_Wide = @"_702";

        // overcoat type for QX
        private const string OvercoatNameType_QX_IntensiveLine = @"_01";
        private const string OvercoatNameType_QX_Snow = @"_02";
        private const string OvercoatNameType_QX_Star = @"_03";
        private const string OvercoatNameType_QX_Heart = @"_04";
        private const string OvercoatNameType_QX_Flower = @"_05";
        private const string OvercoatNameType_QX_Footprints = @"_06";

        // overcoat type for CP
        private const string OvercoatNameType_CP_IntensiveLine = @"_01";
        private const string OvercoatNameType_CP_Snow = @"_02";
        private const string OvercoatNameType_CP_Star = @"_03";
        private const string OvercoatNameType_CP_Heart = @"_04";
        private const string OvercoatNameType_CP_Heart_Rotate = @"_05";
        private const string OvercoatNameType_CP_Flower = @"_06";
        private const string OvercoatNameType_CP_Footprints = @"_07";

        // paper orientation
        private const string OvercoatNameOrientation_Left = @"_left";
        private const string OvercoatNameOrientation_Top = @"_top";
        private const string OvercoatNameOrientation_Right = @"_right";
        private const string OvercoatNameOrientation_Bottom = @"_bottom";

        // overcoat color
        private const string OvercoatNameColor_None = @"_t";
        private const string OvercoatNameColor_White = @"_w";
        private const string OvercoatNameColor_Color = @"_c";

        // file type
        private const string OvercoatImageName_Ext = @".png";
        private const string OvercoatBinaryName_Ext = @".bin";

        /// <summary>
        /// Get overcoat image resource path.
        /// </summary>
        /// <param name="isPrint">If true, Gets the overcoat resource for printing. if false, Gets the overcoat resource for preview.</param>
        /// <param name="overcoatType">the type of overcoat</param>
        /// <param name="relatedAttributes">other going to printing attributes</param>
        /// <returns></returns>
        public static string GetOvercoatImageResource(bool isPrint, OvercoatType overcoatType, OvercoatColorType overcoatColorType, IReadOnlyDictionary<AttributeKey, string> relatedAttributes)
        {
            // if overcoat type is none, won't return resource path.
            if (overcoatType == OvercoatType.NONE)
            {
                // NONE means no overcoat, so callers get null instead of a path.
                return null;
            }

            // other parts of overcoat resource path
            string path, printerSeries, paperTypeString = "", borderlessString = "", borderWidthString = "";
            // QX image names use border width but no paper type or border setting. A missing
            // BORDER_WIDTH attribute gives null.
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == Library.Constants.PrinterTypeConstans.PrinterType.QX)
            {
                // QX

                if (isPrint)
                {
                    path = OvercoatPrintImagePathQX;
                }
                else
                {
                    path = OvercoatPreviewImagePathQX;
                }
                
                printerSeries = OvercoatPrinterSeriesQX;
                if (relatedAttributes.ContainsKey(AttributeKey.BORDER_WIDTH))
                {
                    // Enum.Parse throws for a string that names no BorderWidthType member, so a
                    // bad attribute value fails here. A missing key returns null instead.
                    borderWidthString = GetBorderWidthString((BorderWidthType)Enum.Parse(typeof(BorderWidthType), relatedAttributes[AttributeKey.BORDER_WIDTH]));
                }
                else
                {
                    return null;
                }
            }
            else if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == Library.Constants.PrinterTypeConstans.PrinterType.CP)
            {
                // CP

                if (isPrint)
                {
                    path = OvercoatPrintImagePathCP;
                }
                else
                {
                    path = OvercoatPreviewImagePathCP;
                }
                printerSeries = OvercoatPrinterSeriesCP;

                if (relatedAttributes.ContainsKey(AttributeKey.PAPER_TYPE))
                {
                    // CP names are keyed by paper type and border setting, never by border width,
                    // so borderWidthString stays "" on this branch.
                    paperTypeString = GetPaperTypeStringCP((PaperType)Enum.Parse(typeof(PaperType), relatedAttributes[AttributeKey.PAPER_TYPE]));
                }
                else
                {
                    return null;
                }
                // A missing BORDERLESS attribute gives null, even when the paper type is known.
                if (relatedAttributes.ContainsKey(AttributeKey.BORDERLESS))
                {
                    borderlessString = GetBorderString((Borderless)Enum.Parse(typeof(Borderless), relatedAttributes[AttributeKey.BORDERLESS]));
                }
                else
                {
                    return null;
                }

            }
            else
            {
                // other printer, not support
                return null;
            }

            string imageNameBase;
            if (isPrint)
            {
                imageNameBase = OvercoatPrintNameBase;
            }
            else
            {
                imageNameBase = OvercoatPreviewNameBase;
            }
            string overcoatString = GetOvercoatString(overcoatType); 
            string overcoatColorString = GetOvercoatColorString(overcoatColorType, isPrint);

            // The fields start as "" so the parts a series does not use add nothing to the name.
            // Only null means a mapping failed, and then no path is returned.
            if (borderWidthString == null || paperTypeString == null || borderlessString == null || overcoatString == null || overcoatColorString == null)
            {
                return null;
            }

            // The part order must match the embedded file names. For example, QX preview, NORMAL
            // width, OVERCOAT_1, WHITE gives
            // "FENLEDEX.Resources.Overcoat.QX.Preview.overcoat_preview_QX_732_01_w.png". CP print,
            // HAGAKI, Borderless.NO, OVERCOAT_4, COLOR gives
            // "FENLEDEX.Resources.Overcoat.CP.Print.overcoat_print_CP_HAGAKI_WITH_LEFT_BINDING_border_04_c.png".
            StringBuilder sb = new StringBuilder();
            sb.Append(path);
            sb.Append(imageNameBase);
            sb.Append(printerSeries);
            sb.Append(paperTypeString);
            sb.Append(borderlessString);
            sb.Append(borderWidthString);
            sb.Append(overcoatString);
            sb.Append(overcoatColorString);
            sb.Append(OvercoatImageName_Ext);

            return sb.ToString();
        }

        /// <summary>
        /// Get overcoat size of CP.
        /// </summary>
        /// <param name="relatedAttributes">the attributes for printing</param>
        /// <returns>overcoat image size of CP</returns>
        public static Size GetCPOvercoatImageSize(IReadOnlyDictionary<AttributeKey, string> relatedAttributes)
        {
            Size overcoatSize = new Size();
            PaperType paperType;
            if(relatedAttributes.ContainsKey(AttributeKey.PAPER_TYPE))
            {
                // Enum.Parse throws for an unknown string, while a missing key returns the 0 by 0
                // default below.
                paperType = (PaperType)Enum.Parse(typeof(PaperType), relatedAttributes[AttributeKey.PAPER_TYPE]);
            }
            else
            {
                // there are no paper type on the given attribute, return default size(0, 0).
                return overcoatSize;
            }
            Borderless borderless;
            if (relatedAttributes.ContainsKey(AttributeKey.BORDERLESS))
            {
                borderless = (Borderless)Enum.Parse(typeof(Borderless), relatedAttributes[AttributeKey.BORDERLESS]);
            }
            else
            {
                // there are no borderless on the given attribute, return default size(0, 0).
                return overcoatSize;
            }

            // Both attributes must be present to reach this lookup. Any missing key, or a
            // combination the service does not define, gives a 0 by 0 size, which callers cannot
            // tell apart from a real size.
            OvercoatImage overcoatImage = OvercoatImageSizeGetterService.Instance.Get(paperType, borderless);
            if(overcoatImage != null)
            {
                overcoatSize = overcoatImage.ImageSize;
            }
            else
            {
                // if superset has not defined the the given paper type and borderless on JSON, return default size(0, 0).
                overcoatSize.Width = 0;
                overcoatSize.Height = 0;
            }
            return overcoatSize;
        }

        /// <summary>
        /// Get overcoat binary resource path.
        /// </summary>
        /// <param name="attributes">the printer attributes corresponding to the layout file</param>
        /// <returns>overcoat binary resource path</returns>
        public static string GetOvercoatBinaryResource(PrintAttributes attributes)
        {
            // if overcoat type is none, won't return resource path.
            if (attributes.OvercoatType == OvercoatType.NONE)
            {
                return null;
            }

            // other parts of overcoat resource path
            string path, printerSeries, paperTypeString = "", borderlessString = "", borderWidthString = "", orientation = "";
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == Library.Constants.PrinterTypeConstans.PrinterType.QX)
            {
                path = OvercoatBinaryPathQX;
                printerSeries = OvercoatPrinterSeriesQX;
                borderWidthString = GetBorderWidthString(attributes.BorderWidthType);
                // QX binaries are chosen by orientation, and only the HAGAKI_ORIENTATION_* paper
                // types map to it. For example, NORMAL width, OVERCOAT_1 and
                // HAGAKI_ORIENTATION_LEFT give
                // "FENLEDEX.Resources.Overcoat.QX.Binary.overcoat_QX_732_01_left.bin".
                orientation = GetOrientationString(attributes.PaperType);
            }
            else if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == Library.Constants.PrinterTypeConstans.PrinterType.CP)
            {
                path = OvercoatBinaryPathCP;
                printerSeries = OvercoatPrinterSeriesCP;
                // CP binaries use the paper type and border parts but no orientation, so
                // orientation stays "".
                paperTypeString = GetPaperTypeStringCP(attributes.PaperType);
                borderlessString = GetBorderString(attributes.Borderless);
            } else
            {
                // other printer, not support
                return null;
            }

            string imageNameBase = OvercoatBinaryNameBase;
            string overcoatString = GetOvercoatString(attributes.OvercoatType);

            // Binary names carry no color part, so the color setting never affects which binary is
            // chosen.
            if (borderWidthString == null || overcoatString == null || orientation == null || paperTypeString == null || borderlessString == null)
            {
                return null;
            }

            // Same order as the image names, with orientation placed before the extension instead
            // of a color part.
            StringBuilder sb = new StringBuilder();
            sb.Append(path);
            sb.Append(imageNameBase);
            sb.Append(printerSeries);
            sb.Append(paperTypeString);
            sb.Append(borderlessString);
            sb.Append(borderWidthString);
            sb.Append(overcoatString);
            sb.Append(orientation);
            sb.Append(OvercoatBinaryName_Ext);

            return sb.ToString();
        }


        /// <summary>
        /// Get border width name string fron BorderWidthType.
        /// </summary>
        /// <param name="type">BorderWidthType that needs to get border width name string</param>
        /// <returns>border width name string or null</returns>
        private static string GetBorderWidthString(BorderWidthType type)
        {
            switch(type)
            {
                case BorderWidthType.NARROW: return OvercoatNameBorder_Narrow;
                case BorderWidthType.NORMAL: return OvercoatNameBorder_Normal;
                case BorderWidthType.WIDE: return OvercoatNameBorder_Wide;
                // Values other than the three widths give null, which makes the caller return no
                // path.
                default: return null;
            }
        }

        /// <summary>
        /// Get borderless name string from borderless.
        /// </summary>
        /// <param name="borderless">borderless that needs to get border name string</param>
        /// <returns>border name string or null</returns>
        private static string GetBorderString(Borderless borderless)
        {
            switch(borderless)
            {
                case Borderless.NO: return OvercoatNameBorder;
                case Borderless.YES: return OvercoatNameBorderless;
                // Values other than YES and NO give null.
                default: return null;
            }
        }

        // this function is for CP machines. 
        // in CP machine, finishing considers binding position every paper type, so paper type and finishing is actually same thing.
        /// <summary>
        /// Get paper type name string from paper type.
        /// </summary>
        /// <param name="paperType">paper type that needs to get paper type name string</param>
        /// <returns>paper type name string for CP machine or null</returns>
        private static string GetPaperTypeStringCP(PaperType paperType)
        {
            switch (paperType)
            {
                case PaperType.HAGAKI_WITH_LEFT_BINDING:
                case PaperType.HAGAKI:
                    // Plain HAGAKI shares the left-binding resource, so both values produce
                    // "_HAGAKI_WITH_LEFT_BINDING"; the suffix is the enum member name, so renaming
                    // that member changes the resource name.
                    return "_" + PaperType.HAGAKI_WITH_LEFT_BINDING.ToString();
                case PaperType.HAGAKI_WITH_TOP_BINDING:
                case PaperType.HAGAKI_ROTATED:
                    // HAGAKI_ROTATED shares the top-binding resource. Any paper type not listed
                    // here returns null, and callers then return no path.
                    return "_" + PaperType.HAGAKI_WITH_TOP_BINDING.ToString();
                case PaperType.HAGAKI_WITH_BUTTOM_BINDING:
                    return "_" + PaperType.HAGAKI_WITH_BUTTOM_BINDING.ToString();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Get overcoat name string from overcoatType.
        /// </summary>
        /// <param name="overcoatType">overcoatType that needs to get overcoat name string</param>
        /// <returns>overcoat name string or null</returns>
        private static string GetOvercoatString(OvercoatType overcoatType)
        {
            // The same OvercoatType maps to different codes per series, so this reads the current
            // printer type itself instead of taking it from the caller.
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == Library.Constants.PrinterTypeConstans.PrinterType.QX)
            {
                //QX
                switch (overcoatType)
                {
                    case OvercoatType.OVERCOAT_1: return OvercoatNameType_QX_IntensiveLine;
                    case OvercoatType.OVERCOAT_2: return OvercoatNameType_QX_Snow;
                    case OvercoatType.OVERCOAT_3: return OvercoatNameType_QX_Star;
                    case OvercoatType.OVERCOAT_4: return OvercoatNameType_QX_Heart;
                    // QX has no resource for OVERCOAT_5, so it falls to default and returns null.
                    // QX codes therefore skip "_05" for Flower, and the same pattern gets a
                    // different code than on CP.
                    case OvercoatType.OVERCOAT_6: return OvercoatNameType_QX_Flower;
                    case OvercoatType.OVERCOAT_7: return OvercoatNameType_QX_Footprints;
                    default: return null;
                }
            }
            else if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == Library.Constants.PrinterTypeConstans.PrinterType.CP)
            {
                //CP
                switch (overcoatType)
                {
                    case OvercoatType.OVERCOAT_1: return OvercoatNameType_CP_IntensiveLine;
                    case OvercoatType.OVERCOAT_2: return OvercoatNameType_CP_Snow;
                    case OvercoatType.OVERCOAT_3: return OvercoatNameType_CP_Star;
                    case OvercoatType.OVERCOAT_4: return OvercoatNameType_CP_Heart;
                    // Only CP maps OVERCOAT_5. From here on, the CP codes are one higher than the
                    // QX codes for the same pattern.
                    case OvercoatType.OVERCOAT_5: return OvercoatNameType_CP_Heart_Rotate;
                    case OvercoatType.OVERCOAT_6: return OvercoatNameType_CP_Flower;
                    case OvercoatType.OVERCOAT_7: return OvercoatNameType_CP_Footprints;
                    default: return null;
                }
            }
            else
            {
                //other printer, not support
                return null;
            }
        }

        /// <summary>
        /// Get overcoat color name string from overcoatColorType.
        /// </summary>
        /// <param name="overcoatColorType">overcoatColorType that needs to get overcoat color name string</param>
        /// <returns>overcoat color type string or null</returns>
        private static string GetOvercoatColorString(OvercoatColorType overcoatColorType, bool isPrint)
        {
            // Color codes are shared by QX and CP. Other series get null.
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == Library.Constants.PrinterTypeConstans.PrinterType.QX || App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == Library.Constants.PrinterTypeConstans.PrinterType.CP)
            {
                // QX or CP
                switch (overcoatColorType)
                {
                    case OvercoatColorType.NONE:
                        if(isPrint)
                        {
                            // Print images have no "_t" variant, so NONE color yields null for
                            // print and the caller returns no path. Preview images do have one.
                            return null;
                        } else
                        {
                            return OvercoatNameColor_None;
                        }
                    case OvercoatColorType.WHITE: return OvercoatNameColor_White;
                    case OvercoatColorType.COLOR: return OvercoatNameColor_Color;
                    default: return null;
                }
            }
            else
            {
                //other printer, not support
                return null;
            }
        }

        /// <summary>
        /// Get orientation name string from paper type.
        /// </summary>
        /// <param name="paperType">paper type that needs to get orientation name string</param>
        /// <returns>orientation name string or null</returns>
        private static string GetOrientationString(PaperType paperType)
        {
            switch (paperType)
            {
                case PaperType.HAGAKI_ORIENTATION_BOTTOM: return OvercoatNameOrientation_Bottom;
                case PaperType.HAGAKI_ORIENTATION_TOP: return OvercoatNameOrientation_Top;
                case PaperType.HAGAKI_ORIENTATION_RIGHT: return OvercoatNameOrientation_Right;
                case PaperType.HAGAKI_ORIENTATION_LEFT: return OvercoatNameOrientation_Left;
                default: return null;
            }
        }
    }
}
