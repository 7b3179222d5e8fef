/*
 * Splits an EXIF orientation into a mirror flag and a rotation angle. A mirrored orientation is
 * described as a horizontal flip combined with the angle from RotateAngle; FlipVertical, for
 * example, becomes a flip plus 180 degrees.
 */
namespace FENLEDEX.Library.Common
{
    public static class ExifOrientationUtils
    {
        /// <summary>
        /// 画像が水平反転しているか
        /// </summary>
        /// <param name="orientation">画像の向き</param>
        /// <returns>True:反転、False:反転なし</returns>
        public static bool IsHorizontalFlip(ExifOrientation orientation)
        {
            switch (orientation)
            {
                // All four mirrored orientations report a flip. They differ only in the angle
                // RotateAngle pairs with it.
                case ExifOrientation.FlipHorizontal:
                case ExifOrientation.FlipVertical:
                case ExifOrientation.Transpose:
                case ExifOrientation.Transverse:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 画像の回転角度を取得
        /// </summary>
        /// <param name="orientation">画像の向き</param>
        /// <returns>角度</returns>
        public static int RotateAngle(ExifOrientation orientation)
        {
            int ret;

            switch (orientation)
            {
                case ExifOrientation.Rotate90:
                case ExifOrientation.Transverse:
                    ret = 90;
                    break;
                case ExifOrientation.Rotate180:
                case ExifOrientation.FlipVertical:
                    ret = 180;
                    break;
                case ExifOrientation.Transpose:
                case ExifOrientation.Rotate270:
                    ret = 270;
                    break;
                // FlipHorizontal and every value not named here fall through to 0, so
                // FlipHorizontal is a pure flip.
                case ExifOrientation.Undefined:
                default:
                    ret = 0;
                    break;
            }

            return ret;
        }
    }
}
