using Xamarin.Forms;

namespace TouchTracking
{
    /// <summary>
    /// タッチ操作を通知するエフェクト（プラットフォーム側が OnTouchAction を呼ぶ）
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        /// <summary>
        /// タッチ操作イベント
        /// </summary>
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("FENLEDEX.TouchEffect")
        {
        }

        /// <summary>
        /// 領域外に出てもタッチを追い続けるか
        /// </summary>
        public bool Capture { set; get; }

        /// <summary>
        /// タッチ操作を通知する
        /// </summary>
        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
