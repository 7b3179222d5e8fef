/*
 * Adjusts the luminance, saturation and contrast of an image in place. ColorAdjust skips
 * unsupported pixel formats and null or reset settings. ColorAdjustMain then copies the pixels
 * into three pinned byte planes (Y, Cb, Cr), runs the luminance/saturation gain pass and then the
 * contrast curve on those planes, and writes the result back over the original RGB bytes. The
 * stages use fixed-point integer math with 8 fractional bits, where 256 stands for a factor of
 * 1.0. Cancellation is checked only between stages, so a stage that has started runs over the
 * whole image.
 */
using System;
using System.Threading;
using FENLEDEX.Library.Layout;
using static FENLEDEX.Library.ColorAdjust.Constants;

namespace FENLEDEX.Library.ColorAdjust
{
    public static class ColorAdjuster
    {
        public static void ColorAdjust(IImagePointer pixels, ColorAdjustSettings? settings, CancellationToken cancelToken)
        {
            var isProcessRequired = pixels.IsColorTypeSupported &&
                settings != null && !settings.IsReseted;
            if (!isProcessRequired) return;

            // settings cannot be null here because the check above short-circuits on null.
            ColorAdjustMain(pixels, settings!, cancelToken);
        }

        private static void ColorAdjustMain(IImagePointer imgptr, ColorAdjustSettings settings, CancellationToken? cancelToken)
        {
            // The token parameter is nullable so ColorAdjustMain can run without one, but the
            // public entry point always passes a value.
            void checkCancel() { if (cancelToken!=null) cancelToken.Value.ThrowIfCancellationRequested(); }

            var area = imgptr.Width * imgptr.Height;
            // Each plane holds one byte per pixel, and index i in every plane refers to the same
            // pixel in scan order.
            var yMem = new byte[area]; var uMem = new byte[area]; var vMem = new byte[area];
            // The planes are pinned so the raw pointers taken here stay valid through the unsafe
            // stages. The finally block releases them even when a cancellation check throws.
            var yHandle = System.Runtime.InteropServices.GCHandle.Alloc(yMem, System.Runtime.InteropServices.GCHandleType.Pinned);
            var yPtr = yHandle.AddrOfPinnedObject();
            var uHandle = System.Runtime.InteropServices.GCHandle.Alloc(uMem, System.Runtime.InteropServices.GCHandleType.Pinned);
            var uPtr = uHandle.AddrOfPinnedObject();
            var vHandle = System.Runtime.InteropServices.GCHandle.Alloc(vMem, System.Runtime.InteropServices.GCHandleType.Pinned);
            var vPtr = vHandle.AddrOfPinnedObject();
            try
            {
                checkCancel();
                ConvImageRGBtoYUV(imgptr, yPtr, uPtr, vPtr);
                checkCancel();
                // Luminance and saturation gain runs before the contrast curve. Negative luminance
                // levels reach the image only through the contrast curve, because GetLuminance
                // maps them to 256.
                ConvImageLumiSatu(yPtr, uPtr, vPtr, imgptr.Width, imgptr.Height, settings);
                checkCancel();
                ConvImageConColor(yPtr, uPtr, vPtr, imgptr.Width, imgptr.Height, settings);
                checkCancel();
                // The original pixel buffer is written only here. A cancellation thrown at any
                // earlier check therefore leaves the image unchanged.
                ConvImageYUVtoRGB(imgptr, yPtr, uPtr, vPtr);
            }
            finally
            {
                yHandle.Free();
                uHandle.Free();
                vHandle.Free();
            }
        }

