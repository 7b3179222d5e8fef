/*
 * Nests a MenuIndex enum with four entries whose values are set explicitly from 0 to 3.
 */
namespace FENLEDEX.Models.Printer.PrinterSpec.CP2ndG
{
    public static class CP2ndGManual
    {
        /// <summary>
        /// Ink and Paper are numbered the other way round from QX10Manual.MenuIndex.
        /// </summary>
        public enum MenuIndex
        {
            /// <summary>インクタンク</summary>
            Ink = 0,

            /// <summary>ペーパーカセット</summary>
            Paper = 1,

            /// <summary>印刷データQRコードの読取り</summary>
            QR = 2,

            /// <summary>ウェブマニュアルを開く</summary>
            OpenWebManual = 3,
        }
    }
}
