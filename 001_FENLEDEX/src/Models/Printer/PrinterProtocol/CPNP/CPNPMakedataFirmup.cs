/*
 * Builds the firmware-update command sequence: a 64-byte start command, transfer commands that
 * each carry one slice of the firmware file after a 0x68-byte header, and a 64-byte execute
 * command. The constructor fixes the two version fields and the total file size, so the start
 * command and every transfer header repeat the same values. Transfer buffers are supplied by the
 * caller, and each slice is read from the stream at its own offset.
 */
using System;

namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
    public class CPNPMakedataFirmup
    {

        ///////////////////////////////////////////////////////
        //  Command Code(1)
        private const int TypeFirmup                = 0x200;        // Firmup

        private const int Size                      = 0x40;

        private const int CommandTypeAddress        = 0x00;
        private const int CommandCodeAddress        = 0x02;
        private const int CommandDataSizeAddress    = 0x04;

        private const int ExtFirmVersionAddress     = 0x08;     //外部ファームバージョン
        private const int IntFirmVersionAddress     = 0x0C;     //内部ファームバージョン
        private const int FirmDataSizeAddress       = 0x10;     //ファームデータサイズ

        //For firm transfer(4)
        private const int PartialFirmOffsetAddress  = 0x60;     // データのパーシャル転送オフセット
        private const int PartialFirmSizeAddress    = 0x64;     // データのパーシャル転送サイズ

        //
        //Command code(2)
        //
        private const int CodeStartFirmup = 0x201;     // ファームアップ開始
        private const int CodeTransferFirmData = 0x202;     // ファームデータ転送
        //Size of trans. data
        private const int SizeTrans                 = 0x68;

        private const int CodeExecuteFirmup     = 0x203;        //ファームアップ実行

        private byte[] _extFirmVer;
        private byte[] _intFirmVer;
        private int _fileSize;


        /// <summary>
        /// The version arrays are kept by reference. Each must hold at least 4 bytes, because 4
        /// bytes are copied from each one for the start command and again for every transfer
        /// header; a shorter array makes Array.Copy throw.
        /// </summary>
        public CPNPMakedataFirmup (int fileSize, byte[] extFirmVer, byte[] intFirmVer)
        {
             _fileSize = fileSize;
            _extFirmVer = extFirmVer;
            _intFirmVer = intFirmVer;
        }

        /***********************************************************
        * Make functions(Create)                                   *
        ***********************************************************/
        public byte[] MakeStartFirmup()
        {
            var buf = new byte[Size];

            // 0x00
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypeFirmup);

            // 0x02
            // 0x04
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeStartFirmup);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, Size);

            // 0x08
            Array.Copy(_extFirmVer, 0, buf, ExtFirmVersionAddress, 4);
            // 0x0C
            Array.Copy(_intFirmVer, 0, buf, IntFirmVersionAddress, 4);
            // 0x10
            PrinterUtil.LongToBytes(buf, FirmDataSizeAddress, 4, _fileSize);

            return buf;
        }


        /// <summary>
        /// The command data size counts the header plus the slice: a 4096-byte slice gives 0x68 +
        /// 4096 = 4200. Bytes between 0x14 and 0x5F are not written here and keep whatever the
        /// caller's buffer held.
        /// </summary>
        private void SetHeader(byte[] buf, long partialOffset, long partialSize)
        {
            //
            //  Header
            //
            // 0x0000
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypeFirmup);
            // 0x0002
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeTransferFirmData);
            // 0x0004
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, SizeTrans + partialSize);


            //
            //  Firm Hedder
            //
            Array.Copy(_extFirmVer, 0, buf, ExtFirmVersionAddress, 4);
            Array.Copy(_intFirmVer, 0, buf, IntFirmVersionAddress, 4);
            PrinterUtil.LongToBytes(buf, FirmDataSizeAddress, 4, _fileSize);

            PrinterUtil.LongToBytes(buf, PartialFirmOffsetAddress, 4, partialOffset);
            PrinterUtil.LongToBytes(buf, PartialFirmSizeAddress, 4, partialSize);

        }

        /// <summary>
        /// Returns the byte count to send, which is header plus slice, or -1. lenbuf is the length
        /// the caller states, not buf.Length. Example: offset 8192 and size 4096 copy file bytes
        /// 8192 to 12287 into buf from 0x68 on and return 4200.
        /// </summary>
        public int MakeTransferFirmData(byte[] buf, int lenbuf, long partialOffset, long partialSize, System.IO.Stream fileStream)
        {
            if (lenbuf < SizeTrans + partialSize)
            {
                return (-1);
            }

            // The header is written before the read, so on a read failure buf already holds a
            // header even though -1 is returned.
            SetHeader(buf, partialOffset, partialSize);

            try
            {
                // A null stream throws NullReferenceException here, which the catch turns into -1.
                fileStream.Seek(partialOffset, System.IO.SeekOrigin.Begin);
                fileStream.Read(buf, SizeTrans, (int)partialSize);
            }
            catch (Exception e)
            {
                FENLEDEX.Library.Log.DebugLog.Error( this, e );
                return (-1);
            }

            return (int)(SizeTrans + partialSize);
        }

        /// <summary>
        /// The execute command has no payload beyond type, code and size.
        /// </summary>
        public byte[] MakeExecuteFirmup()
        {
            var buf = new byte[Size];

            // 0x00
            // 0x02
            // 0x04
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypeFirmup);
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeExecuteFirmup);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, Size);

            return buf;
        }

    }
}