        /// <summary>
        /// Converts YUV to RGB.
        /// </summary>
        unsafe private static void ConvImageYUVtoRGB(IImagePointer rgbPtr, IntPtr yPtr, IntPtr uPtr, IntPtr vPtr)
        {
            long area = rgbPtr.Width * rgbPtr.Height;
            long i;
            long R, G, B, CrD, CbD, YC;

            byte* rPos = (byte*)rgbPtr.Pointer.ToPointer();
            byte* cPtr = (byte*)uPtr.ToPointer();
            byte* yPtrR = (byte*)yPtr.ToPointer();
            byte* mPtr = (byte*)vPtr.ToPointer();

            for (i = 0; i < area; i++)
            {
                // RedIndex, GreenIndex and BlueIndex are byte offsets inside one pixel. Only these
                // three bytes are written, so any other byte in the pixel is kept.
                var Rp = rPos + rgbPtr.RedIndex;
                var Gp = rPos + rgbPtr.GreenIndex;
                var Bp = rPos + rgbPtr.BlueIndex;
                YC = yPtrR[i];
                CbD = cPtr[i] - 128;
                CrD = mPtr[i] - 128;
                // The chroma planes are centred on 128, so a grey pixel such as Y=100, Cb=Cr=128
                // gives R=G=B=(25600+128)>>8=100.
                R = ((YC << 8) + (CrD * 358) + 128) >> 8;
                B = ((YC << 8) + (CbD * 454) + 128) >> 8;
                G = ((YC << 8) - (CrD * 182) - (CbD * 88) + 128) >> 8;
                *(Rp) = (R > 255) ? (byte)255 : ((R < 0) ? (byte)0 : (byte)R);
                *(Gp) = (G > 255) ? (byte)255 : ((G < 0) ? (byte)0 : (byte)G);
                *(Bp) = (B > 255) ? (byte)255 : ((B < 0) ? (byte)0 : (byte)B);
                // The image is walked as Width*Height consecutive pixels spaced ByteIncrement
                // bytes apart.
                rPos += rgbPtr.ByteIncrement;
            }
        }

        /// <summary>
        /// Converts RGB to YUV.
        /// </summary>
        unsafe private static void ConvImageRGBtoYUV(IImagePointer rgbPtr, IntPtr yPtr, IntPtr uPtr, IntPtr vPtr)
        {
            long area = rgbPtr.Width * rgbPtr.Height;
            long i;
            long R, G, B, Cr, Cb, Y;

            byte* rPos = (byte*)rgbPtr.Pointer.ToPointer();
            byte* cPtr = (byte*)uPtr.ToPointer();
            byte* yPtrR = (byte*)yPtr.ToPointer();
            byte* mPtr = (byte*)vPtr.ToPointer();

            for (i = 0; i < area; i++)
            {
                var Rp = rPos + rgbPtr.RedIndex;
                var Gp = rPos + rgbPtr.GreenIndex;
                var Bp = rPos + rgbPtr.BlueIndex;
                // The weights 77+150+29 add up to 256, so white (255,255,255) maps back to Y=255.
                Y = (77 * *(Rp) + 150 * *(Gp) + 29 * *(Bp) + 128) >> 8;
                // Pure red (255,0,0) gives Y=77, Cb=((-10965+128)>>8)+128=85, and Cr=256, which is
                // clamped to 255 below.
                Cb = ((-43 * *(Rp) - 85 * *(Gp) + 128 * *(Bp) + 128) >> 8) + 128;
                Cr = ((128 * *(Rp) - 107 * *(Gp) - 21 * *(Bp) + 128) >> 8) + 128;
                yPtrR[i] = (Y > 255) ? (byte)255 : ((Y < 0) ? (byte)0 : (byte)Y);
                cPtr[i] = (Cb > 255) ? (byte)255 : ((Cb < 0) ? (byte)0 : (byte)Cb);
                mPtr[i] = (Cr > 255) ? (byte)255 : ((Cr < 0) ? (byte)0 : (byte)Cr);
                rPos += rgbPtr.ByteIncrement;
            }
        }

        /// <summary>
        /// Convert RGB⇔CMY.
        /// </summary>
        unsafe private static void ConvImageRGBtoCMY(IImagePointer rgbPtr, IntPtr cPtr, IntPtr mPtr, IntPtr yPtr)
        {
            long area = rgbPtr.Width * rgbPtr.Height;
            byte* rPos = (byte*)rgbPtr.Pointer.ToPointer();
            byte* c = (byte*)cPtr.ToPointer();
            byte* m = (byte*)mPtr.ToPointer();
            byte* y = (byte*)yPtr.ToPointer();

            // Each channel is replaced by an entry of its own table, indexed by the channel's
            // current value, so every table needs 256 entries.
            for (long i = 0; i < area; i++)
            {
                var Rp = rPos + rgbPtr.RedIndex;
                var Gp = rPos + rgbPtr.GreenIndex;
                var Bp = rPos + rgbPtr.BlueIndex;
                *Rp = c[*Rp];
                *Gp = m[*Gp];
                *Bp = y[*Bp];
                rPos += rgbPtr.ByteIncrement;
            }
        }

