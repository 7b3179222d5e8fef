using System;

namespace FENLEDEX.Library.ColorAdjust
{
    /// <summary>
    /// Tables and limits of the colour adjustment. Linear light is held on a scale 8 times the
    /// 8-bit scale (255 becomes 2040, the same factor as the "&lt;&lt; 3" the adjuster uses for values
    /// that bypass the tables), and the tables use a gamma of 2.2.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Entries of a Y lookup table.
        /// </summary>
        public const int DEN_NUM = 256;

        /// <summary>
        /// Largest linear luminance (white).
        /// </summary>
        public const int BVY_MAX = 255 << 3;

        /// <summary>
        /// Entries of the gain table, indexed by linear luminance 0..BVY_MAX.
        /// </summary>
        public const int BV_TABLE_NUM = BVY_MAX + 1;

        /// <summary>
        /// Linear luminance up to which the full luminance gain applies; above it the gain falls
        /// off to 1.0 at BVY_MAX.
        /// </summary>
        public const int MAX_GAIN_I = BVY_MAX >> 3;

        /// <summary>
        /// Largest index of _Degamma (8-bit input).
        /// </summary>
        public const int BV_DEGAMMA_TABLE_MAX = 255;

        /// <summary>
        /// Largest index of _Gamma. A gain above 1.0 can push a channel past BVY_MAX, so the
        /// table goes on beyond white; its values above 255 are clamped by the adjuster.
        /// </summary>
        public const int BV_GAMMA_TABLE_MAX = 4095;

        private const double GammaValue = 2.2;

        /// <summary>
        /// 8-bit value to linear light (0..BVY_MAX).
        /// </summary>
        public static readonly int[] _Degamma = CreateDegamma();

        /// <summary>
        /// Linear light (0..BV_GAMMA_TABLE_MAX) to 8-bit value.
        /// </summary>
        public static readonly int[] _Gamma = CreateGamma();

        private static int[] CreateDegamma()
        {
            var table = new int[BV_DEGAMMA_TABLE_MAX + 1];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = (int)Math.Round(BVY_MAX * Math.Pow(i / 255.0, GammaValue));
            }
            return table;
        }

        private static int[] CreateGamma()
        {
            var table = new int[BV_GAMMA_TABLE_MAX + 1];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = (int)Math.Round(255 * Math.Pow((double)i / BVY_MAX, 1 / GammaValue));
            }
            return table;
        }
    }
}
