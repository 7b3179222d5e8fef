using System.IO;

namespace FENLEDEX.Models.Printer.PrinterProtocol.Socket
{
    /// <summary>
    /// TCP client wrapper. Call Open before taking either stream, and Close when done. isNoDelay
    /// sets whether small writes are sent without waiting to batch them.
    /// </summary>
    public interface ITcpClientEx
    {
        /// <summary>
        /// 指定の情報でTCPクライアントを生成する
        /// </summary>
        /// <param name="ipAddress">IPアドレス</param>
        /// <param name="portNum">ポート番号</param>
        /// <param name="sendTimeout">送信のタイムアウト時間</param>
        /// <param name="recvTimeout">受信のタイムアウト時間</param>
        /// <param name="isNoDelay">遅延を発生させないか</param>
        /// <returns>なし</returns>
        void Open(string ipAddress, int portNum, int sendTimeout, int recvTimeout, bool isNoDelay);


        /// <summary>
        /// 受信ストリームを取得する
        /// </summary>
        /// <returns>受信ストリーム</returns>
        Stream GetInputStream();


        /// <summary>
        /// 送信ストリームを取得する
        /// </summary>
        /// <returns>送信ストリーム</returns>
        Stream GetOutputStream();


        /// <summary>
        /// TCPクライアントを閉じる
        /// </summary>
        void Close();
    }
}