        /// <summary>
        /// Maps levels -3..3 to an 8.8 gain. Levels -3..0 all give 256, so this step only
        /// brightens. Any value outside -3..3 yields 0.
        /// </summary>
        private static long GetLuminance(long L_Level)
        {
            long flevel = 0;

            switch (L_Level)
            {
                case -3:
                    flevel = 256; break;
                case -2:
                    flevel = 256; break;
                case -1:
                    flevel = 256; break;
                case 0:
                    flevel = 256; break;
                case 1:
                    flevel = 304; break;
                case 2:
                    flevel = 362; break;
                case 3:
                    flevel = 421; break;
            }

            return flevel;
        }

        /// <summary>
        /// Gives roughly 10% per level, from 179 (about 0.70) to 333 (about 1.30), with 256 at
        /// level 0. Values outside -3..3 yield 0.
        /// </summary>
        private static long GetSaturation(long S_Level)
        {
            long flevel = 0;

            switch (S_Level)
            {
                case -3:
                    flevel = 179; break;
                case -2:
                    flevel = 205; break;
                case -1:
                    flevel = 230; break;
                case 0:
                    flevel = 256; break;
                case 1:
                    flevel = 282; break;
                case 2:
                    flevel = 307; break;
                case 3:
                    flevel = 333; break;
            }

            return flevel;
        }

        /// <summary>
        /// Returns 256*(X/Y)^(Z/256), truncated toward zero, with Z as an 8.8 exponent. For
        /// example, CalcPow(64,128,512) = 256*0.5^2 = 64.
        /// </summary>
        private static long CalcPow(long X, long Y, long Z)
        {
            return (long)(256 * Math.Pow((double)X / Y, Z / 256.0));
        }

        /// <summary>
        /// Returns log2(X/Y) with 5 fractional bits, truncated. For example, CalcDeltaLog2(512,256)
        /// = 32.
        /// </summary>
        private static long CalcDeltaLog2(long X, long Y)
        {
            return (long)(Math.Log((double)X / Y) / Math.Log(2) * 32);
        }

        /// <summary>
        /// Fills a short table: entry 0 holds maxGain itself, and entries 1..BVY_MAX come from a
        /// power curve. Its 8.8 exponent is the log2 of maxGain/256 scaled against the log2 of
        /// MAX_GAIN_I/BVY_MAX. The buffer must hold at least BVY_MAX+1 shorts.
        /// </summary>
        unsafe private static void CreateGaint(long maxGain, IntPtr gainPtr)
        {
            long Gain = (CalcDeltaLog2(maxGain, 256) << 8) / CalcDeltaLog2(Constants.MAX_GAIN_I, Constants.BVY_MAX);
            long x;
            var bPtr = (short*)gainPtr.ToPointer();
            bPtr[0] = (short)maxGain;
            // Gain is negative when maxGain is below 256 and non-negative otherwise. Each branch
            // bounds every table entry between maxGain and 256.
            if (Gain < 0)
            {   /*Gaint is <1.0*/
                for (x = 1; x <= Constants.BVY_MAX; x++)
                {
                    long y = CalcPow(x, Constants.BVY_MAX, Gain);
                    if (y > maxGain) y = maxGain;
                    if (y < 256) y = 256;
                    bPtr[x] = (short)y;
                }
            }
            else
            {   /*Gaint is >1.0*/
                for (x = 1; x <= Constants.BVY_MAX; x++)
                {
                    long y = CalcPow(x, Constants.BVY_MAX, Gain);
                    if (y < maxGain) y = maxGain;
                    if (y > 256) y = 256;
                    bPtr[x] = (short)y;
                }
            }
        }

