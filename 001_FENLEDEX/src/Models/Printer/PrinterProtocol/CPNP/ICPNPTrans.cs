namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
    /// <summary>
    /// OpenSocket reports an int result code; GetStatus returns null on failure, so check it.
    /// </summary>
    public interface ICPNPTrans
    {
        /// <summary>
        /// ソケットを開く
        /// </summary>
        /// <param name="ipAddress">プリンタのIPアドレス</param>
        /// <param name="isContinue">状態取得も含めて処理を続行するか</param>
        /// <returns>処理結果</returns>
        int OpenSocket(string ipAddress, bool isContinue);


        /// <summary>
        /// プリンタの状態を取得する
        /// </summary>
        /// <returns>プリンタ状態（失敗時はnull）</returns>
        CPNPConnected GetStatus();
    }
}
