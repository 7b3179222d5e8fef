/*
 * Adapts the CollageSetting library for the layouters. It chooses the collage type from a
 * LayoutType, opens a page of a given size, registers images by id with their upright dimensions,
 * runs the layout calculation and returns each image's rectangle and rotation. Every ERROR_T
 * result goes through CheckAndThrow, so a non-success code surfaces as an
 * InvalidOperationException naming the call. CollageLayouter drives it per page in the order
 * CreatePage, AddImageInfo, CalculateLayout, GetImageLayout.
 */
using System;
using System.Drawing;
using CommonSources;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Library.Layout.Layouter
{
    public class CollageWrapper
    {
        /// <summary>
        /// The constructor always overwrites this initial value with a supported type or throws, so
        /// a constructed wrapper never keeps it.
        /// </summary>
        private CollageSetting.COLLAGE_TYPE_N _collageType = CollageSetting.COLLAGE_TYPE_N.COLLAGE_TYPE_MAX;
        private CollageSetting _collage = new CollageSetting();

        public CollageWrapper(LayoutType layoutType)
        {
            _collageType = ToCollageType(layoutType);
            var ret = _collage.SetCollageType(_collageType);
            CheckAndThrow(ret, "SetCollageType");
        }
        public void CreatePage(bool isShuffleLayoutLandscape, int pageWidth, int pageHeight)
        {
            // Each page starts here with the orientation flag and the page size, cast from int to
            // uint.
            var ret = _collage.InitializeCollagePrint(isShuffleLayoutLandscape, (uint)pageWidth, (uint)pageHeight);
            CheckAndThrow(ret, "InitializeCollagePrint");

        }

        public void AddImageInfo(int id, IBaseImage image)
        {
            int w = image.Width;
            int h = image.Height;
            // The collage receives the image's upright dimensions: when the EXIF rotation is not a
            // multiple of 180, for example 90, a 4000x3000 image is registered as 3000x4000.
            if ((ExifOrientationUtils.RotateAngle(image.Orientation) % 180) != 0)
            {
                w = image.Height;
                h = image.Width;
            }

            var ret = _collage.AddCollageImage((uint)id, (uint)w, (uint)h, 1);
            CheckAndThrow(ret, "AddCollageImage");
        }

        public void CalculateLayout()
        {
            var ret = _collage.CalculateCollageLayoutWithCheckResult();
            CheckAndThrow(ret, "CalculateCollageLayoutWithCheckResult");
        }
        public void GetImageLayout(int id, out RectangleF oRect, out int oAngle)
        {
            int x = 0;
            int y = 0;
            uint width = 0;
            uint height = 0;
            uint orientation = 0;
            // All five values come back through ref parameters that are set to zero beforehand.
            var ret = _collage.GetCollageLayout((uint)id, ref x, ref y, ref width, ref height, ref orientation);
            CheckAndThrow(ret, "GetCollageLayout");

            // (Left, Top, Width, Height)
            oRect = new RectangleF(x, y, width, height);
            // The library's orientation value is passed through unchanged as the rotation angle.
            oAngle = (int)orientation;
        }

        public int GetLayoutableImageCount()
        {
            // The capacity depends only on the collage type; BaseLayouter divides the image count
            // by it to get the number of pages.
            return CollageSetting.GetPageLayoutableImageCount(_collageType);
        }

        /// <summary>
        /// LayoutType を CollageSetting.COLLAGE_TYPE_N の値に変換する。
        /// コラージュに対応していない LayoutType の場合は例外を投げる。
        /// </summary>
        /// <param name="layoutType"></param>
        /// <returns></returns>
        private CollageSetting.COLLAGE_TYPE_N ToCollageType(LayoutType layoutType)
        {
            CollageSetting.COLLAGE_TYPE_N type;
            // Only Shuffle_8 and Shuffle_20 map to a collage type. Every other value, listed or
            // not, reaches default and throws InvalidOperationException, which makes the
            // constructor throw.
            switch (layoutType)
            {
                // 確実に判明しているもののみ型変換する。
                case LayoutType.Shuffle_8: type = CollageSetting.COLLAGE_TYPE_N.COLLAGE_TYPE_8; break;
                case LayoutType.Shuffle_20: type = CollageSetting.COLLAGE_TYPE_N.COLLAGE_TYPE_20; break;

                case LayoutType.None:
                case LayoutType.Nup_2:
                case LayoutType.Nup_4:
                case LayoutType.Nup_8:
                case LayoutType.Bookmark:
                case LayoutType.Bookmark_Bottom:
                case LayoutType.Combination_4x3:
                case LayoutType.IdPhoto_2x2i:
                case LayoutType.IdPhoto_40x50:
                case LayoutType.IdPhoto_35x45:
                case LayoutType.IdPhoto_30x40:
                case LayoutType.IdPhoto_25x35:
                case LayoutType.IdPhoto_25x30:
                case LayoutType.Seal_Square:
                case LayoutType.Seal_Mini:
                case LayoutType.Square_Single:
                case LayoutType.Square_1x2:
                case LayoutType.Square_2x1:
                case LayoutType.Square_T0:
                case LayoutType.Square_T90:
                case LayoutType.Square_T180:
                case LayoutType.Square_T270:
                case LayoutType.Square_1x3:
                case LayoutType.Square_3x1:
                case LayoutType.Square_2x2:
                case LayoutType.Square_2x3:
                case LayoutType.Square_3x2:
                default:
                    // 未対応のレイアウトタイプ。
                    throw new System.InvalidOperationException("unknown collage type.");
            }
            return type;
        }

        private void CheckAndThrow(CollageSetting.ERROR_T errorCode, string apiName)
        {
            // Turns any code other than ERROR_SUCCESS into an exception whose message carries both
            // the API name and the error code.
            if (errorCode != CollageSetting.ERROR_T.ERROR_SUCCESS)
            {
                throw new System.InvalidOperationException(string.Format("CollageSetting.{0} error. errorCode={1}", apiName, errorCode));
            }
        }
    }
}
