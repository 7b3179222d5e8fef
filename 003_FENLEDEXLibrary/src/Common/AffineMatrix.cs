/*
 * Holds a 2D affine transform as a 3×3 row-major matrix whose bottom row stays 0, 0, 1. Callers
 * build it by chaining PostScale, PostRotate and PostTranslate, and each of these multiplies a new
 * elementary matrix on through PostConcat, so a later call acts after the earlier ones. MapPoint
 * and MapRect apply the result with the homogeneous coordinate set to 1. GetMatrixReverse,
 * GetMatrixScale and GetMatrixAngle recover a flip flag, the X-axis scale and the rotation by
 * mapping the unit points (0,0), (1,0) and (1,1). Invert builds the inverse from cofactors, and
 * equality and hashing both go through the text from ToString.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;

namespace FENLEDEX.Library.Common
{
    public class AffineMatrix
    {
        /// <summary>
        /// Indexed [row][column]. Changes never write into the current arrays: SetArray and
        /// PostConcat build new ones with a 0, 0, 1 bottom row and install them through SetValue.
        /// </summary>
        private float[][] mValues;

        public AffineMatrix()
        {
            mValues = new float[][]
            {
                new float[] {1.0f, 0.0f, 0.0f},
                new float[] {0.0f, 1.0f, 0.0f},
                new float[] {0.0f, 0.0f, 1.0f}
            };
        }

        /// <summary>
        /// The copy takes src's arrays by reference. It stays independent only because changes
        /// install new arrays instead of editing these. A null src leaves the identity.
        /// </summary>
        public AffineMatrix(AffineMatrix src) : this()
        {
            SetValue(src?.mValues);
        }

        /// <summary>
        /// 配列取得
        /// </summary>
        /// <returns>配列</returns>
        public float[] GetArray()
        {
            if (mValues == null)
            {
                return null;
            }

            // Row-major, nine values, with the translation at indices 2 and 5.
            return mValues.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// 配列設定
        /// </summary>
        /// <param name="a">a</param>
        /// <param name="b">b</param>
        /// <param name="u">u</param>
        /// <param name="c">c</param>
        /// <param name="d">d</param>
        /// <param name="v">v</param>
        public void SetArray(float a, float b, float u, float c, float d, float v)
        {
            // u and v fill the translation column, which MapX and MapY multiply by the homogeneous
            // 1.
            float[][] values = new float[3][];
            values[0] = new float[] {a, b, u};
            values[1] = new float[] {c, d, v};
            values[2] = new float[] {0.0f, 0.0f, 1.0f};
            SetValue(values);
        }

        /// <summary>
        /// 逆行列生成
        /// </summary>
        /// <returns></returns>
        public AffineMatrix Invert()
        {
            // Null is returned for a singular matrix, one whose determinant is exactly zero, such
            // as after PostScale(0, 1).
            AffineMatrix matrix = null;
            float determine = ComputeDetermine();

            if (!determine.Equals(0.0f))
            {
                // Each entry is the transposed cofactor divided by the determinant, and the third
                // row keeps the constructor's 0, 0, 1. Example: after PostScale(2, 4) the
                // determinant is 8 and ComputeCofactor(0, 0) is 4·1 − 0·0 = 4, so [0][0] becomes
                // 0.5.
                matrix = new AffineMatrix();
                matrix.mValues[0][0] = ComputeCofactor(0, 0) / determine;
                matrix.mValues[0][1] = ComputeCofactor(1, 0) / determine;
                matrix.mValues[0][2] = ComputeCofactor(2, 0) / determine;
                matrix.mValues[1][0] = ComputeCofactor(0, 1) / determine;
                matrix.mValues[1][1] = ComputeCofactor(1, 1) / determine;
                matrix.mValues[1][2] = ComputeCofactor(2, 1) / determine;
            }

            return matrix;
        }

        /// <summary>
        /// 行列乗算
        /// </summary>
        /// <param name="matrix">行列</param>
        public void PostConcat(AffineMatrix matrix)
        {
            // A null argument changes nothing. Otherwise this computes matrix × this by pushing
            // each column through the argument, so points pass through this matrix first. Example:
            // identity, then PostScale(2, 2), then PostTranslate(5, 0) sends (1, 0) to (2, 0) and
            // on to (7, 0).
            if (matrix != null)
            {
                float[][] values = new float[3][];
                values[0] = new float[3];
                values[0][0] = matrix.MapX(mValues[0][0], mValues[1][0], mValues[2][0]);
                values[0][1] = matrix.MapX(mValues[0][1], mValues[1][1], mValues[2][1]);
                values[0][2] = matrix.MapX(mValues[0][2], mValues[1][2], mValues[2][2]);
                values[1] = new float[3];
                values[1][0] = matrix.MapY(mValues[0][0], mValues[1][0], mValues[2][0]);
                values[1][1] = matrix.MapY(mValues[0][1], mValues[1][1], mValues[2][1]);
                values[1][2] = matrix.MapY(mValues[0][2], mValues[1][2], mValues[2][2]);
                values[2] = new float[] {0.0f, 0.0f, 1.0f};
                SetValue(values);
            }
        }

        /// <summary>
        /// 変形行列(スケール)
        /// </summary>
        /// <param name="scaleX">X</param>
        /// <param name="scaleY">Y</param>
        public void PostScale(float scaleX, float scaleY)
        {
            AffineMatrix matrix = new AffineMatrix();
            matrix.mValues[0][0] = scaleX;
            matrix.mValues[1][1] = scaleY;
            PostConcat(matrix);
        }

        /// <summary>
        /// 変形行列(回転)
        /// </summary>
        /// <param name="degrees">角度</param>
        public void PostRotate(float degrees)
        {
            float cos;
            float sin;

            // Only exactly 0, 90, 180 and 270 get the exact values 0 and ±1 here. Math.Cos and
            // Math.Sin of the radian value leave small nonzero residues, and other inputs such as
            // −90 or 360 take that path.
            if (degrees.Equals(0.0f))
            {
                cos = 1.0f;
                sin = 0.0f;
            }
            else if (degrees.Equals(90.0f))
            {
                cos = 0.0f;
                sin = 1.0f;
            }
            else if (degrees.Equals(180.0f))
            {
                cos = -1.0f;
                sin = 0.0f;
            }
            else if (degrees.Equals(270.0f))
            {
                cos = 0.0f;
                sin = -1.0f;
            }
            else
            {
                double radians = degrees * Math.PI / 180.0;
                cos = (float) Math.Cos(radians);
                sin = (float) Math.Sin(radians);
            }

            // A positive angle turns the x-axis toward the y-axis: at 90, (1, 0) maps to (0, 1)
            // and (0, 1) maps to (−1, 0).
            AffineMatrix matrix = new AffineMatrix();
            matrix.mValues[0][0] = cos;
            matrix.mValues[0][1] = -sin;
            matrix.mValues[1][0] = sin;
            matrix.mValues[1][1] = cos;
            PostConcat(matrix);
        }

        /// <summary>
        /// 変形行列(移動)
        /// </summary>
        /// <param name="translateX">X</param>
        /// <param name="translateY">Y</param>
        public void PostTranslate(float translateX, float translateY)
        {
            AffineMatrix matrix = new AffineMatrix();
            // The offset is added after everything already in the matrix, so PostScale(2, 2) then
            // PostTranslate(3, 0) shifts points by 3, not 6.
            matrix.mValues[0][2] = translateX;
            matrix.mValues[1][2] = translateY;
            PostConcat(matrix);
        }

        /// <summary>
        /// 座標の変形
        /// </summary>
        /// <param name="point">変形対象座標</param>
        /// <returns>変形後座標</returns>
        public PointF MapPoint(PointF point)
        {
            // The homogeneous 1 makes the translation apply. That is why the scale and angle code
            // subtracts two mapped points to get a pure direction.
            PointF resultValues = new PointF
            {
                X = MapX(point.X, point.Y, 1.0f),
                Y = MapY(point.X, point.Y, 1.0f)
            };

            return resultValues;
        }

        /// <summary>
        /// 座標配列の変形
        /// </summary>
        /// <param name="rect">座標配列</param>
        /// <returns>変形後座標配列</returns>
        public RectangleF MapRect(RectangleF rect)
        {
            // All four corners are mapped because a rotation can make any of them the extreme one,
            // and the result is their axis-aligned bounding box. Example: (0, 0, 2, 1) under
            // PostRotate(90) has corners (0, 0), (0, 2), (−1, 2), (−1, 0), giving RectangleF(−1,
            // 0, 1, 2).
            PointF leftTop = MapPoint(new PointF(rect.Left, rect.Top));
            PointF rightTop = MapPoint(new PointF(rect.Right, rect.Top));
            PointF rightBottom = MapPoint(new PointF(rect.Right, rect.Bottom));
            PointF leftBottom = MapPoint(new PointF(rect.Left, rect.Bottom));

            float minX = Math.Min(Math.Min(leftTop.X, rightTop.X), Math.Min(rightBottom.X, leftBottom.X));
            float maxX = Math.Max(Math.Max(leftTop.X, rightTop.X), Math.Max(rightBottom.X, leftBottom.X));
            float minY = Math.Min(Math.Min(leftTop.Y, rightTop.Y), Math.Min(rightBottom.Y, leftBottom.Y));
            float maxY = Math.Max(Math.Max(leftTop.Y, rightTop.Y), Math.Max(rightBottom.Y, leftBottom.Y));
            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// 画像が反転しているか
        /// </summary>
        /// <returns>反転判定</returns>
        public bool GetMatrixReverse()
        {
            // 変形前のバウンディングの左上と右上と右下の座標.
            PointF point0 = new PointF(0.0f, 0.0f);
            PointF point1 = new PointF(1.0f, 0.0f);
            PointF point2 = new PointF(1.0f, 1.0f);

            // 変形後のバウンディングの左上と右上と右下の座標.
            PointF map0 = MapPoint(point0);
            PointF map1 = MapPoint(point1);
            PointF map2 = MapPoint(point2);

            // 外積計算式: (v1.x - v0.x) * (v2.y - v0.y) - (v1.y - v0.y) * (v2.x - v0.x)
            // 左回り: (+) × (+) - (+) × (+) = +
            // 右回り: (-) × (-) - (-) × (-) = -

            // 左回り、右回りの値.
            float tri0 = (point1.X - point0.X) * (point2.Y - point0.Y) - (point1.Y - point0.Y) * (point2.X - point0.X);
            // tri0 is always 1, so the result is true when the mapped triangle's signed area is
            // negative or zero. Example: PostScale(−1, 1) maps the points to (0, 0), (−1, 0), (−1,
            // 1), giving tri1 = (−1)(1) − (0)(−1) = −1, so the result is true.
            float tri1 = (map1.X - map0.X) * (map2.Y - map0.Y) - (map1.Y - map0.Y) * (map2.X - map0.X);

            // 符号を比較し、違っていたら画像が反転してる.
            return (Math.Sign(tri0) != Math.Sign(tri1));
        }

        /// <summary>
        /// 座標移動を取得
        /// </summary>
        /// <param name="center">画像の中心座標</param>
        /// <returns>座標</returns>
        public PointF GetMatrixTranslate(PointF center)
        {
            // The whole transform applies, so this returns where the center lands:
            // PostTranslate(5, 0) with center (10, 10) gives (15, 10).
            return MapPoint(center);
        }

        /// <summary>
        /// 拡大率を取得
        /// </summary>
        /// <returns>拡大率</returns>
        public float GetMatrixScale()
        {
            // 変形前のバウンディングの左上と右上の座標
            PointF point0 = new PointF(0.0f, 0.0f);
            PointF point1 = new PointF(1.0f, 0.0f);

            // 変形後のバウンディングの左上と右上の座標の差
            PointF map0 = MapPoint(point0);
            PointF map1 = MapPoint(point1);
            // Only the unit x-vector is measured. PostScale(3, 5) gives 3, and PostScale(2, 2)
            // then PostRotate(90) maps (1, 0) to (0, 2) and gives 2.
            PointF diff = new PointF(map1.X - map0.X, map1.Y - map0.Y);

            // 拡大率
            return (float) Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
        }

        /// <summary>
        /// 角度を取得
        /// </summary>
        /// <returns>画像の角度</returns>
        public float GetMatrixAngle()
        {
            Func<float, float> rad2deg = (a) => (a * 180.0f / (float) Math.PI);

            PointF diff;
            // A flipped matrix is first mirrored back on a copy, so a plain PostScale(−1, 1) reads
            // as 0 degrees instead of 180, and this instance is left untouched.
            if (GetMatrixReverse())
            {
                AffineMatrix preMatrix = new AffineMatrix(this);
                preMatrix.PostScale(-1.0f, 1.0f);
                PointF pre0 = preMatrix.MapPoint(new PointF(0.0f, 0.0f));
                PointF pre1 = preMatrix.MapPoint(new PointF(1.0f, 0.0f));
                diff = new PointF(pre1.X - pre0.X, pre1.Y - pre0.Y);
            }
            else
            {
                // 変形前のバウンディングの左上と右上の座標
                PointF point0 = new PointF(0.0f, 0.0f);
                PointF point1 = new PointF(1.0f, 0.0f);

                // 変形後のバウンディングの左上と右上の座標の差
                PointF map0 = MapPoint(point0);
                PointF map1 = MapPoint(point1);
                diff = new PointF(map1.X - map0.X, map1.Y - map0.Y);
            }

            // ラジアン角度 → 角度
            return rad2deg((float) Math.Atan2(diff.Y, diff.X));
        }

        /// <summary>
        /// Null is ignored, so mValues is never null. Arrays are stored by reference.
        /// </summary>
        private void SetValue(float[][] values)
        {
            if (values != null)
            {
                mValues = values;
            }
        }

        /// <summary>
        /// Callers pass z = 1 for points, or a column's third entry when multiplying matrices.
        /// </summary>
        private float MapX(float x, float y, float z)
        {
            return mValues[0][0] * x + mValues[0][1] * y + mValues[0][2] * z;
        }

        private float MapY(float x, float y, float z)
        {
            return mValues[1][0] * x + mValues[1][1] * y + mValues[1][2] * z;
        }

        /// <summary>
        /// Expands along row 0 with signed cofactors. With a 0, 0, 1 bottom row this reduces to
        /// m00·m11 − m01·m10.
        /// </summary>
        private float ComputeDetermine()
        {
            float cofactor0 = ComputeCofactor(0, 0);
            float cofactor1 = ComputeCofactor(0, 1);
            float cofactor2 = ComputeCofactor(0, 2);

            return mValues[0][0] * cofactor0 + mValues[0][1] * cofactor1 + mValues[0][2] * cofactor2;
        }

        /// <summary>
        /// Taking rows and columns in cyclic order builds the cofactor sign in. For example, (0, 1)
        /// uses rows 1, 2 and columns 2, 0, giving m12·m20 − m10·m22, which is the negated minor.
        /// </summary>
        private float ComputeCofactor(int row, int column)
        {
            int row1 = (row + 1) % 3;
            int row2 = (row + 2) % 3;
            int column1 = (column + 1) % 3;
            int column2 = (column + 2) % 3;
            return mValues[row1][column1] * mValues[row2][column2] - mValues[row1][column2] * mValues[row2][column1];
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Equality compares the formatted text, so it follows the current culture's float
            // formatting and is true for any object whose ToString matches. GetHashCode hashes the
            // same text, so equal matrices hash alike.
            return this.ToString() == obj.ToString();
        }

        /// <summary>
        /// Numbers follow the current culture's format; the identity prints as AffineMatix{[1, 0,
        /// 0][0, 1, 0][0, 0, 1]}.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("AffineMatix{[");
            sb.Append(mValues[0][0]);
            sb.Append(", ");
            sb.Append(mValues[0][1]);
            sb.Append(", ");
            sb.Append(mValues[0][2]);
            sb.Append("][");
            sb.Append(mValues[1][0]);
            sb.Append(", ");
            sb.Append(mValues[1][1]);
            sb.Append(", ");
            sb.Append(mValues[1][2]);
            sb.Append("][");
            sb.Append(mValues[2][0]);
            sb.Append(", ");
            sb.Append(mValues[2][1]);
            sb.Append(", ");
            sb.Append(mValues[2][2]);
            sb.Append("]}");
            return sb.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
