namespace TouchTracking
{
	/// <summary>
	/// タッチアクションタイプ
	/// </summary>
	public enum TouchActionType
	{
        /// <summary>
        /// Entered and Exited track the touch region, separately from press and release.
        /// </summary>
        Entered,	//タッチ領域進入
        Pressed,    //押下
        Moved,      //移動
        Released,   //離した
        Exited,     //タッチ領域離脱
        Cancelled   //キャンセル
    }
}
