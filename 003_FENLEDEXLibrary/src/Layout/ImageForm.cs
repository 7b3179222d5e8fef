using System;
using System.Drawing;
using System.Collections.Generic;
using Newtonsoft.Json;

using FENLEDEX.Library.Common;
using FENLEDEX.Library.ImageFilter;
using FENLEDEX.Library.Layout.Information;
using FENLEDEX.Library.Layout.Layouter;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.ColorAdjust;

namespace FENLEDEX.Library.Layout
{
	public class ImageForm
	{
		private WeakReference<IBaseImage> _weakBaseImage;
		public ColorAdjustSettings ColorAdjustSettings { get; set; }

		/// <summary>
		/// 入力画像データ.
		/// </summary>
		/// <remarks>
		/// 入力画像の参照先の寿命と合わすために弱参照参照とする.
		/// </remarks>
		public IBaseImage BaseImage
		{
			get
			{
				IBaseImage baseImage = null;
				_weakBaseImage?.TryGetTarget(out baseImage);
				return baseImage;
			}
			set
			{
				// Only a weak reference is kept, so BaseImage returns null once the image owner
				// releases it.
				_weakBaseImage = new WeakReference<IBaseImage>(value);
			}
		}
		/// <summary>
		/// 行列.
		/// </summary>
		/// <value>The matrix.</value>
		public AffineMatrix Matrix { get; set; }
		/// <summary>
		/// 初期状態の行列.
		/// </summary>
		public AffineMatrix DefaultMatrix { get; set; }

		/// <summary>
		/// トリミングの行列.
		/// </summary>
		public AffineMatrix TrimmingMatrix { get; set; }

		/// <summary>
		/// 回転時の行列.
		/// </summary>
		public AffineMatrix TransformMatrix { get; set; }
		/// <summary>
		/// Fit-Fillボタンの状態.
		/// </summary>
		/// <value>The state of the fit fill button.</value>
		public FitFillState FitFillButtonState { get; set; }

		public enum FitFillState
		{
			Fit,
			Fill
		}
		/// <summary>
		/// <see cref="IsValid">IsValidを true として</see> <see cref="BaseImage">画像を保持する</see><see cref="ImageForm">配置画像Objectを</see>初期状態に戻す.
		/// </summary>
		public void Reset()
		{
			IsValid = true;
			ResetMatrix();
		}
		/// <summary>
		/// <see cref="DefaultMatrix"/>にリセットする.
		/// </summary>
		public void ResetMatrix()
		{
			// Copies DefaultMatrix so later edits to Matrix leave the default untouched.
			// DefaultMatrix must be set before this is called.
			Matrix = new AffineMatrix(DefaultMatrix);
			TransformMatrix = null;
			FitFillButtonState = FitFillState.Fit;
		}

		/// <summary>
		/// 画像にかかわる色補正設定をリセットする.
		/// </summary>
		public void ResetColorAdjust()
		{
			ColorAdjustSettings = new ColorAdjustSettings();
		}
		/// <summary>
		/// 反転有無.
		/// </summary>
		/// <value>true 反転あり, false 反転無し.</value>
		public bool IsReverse
		{
			get
			{
				var defaultReverse = DefaultMatrix.GetMatrixReverse();
				var reverse = Matrix.GetMatrixReverse();
				// Compared against the default, so a layout whose default is already mirrored
				// reports false until the user flips it again.
				return defaultReverse != reverse;
			}
		}
		/// <summary>
		/// 初期の行列位置から変更した場合の画像の移動分の数値を返すプロパティです.
		/// </summary>
		/// <value>The translate.</value>
		public PointF Translate
		{
			get
			{
				// Center of the base image in image coordinates. With no image it falls back to
				// the origin.
				var center = new PointF(
					(BaseImage?.Width / 2f).GetValueOrDefault(),
					(BaseImage?.Height / 2f).GetValueOrDefault()
				);
				var defaultMatrixConvertedCenter = DefaultMatrix.GetMatrixTranslate(center);
				var matrixConvertedCenter = Matrix.GetMatrixTranslate(center);
				// Offset between where the current and default matrices place the image center.
				// Example: default maps the center to (100,50), current to (130,40), giving
				// (30,-10).
				return new PointF(matrixConvertedCenter.X - defaultMatrixConvertedCenter.X, matrixConvertedCenter.Y - defaultMatrixConvertedCenter.Y);
			}
		}
		/// <summary>
		/// 初期の行列による拡縮以上の拡縮を行った場合の拡縮割合を返すプロパティです.
		/// </summary>
		/// <value>The scale.</value>
		public float Scale
		{
			get
			{
				var defaultMatrixScale = DefaultMatrix.GetMatrixScale();
				// A ratio relative to the default, so 1 means unchanged and 2 means twice the
				// default scale.
				return Matrix.GetMatrixScale() / defaultMatrixScale;
			}
		}
		/// <summary>
		/// 初期の回転角度から変更した場合の回転角度を -180～+179 で返すプロパティです.
		/// </summary>
		/// <value>The angle.</value>
		public float Angle
		{
			get
			{
				var defaultMatrixAngle = DefaultMatrix.GetMatrixAngle();

				// Difference from the default angle, folded into the range -360 to 360 before the
				// sign is adjusted for mirroring.
				var value = (Matrix.GetMatrixAngle() - defaultMatrixAngle) % 360f;
				// A mirrored matrix turns the other way on screen, so the sign is flipped to
				// report the angle the user sees.
				if (Matrix.GetMatrixReverse())
				{
					value *= -1;
				}

				// +180 をずらす処理
				value += 180;
				value %= 360;
				// A value of exactly 0 after wrapping gets +180, so a raw 180 is returned as 180
				// rather than -180.
				value += (0 < value) ? -180f : 180f;
				return value;
			}
		}
		/// <summary>
		/// 有効フラグ.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		/// <remarks>
		/// true 有効.
		/// </remarks>
		public bool IsValid { get; set; } = true;
		/// <summary>
		/// 情報文字列化.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			var id = BaseImage?.Id;
			return $"[{IsValid}],[{id}],[{Matrix}]";
		}
	}
}