        /// <summary>
        /// For each pixel, this decodes YUV to RGB, linearizes the channels through _Degamma, and
        /// takes their linear luminance as an index into the gain table. It then scales the
        /// channels by that gain, re-applies gamma through _Gamma, and re-encodes chroma scaled by
        /// sGain.
        /// </summary>
        unsafe private static void ExecGainProcess(IntPtr yPtr, IntPtr uPtr, IntPtr vPtr,
            long width, long height, long lGain, long sGain)
        {
            /* Setting the necessary variables */
            long i, r, g, b, Y, Cb, Cr, R, G, B, Y_in;
            long area = width * height;
            // The table is pinned because CreateGaint fills it through a raw pointer. It is later
            // indexed up to BVY_MAX, so BV_TABLE_NUM must exceed BVY_MAX.
            var gainArr = new short[BV_TABLE_NUM];
            var gainHandle = System.Runtime.InteropServices.GCHandle.Alloc(gainArr, System.Runtime.InteropServices.GCHandleType.Pinned);
            var gainPtr = gainHandle.AddrOfPinnedObject();
            CreateGaint(lGain, gainPtr);
            byte* yR = (byte*)yPtr.ToPointer();
            byte* uR = (byte*)uPtr.ToPointer();
            byte* vR = (byte*)vPtr.ToPointer();
            var gain = (short*)gainPtr.ToPointer();
            /*Processing*/
            for (i = 0; i < area; i++)
            {
                Y = yR[i];
                Cb = uR[i] - 128;
                Cr = vR[i] - 128;
                R = ((Y << 8) + (Cr * 359) + 128) >> 8;
                G = ((Y << 8) - (Cr * 183) - (Cb * 88) + 128) >> 8;
                B = ((Y << 8) + (Cb * 454) + 128) >> 8;
                // A positive channel is clamped into the _Degamma range and replaced by its linear
                // value. A non-positive channel bypasses the table and is shifted left by 3, which
                // the later right shift by 3 undoes.
                if (R > 0)
                {
                    if (R > BV_DEGAMMA_TABLE_MAX) { R = BV_DEGAMMA_TABLE_MAX; }
                    R = _Degamma[R];
                    r = R;
                }
                else
                {
                    r = R << 3;
                }
                if (G > 0)
                {
                    if (G > BV_DEGAMMA_TABLE_MAX) { G = BV_DEGAMMA_TABLE_MAX; }
                    G = _Degamma[G];
                    g = G;
                }
                else
                {
                    g = G << 3;
                }
                if (B > 0)
                {
                    if (B > BV_DEGAMMA_TABLE_MAX) { B = BV_DEGAMMA_TABLE_MAX; }
                    B = _Degamma[B];
                    b = B;
                }
                else
                {
                    b = B << 3;
                }
                // Clamping to BVY_MAX keeps the luminance computed below a valid index into the
                // gain table.
                if (r > BVY_MAX) { r = BVY_MAX; }
                if (g > BVY_MAX) { g = BVY_MAX; }
                if (b > BVY_MAX) { b = BVY_MAX; }
                Y = (77 * r + 150 * g + 29 * b + 128) >> 8;
                if (Y > BVY_MAX) { Y = BVY_MAX; }
                if (Y < 0) { Y = 0; }
                // Y_in is an 8.8 factor, so a value of 256 leaves the channels unchanged.
                Y_in = gain[Y];
                R = (R * Y_in + 128) >> 8;
                G = (G * Y_in + 128) >> 8;
                B = (B * Y_in + 128) >> 8;
                // The scaled channels go back through _Gamma, clamped to its last index.
                // Non-positive values skip the table as before.
                if (R > 0)
                {
                    if (R > BV_GAMMA_TABLE_MAX) { R = BV_GAMMA_TABLE_MAX; }
                    r = _Gamma[R];
                }
                else
                {
                    r = R >> 3;
                }
                if (G > 0)
                {
                    if (G > BV_GAMMA_TABLE_MAX) { G = BV_GAMMA_TABLE_MAX; }
                    g = _Gamma[G];
                }
                else
                {
                    g = G >> 3;
                }
                if (B > 0)
                {
                    if (B > BV_GAMMA_TABLE_MAX) { B = BV_GAMMA_TABLE_MAX; }
                    b = _Gamma[B];
                }
                else
                {
                    b = B >> 3;
                }
                Y = (77 * r + 150 * g + 29 * b + 128) >> 8;
                if (Y > 255) { Y = 255; }
                if (Y < 0) { Y = 0; }
                // The coefficients carry 8 fractional bits and sGain carries another 8, hence the
                // shift by 16 with 32768 for rounding. With sGain=256 this equals the Cr formula
                // in ConvImageRGBtoYUV, while sGain=179 shrinks the chroma offset to about 70%.
                Cr = (((128 * r) - (107 * g) - (21 * b)) * sGain + 32768 >> 16) + 128;
                if (Cr > 255) { Cr = 255; }
                if (Cr < 0) { Cr = 0; }
                Cb = (((-43 * r) - (85 * g) + (128 * b)) * sGain + 32768 >> 16) + 128;
                if (Cb > 255) { Cb = 255; }
                if (Cb < 0) { Cb = 0; }
                yR[i] = (byte)Y;
                uR[i] = (byte)Cb;
                vR[i] = (byte)Cr;
            }
            // The gain table is needed only inside this call, so its handle is released once the
            // loop ends.
            gainHandle.Free();
        }

