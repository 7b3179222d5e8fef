/*
 * Builds 64-byte change-setting commands: one puts a passphrase into the SoftAP setting command,
 * the other is the execute-change command, which carries only type, code and size. Each field is
 * written at a fixed offset with PrinterUtil.LongToBytes.
 */
using System;
using System.Text;

namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
    public class CPNPMakedataChangeSetting
    {
        private const int TypeChangeSetting = 0x0100;
        private const int Size = 0x40;
        private const int PassTotalSize = 0x10;

        private const int CommandTypeAddress = 0x00;
        private const int CommandCodeAddress = 0x02;
        private const int CommandDataSizeAddress = 0x04;
        private const int PassphraseAddress = 0x18;

        private const int CodeSoftApSetting = 0x0111;
        private const int CodeExecuteChange = 0x0101;


        public byte[] MakeChangeSoftApSetting(string passphrase)
        {
            var buf = new byte[Size];
            // A 16-byte scratch array that starts at zero, so a short passphrase is padded with
            // zero bytes up to offset 0x28 once copied at 0x18.
            var pass = new byte[PassTotalSize];
            
            // 0x00 Command Type : Change Setting
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypeChangeSetting);

            // 0x02 Command Code : SoftAP Setting
            // 0x04 Command Size
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeSoftApSetting);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, Size);

            // Non-ASCII characters become '?' under Encoding.ASCII. A passphrase longer than 16
            // bytes makes Array.Copy throw ArgumentException, and a null one makes GetBytes throw
            // ArgumentNullException.
            StringToBytes(pass, passphrase);
            System.Array.Copy(pass, 0, buf, PassphraseAddress, PassTotalSize);

            return buf;
        }

        public byte[] MakeExecuteChangeSetting()
        {
            var buf = new byte[Size];

            // 0x00 Command Type : Change Setting
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypeChangeSetting);

            // 0x02 Command Code : Execute Change
            // 0x04 Command Size
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeExecuteChange);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, Size);

            return buf;
        }
        
        private void StringToBytes(byte[] buf, string data)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(data);
            System.Array.Copy(bytes, buf, bytes.Length);
        }
    }
}
