/*
 * Printer transport contract: OpenSocket connects to an IP address and returns an int code;
 * GetStatus reads the state.
 */
namespace FENLEDEX.Models.Printer.CPNP
{
    public interface ICPNPTrans
    {
        /// <summary>
        /// CP10とのTCP通信接続
        /// </summary>
        /// <returns>結果コード</returns>
        int OpenSocket(string ipAddress, bool isContinue);

        /// <summary>エラー/ステイトの取得</summary>
        /// <returns>ステート</returns>
        CPNPConnected GetStatus();
    }
}