        private static void ConvImageLumiSatu(IntPtr yPtr, IntPtr uPtr, IntPtr vPtr,
            long width, long height, ColorAdjustSettings settings)
        {
            long lumiLevel = GetLuminance(settings.Luminanse);
            long saturateLevel = GetSaturation(settings.Saturation);
            // The whole per-pixel pass is skipped when both factors are exactly 1.0, for example
            // when Luminanse is -2 and Saturation is 0.
            if (lumiLevel != 256L || saturateLevel != 256L)
            {
                ExecGainProcess(yPtr, uPtr, vPtr, width, height, lumiLevel, saturateLevel);
            }
        }

        /// <summary>
        /// Builds a 256-entry tone curve for the Y plane: an S-shaped contrast curve with exponent
        /// hStep, followed by a power curve with exponent lStep that darkens for negative
        /// luminance.
        /// </summary>
        private static void SetCorrectContrast(long luminance, long contrast, byte[] yTable)
        {
            long i, n, localHStep;
            long lStep = 0, hStep = 0, localLStep = 0;
            switch (luminance)
            {
                // Exponents above 256 darken, because the input to CalcPow is normalized below 1.
                // For example, 512 squares it.
                case -3: localLStep = 512; break;
                case -2: localLStep = 384; break;
                case -1: localLStep = 320; break;
                case 0: localLStep = 256; break;
                case 1: localLStep = 256; break;
                case 2: localLStep = 256; break;
                case 3: localLStep = 256; break;
            }
            switch (contrast)
            {
                case -3: hStep = 128; break;
                case -2: hStep = 192; break;
                case -1: hStep = 224; break;
                case 0: hStep = 256; break;
                case 1: hStep = 320; break;
                case 2: hStep = 384; break;
                case 3: hStep = 512; break;
            }
            lStep = localLStep;
            localHStep = hStep;
            // With both exponents at 1.0 the curve is the identity, which avoids rounding drift
            // from the power math.
            if (lStep == 256 && localHStep == 256)
            {
                for (i = 0; i < 256; i++) yTable[i] = (byte)i;
            }
            else
            {
                // Lower half: with hStep 320 and lStep 256, i=64 gives CalcPow(64,128,320)=107,
                // then (107+1)>>1=54, then 256*54/255, so 64 maps to 54 and shadows deepen.
                for (i = 0; i < 128; i++)
                {
                    n = i;
                    long calVal = CalcPow((CalcPow(n, 128, localHStep) + 1) >> 1, 255, lStep);
                    // The outer CalcPow can reach 256, for example when its input is 255, so the
                    // result is clamped to a byte.
                    if (calVal > 255) calVal = 255;
                    if (calVal < 0) calVal = 0;
                    yTable[i] = (byte)calVal;
                }
                // Mirrored upper half: with hStep 320, i=192 uses 255-192=63, giving
                // CalcPow(63,127,320)=106 and then (106+1)>>1=53. The outer step turns 255-53=202
                // into 202, so highlights are lifted.
                for (i = 128; i < DEN_NUM; i++)
                {
                    n = i;
                    long calVal = CalcPow(255 - ((CalcPow(255 - n, 127, localHStep) + 1) >> 1), 255, lStep);
                    if (calVal > 255) calVal = 255;
                    if (calVal < 0) calVal = 0;
                    yTable[i] = (byte)calVal;
                }
            }
        }

        unsafe private static void ConvImageConColor(IntPtr yPtr, IntPtr uPtr, IntPtr vPtr,
            long width, long height, ColorAdjustSettings settings)
        {
            long i, k, l;
            var Ytbl = new byte[DEN_NUM];
            byte* yR = (byte*)yPtr.ToPointer();
            // Positive luminance with contrast 0 would produce an identity table, so only the
            // cases that change the curve are processed. Only the Y plane is remapped, leaving
            // chroma untouched.
            if (settings.Luminanse < 0 || settings.Contrast != 0)
            {
                SetCorrectContrast(settings.Luminanse, settings.Contrast, Ytbl);
                for (l = width * height, i = 0; i < l; i++)
                {
                    k = yR[i];
                    long calVal = Ytbl[k];
                    yR[i] = (byte)calVal;
                }
            }
        }
    }
}
