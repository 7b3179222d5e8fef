using System;
using Xamarin.Forms;

namespace TouchTracking
{
    /// <summary>
    /// タッチ操作イベントの引数
    /// </summary>
    public class TouchActionEventArgs : EventArgs
    {
        /// <summary>
        /// All values are fixed here, and the setters are private, so a raised event's arguments
        /// don't change. Id tells apart fingers that touch at the same time.
        /// </summary>
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        /// <summary>
        /// タッチ（指）ごとのID
        /// </summary>
        public long Id { private set; get; }

        /// <summary>
        /// タッチアクションタイプ
        /// </summary>
        public TouchActionType Type { private set; get; }

        /// <summary>
        /// タッチ位置
        /// </summary>
        public Point Location { private set; get; }

        /// <summary>
        /// 画面に触れているか
        /// </summary>
        public bool IsInContact { private set; get; }
    }
}
