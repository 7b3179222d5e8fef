/*
 * Holds three integer colour adjustment levels (luminance, contrast, saturation), where zero means
 * no adjustment. Instances compare by value, so two settings with equal levels count as equal and
 * hash alike.
 */
using System;
using System.Linq;
using System.Text;

namespace FENLEDEX.Library.ColorAdjust
{
    public class ColorAdjustSettings
    {
        /// <summary>
        /// Zero is the neutral level that Reset assigns, and -3 to +3 is the declared range; the
        /// properties themselves store any Int32 they are given.
        /// </summary>
        public const int DefaultLevel = 0;
        public const int MinLevel = -3;
        public const int MaxLevel = +3;


        public Int32 Luminanse { get; set; }
        public Int32 Contrast { get; set; }
        public Int32 Saturation { get; set; }
        
        /// <summary>
        /// True exactly in the state that Reset and the parameterless constructor produce.
        /// </summary>
        public bool IsReseted
        {
            get { return Luminanse == 0 && Contrast == 0 && Saturation == 0; }
        }

        public ColorAdjustSettings()
        {
            Reset();
        }
        /// <summary>
        /// Copies all three levels field by field; a null argument throws NullReferenceException.
        /// </summary>
        public ColorAdjustSettings (ColorAdjustSettings settings)
        {
            Luminanse = settings.Luminanse;
            Saturation = settings.Saturation;
            Contrast = settings.Contrast;
        }

        public void Reset()
        {
            Contrast = Saturation = Luminanse = 0;
        }

        /// <summary>
        /// Null or non-ColorAdjustSettings arguments give false; otherwise the same three levels
        /// that GetHashCode combines are compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool equals = false;

            if (obj != null)
            {
                ColorAdjustSettings compareObj = obj as ColorAdjustSettings;
                if (compareObj != null)
                {
                    equals = (Contrast == compareObj.Contrast &&
                              Luminanse == compareObj.Luminanse &&
                              Saturation == compareObj.Saturation);
                }
            }

            return equals;
        }

        public override int GetHashCode()
        {
            // Shifts spread the levels over separate bytes, e.g. Contrast 1, Luminanse 2,
            // Saturation 3 gives 1 ^ 512 ^ 196608 = 197121.
            return Contrast ^ (Luminanse << 8) ^ (Saturation << 16);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("ColorAdjustSettings Values: ");
            builder.Append("Contrast = " + Contrast.ToString());
            builder.Append("; Luminance = " + Luminanse.ToString());
            builder.Append("; Saturation = " + Saturation.ToString());

            return builder.ToString();
        }
    }  
}
