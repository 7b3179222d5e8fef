namespace TouchTracking
{
    /// <summary>
    /// タッチ操作イベントを処理するハンドラ
    /// </summary>
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
