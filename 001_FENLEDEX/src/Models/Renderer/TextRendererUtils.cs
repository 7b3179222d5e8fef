/*
 * Finds the font size at which text fills a box of a given height, and optionally stays within a
 * width, by measuring with the platform ITextRenderer fetched from DependencyService. GetTextInfo
 * starts from the GetEstimateInitialFontSize estimate and measures once to choose whether to grow
 * or shrink. It then steps the size until NeedAdjustmentFont reports the limit is crossed, and
 * returns the final size with its measured text size.
 */
using System;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using Xamarin.Forms;

namespace FENLEDEX.Models.Renderer {
	public static class TextRendererUtils {
		/// <summary>
		/// 枠サイズ、テキストサイズから決定したフォントサイズを返す
		/// </summary>
		/// <returns>文字の高さと幅</returns>
		/// <param name="text">判定する文字列</param>
		/// <param name="requestHeight">判定する文字列が入る枠のサイズ</param>
		/// <param name="limitWidth">判定枠サイズ</param>
		public static (float fontSize, Size textSize) GetTextInfo(string text, int requestHeight, TextAttribute attribute, float limitWidth = 0.0f) {
			ITextRenderer renderer = DependencyService.Get<ITextRenderer>(DependencyFetchTarget.GlobalInstance);
			(float fontSize, Size textSize) fontInfo = (fontSize: 0.0f, textSize: new Size()); // return value

			try {
				var fontSize = GetEstimateInitialFontSize(text, attribute, requestHeight, limitWidth);
				// A negative estimate, which occurs when margins exceed the per-line space, is
				// clamped to 1.
				if(fontSize < 0) fontSize = 1.0f;
				bool isIncrease = true;
				var decreaseConst = 0.1f;
				var increaseConst = 1f;
				var forceIncreaseConst = 5f;
				var textSize = renderer.GetTextSize(text, fontSize, attribute);
				// If the first measurement already overflows the height or a positive width limit,
				// the search shrinks instead and all step constants are negated.
				if(requestHeight < textSize.Height || (0.0f < limitWidth && limitWidth < textSize.Width) ) {
					isIncrease = false;
					decreaseConst *= -1;
					increaseConst *= -1;
					forceIncreaseConst *= -1;
				}
				var forceUpdateFontSize = 0.0f;
				while(NeedAdjustmentFont(textSize.Width, textSize.Height, limitWidth, requestHeight, isIncrease)) {
					var tmpUpdate = decreaseConst;
					// When growing, the step escalates: the first pass probes fontSize + 1 and
					// steps 1.1 if that still fits below requestHeight; after a step above 1, it
					// also probes + 5 and steps 5.1 if that fits; otherwise it steps 0.1, and once
					// at 0.1 it stays there.
					bool checkIndex = isIncrease ? tmpUpdate < forceUpdateFontSize : forceUpdateFontSize < tmpUpdate;
					if (forceUpdateFontSize.Equals(0) | checkIndex) {
						var checkSize = renderer.GetTextSize(text, fontSize + increaseConst , attribute);
						checkIndex = isIncrease ? checkSize.Height < requestHeight : requestHeight < checkSize.Height;
						if (checkIndex) {
							tmpUpdate = increaseConst + decreaseConst;
							if (increaseConst < forceUpdateFontSize) {
								checkSize = renderer.GetTextSize(text, fontSize + forceIncreaseConst, attribute);
								checkIndex = isIncrease ? checkSize.Height < requestHeight : requestHeight < checkSize.Height;
								if (checkIndex) tmpUpdate = forceIncreaseConst + decreaseConst;
							}
						}
					}
					forceUpdateFontSize = tmpUpdate;
					// Growth stops at the first size whose measured height reaches requestHeight,
					// so the result can exceed it by up to the last step.
					fontSize += forceUpdateFontSize;
					textSize = renderer.GetTextSize(text, fontSize, attribute);
				}

				fontInfo.fontSize = fontSize;
				fontInfo.textSize = textSize;

			} catch(Exception ex) {
				DebugLog.Error(null, ex);
				throw ex;
			}

			return fontInfo;
		}
		/// <summary>
		/// 初期フォントサイズを推定する
		/// </summary>
		/// <returns>推定したフォントサイズ</returns>
		private static float GetEstimateInitialFontSize(string text, TextAttribute attribute, double requestHeight, float limitWidth = 0.0f) {
			ITextRenderer renderer = DependencyService.Get<ITextRenderer>(DependencyFetchTarget.GlobalInstance);
			var texts = text.Split(new[] { '\n' });
			// Each line gets an equal share, e.g. requestHeight 100 with text "A\nB" gives 50;
			// with top and bottom margins of 5 each, maxHeight is 40.
			double lineSpace = requestHeight / texts.Length;
			Thickness margin = renderer.GetTextMargin((float)lineSpace, attribute);
			float maxHeight = (float)(lineSpace - (margin.Bottom + margin.Top));
			int maxTextLength = 1;
			if ((0.0f < limitWidth)) {
				foreach (var str in texts) {
					if(maxTextLength < str.Length ) {
						maxTextLength = str.Length;
					}
				}
			}
			var maxValue =requestHeight / texts.Length;
			margin = renderer.GetTextMargin((float)maxValue, attribute);
			float maxWidth   = (float)(maxValue - (margin.Left + margin.Right));
			float result;
			// When the width bound is positive, the smaller of the two bounds wins; with left and
			// right margins of 3, maxWidth is 44 and the result stays 40.
			if (0 < maxWidth && maxHeight > maxWidth) {
				result = maxWidth;
			} else {
				result = maxHeight;
			}
			return result;
		}

		/// <summary>
		/// フォントサイズを調整する
		/// </summary>
		/// <returns>調整を行う必要がある場合はtrue, 調整を行う必要がない場合はfalse</returns>
		/// <param name="requestHeight">判定する文字列が入る枠のサイズ</param>
		/// <param name="drawWidth">判定する文字列の幅</param>
		/// <param name="drawHeight">判定する文字列の高さ</param>
		/// <param name="limitWidth">判定枠サイズ</param>
		private static bool NeedAdjustmentFont(double drawWidth, double drawHeight, float limitWidth, float requestHeight, bool isIncrease) {
			bool result;
			if (isIncrease) {
				// A limitWidth of zero or less turns off the width check.
				result = drawHeight < requestHeight && (limitWidth <= 0.0f || drawWidth < limitWidth);
			} else {
				result = (requestHeight < drawHeight || (0.0f < limitWidth && limitWidth < drawWidth));
			}

			return result;
		}
	}
}
