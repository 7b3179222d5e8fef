using System.Drawing;
using System.Text;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Library.Layout.Layouter
{
    /// <summary>
    /// 画像１枚に対するレイアウトデータ。
    /// </summary>
    public class ImageLayoutData
    {
        /// <summary>
        /// Only a weak reference is held, so the image can be garbage-collected while this layout
        /// data is still alive; Image then returns null.
        /// </summary>
        private System.WeakReference<IBaseImage> _weakImage;

        /// <summary>
        /// 画像。
        /// </summary>
        public IBaseImage Image
        {
            get
            {
                IBaseImage image = null;
                _weakImage?.TryGetTarget(out image);
                return image;
            }

            set
            {
                _weakImage = new System.WeakReference<IBaseImage>(value);
            }
        }

        /// <summary>
        /// ページ内の画像のインデックス
        /// </summary>
        public int ImageIndex { get; set; }

        /// <summary>
        /// 描画エリア。(正立に補正された、画像を描画するエリア)
        /// </summary>
        public RectangleF BoundRect { get; set; }

        /// <summary>
        /// トリミングエリア。
        /// （印刷可能領域に収まる所まで自動でサイズ補正された、切り取り元エリア）
        /// </summary>
        public RectangleF TrimRect { get; set; }

        /// <summary>
        /// 切り抜きマスクエリア。
        /// 切り抜きマスクをかける矩形。正立に補正されていない。
        /// </summary>
        public RectangleF ClipRect { get; set; }

        /// <summary>
        /// 四角抜きマスクエリア。
        /// 四角抜きマスクをかける矩形。
        /// 印刷物の正立方向を「上」として回転、反転を補正した矩形。用紙の左上を原点とする。
        /// </summary>
        public RectangleF DotMaskRect { get; set; }

        /// <summary>
        /// 回転角度。
        /// </summary>
        public int Angle { get; set; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public ImageLayoutData()
        {

        }

        public ImageLayoutData(IBaseImage image, int imageIndex, RectangleF boundRect, RectangleF trimRect, 
            RectangleF clipRect, RectangleF dotMaskRect, int angle)
        {
            Image = image;
            ImageIndex = imageIndex;

            BoundRect = boundRect;
            TrimRect = trimRect;
            ClipRect = clipRect;
            DotMaskRect = dotMaskRect;
            Angle = angle;
        }

        /// <summary>
        /// string化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var message = new StringBuilder();
            // Image can be null once collected, or if it was never set, and then the Id here
            // is left empty.
            message.Append("Image=(Id=" + Image?.Id + ")");
            message.Append(string.Format("{0}=(Id={1})", "ImageIndex", ImageIndex));
            message.Append(", BoundRect=" + "rect2str(BoundRect)");
            message.Append(", ClipRect=" + "rect2str(ClipRect)");
            message.Append(", DotMaskRect=" + "rect2str(DotMaskRect)");
            message.Append(string.Format(", {0}={1}", "Angle", Angle));
            return message.ToString();
        }
  
    }
}
