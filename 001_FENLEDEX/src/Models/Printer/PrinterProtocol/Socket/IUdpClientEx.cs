namespace FENLEDEX.Models.Printer.PrinterProtocol.Socket
{
    /// <summary>
    /// Unlike the TCP wrapper, the destination is given on each Send, not at Open. sendLength
    /// limits how much of sendBuf is sent, so a larger buffer can be reused.
    /// </summary>
    public interface IUdpClientEx
    {
        /// <summary>
        /// 指定の情報でUDPクライアントを生成する
        /// </summary>
        /// <param name="sendTimeout">送信のタイムアウト時間</param>
        /// <param name="recvTimeout">受信のタイムアウト時間</param>
        /// <returns>なし</returns>
        void Open(int sendTimeout, int recvTimeout);


        /// <summary>
        /// UDPクライアントを使って送信する
        /// </summary>
        /// <param name="sendBuf">送信データ</param>
        /// <param name="sendLength">送信長</param>
        /// <param name="ipAddress">送信先IPアドレス</param>
        /// <param name="portNum">送信先ポート番号</param>
        /// <returns>なし</returns>
        void Send(byte[] sendBuf, int sendLength, string ipAddress, int portNum);


        /// <summary>
        /// UDPクライアントを使って受信する
        /// </summary>
        /// <returns>受信データ</returns>
        byte[] Receive();


        /// <summary>
        /// UDPクライアントを閉じる
        /// </summary>
        void Close();
    }
}
