using System;
using System.Collections.Generic;
using System.IO;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
    /// <summary>
    /// Builds the fixed-layout command packets for the print protocol. Every field is written at a
    /// fixed byte offset with PrinterUtil.LongToBytes, so the offset constants below define the
    /// wire layout.
    /// </summary>
    public class CPNPMakedata
    {
        /// <summary>
        /// These values are written to the wire unchanged, by casting to int in MakeStartSpool.
        /// Renumbering them changes what the printer receives.
        /// </summary>
        public enum PrintFinishType
        {
            QX10 = 0x00,
            GlossyPrint = 0x02,
            Pattern2 = 0x04,
            Pattern3 = 0x05,
        };

        /// <summary>
        /// These are app-side values, not wire values. MakeStartSpool maps them to the Printsize*
        /// constants, for example CardSizeCP (1) becomes 0x02, so they must never be cast straight
        /// into a packet.
        /// </summary>
        public enum PrintSize
        {
            Auto = 0x00,
            CardSizeCP = 0x01,
            LSizeCP = 0x02,
            PostSizeCP = 0x03,
        };

        public enum OCDataType
        {
            NonData = 0x00,     //OC data not included in the image data
            SendOCData = 0x01,    //For margined printing
            No = NonData,
            Yes = SendOCData,
        };

        /// <summary>
        /// Selects both the overcoat byte at 0x20 of a print-data chunk and the fixed OC image
        /// header used in each OC-data chunk.
        /// </summary>
        public enum OvercoatTransferTypeCP
        {
            None = 0x00,
            CP2ndGWhole1bitPatternPostCardSize = 0x01,
            CP2ndGWhole1bitPatternLSize = 0x02,
            CP2ndGWhole1bitPatternCardSize = 0x03,
        };

        /// <summary>
        /// Like PrintFinishType, these values are cast directly into byte 0x11 of the start-spool
        /// packet.
        /// </summary>
        public enum AutoCorrectionOnPrinterSide
        {
            Off = 0x02,
            On = 0x03,
        };


        ///////////////////////////////////////////////////////
        //  Command Code(1)
        private const int TypePrint = 0x00;                 //Command type(Print = 0x00)

        private const int CommandTypeAddress = 0x00;        //Command type
        private const int CommandCodeAddress = 0x02;        //Command code
        private const int CommandDataSizeAddress = 0x04;    //Command data size

        /// <summary>
        /// Length of every fixed-size command (64 bytes). It is also written as that command's data
        /// size, so the two always agree.
        /// </summary>
        private const int Size = 0x40;                       //バッファサイズ

        //Header for start print
        private const int PrintDataTypeAddress  = 0x08;
        private const int TotalJpegImagesAddress = 0x0C;    //Total JPEG Images
        private const int PrintSizeAddress = 0x0E;          //Type of printing size
        private const int OvercoatPrintAddress = 0x10;      //OVERCOAT printing

        //For start print, Jpeg Header(1)
        private const int JpegImageNoAddress    = 0x10;     //Jpeg image No.
        private const int JpegDataSizeAddress   = 0x14;     //Jpeg file size
        private const int JpegWidthAddress      = 0x18;     //Width of Jpeg image
        private const int JpegHeightAddress     = 0x1C;     //Height of Jpeg image

        //For Print Transfer Information in print data transfer(5)
        private const int PartialJpegOffsetAddress      = 0x60;     // データのパーシャル転送オフセット
        private const int PartialJpegSizeAddress        = 0x64;     // データのパーシャル転送サイズ


        // For spool print(3)

        //Start spool print
        private const int StartSpoolOvercoatSettingAddress                  = 0x10;     // OVERCOAT印設定
        private const int StartSpoolImageOptimizeSettingAddress             = 0x11;     // Automatic image correction on printer side
        private const int StartSpoolBorderSettingAddress                    = 0x12;     // Boarder printing setting
        private const int StartSpoolPrintFinishSettingAddress               = 0x13;     // Printing type
        /// <summary>
        /// Per-image slots are 8 bytes wide: JPEG size at 0x20 + 8*i, OC size at 0x24 + 8*i. For i
        /// = 19 these are 0xB8 and 0xBC, ending exactly at the 0xC0 buffer length.
        /// </summary>
        private const int StartSpoolJPEGFileSize01Address                   = 0x20;     //画像１のファイルサイズ　～20の格納先分
        private const int StartSpoolOCDataSize01Address                     = 0x24;     //OCデータファイルサイズ　～20の格納先分

        // For spool print, Oc Data Header(1)
        private const int OcDataTypeAddress     = 0x08;     //OC data type
        private const int OcDataSizeAddress     = 0x0C;     //Size of OC data再
        private const int OcWidthAddress        = 0x10;     //Width of OC data image
        private const int OcHeightAddress       = 0x14;     //Height of OC data image
        private const int OcOffsetXAddress      = 0x18;     //Position of OC data image on X ais
        private const int OCOffsetYAddress      = 0x1C;     //Position of OC data image on Y ais

        //Partial Jpeg Offset Size
        private const int PartialOcOffsetAddress       = 0x60;     //OCデータのパーシャル転送オフセット
        private const int PartialOcSizeAddress         = 0x64;     //OCデータのパーシャル転送サイズ

        //
        //Command code(2)
        //
        private const int CodeStartPrint            = 0x00;             // Print開始
        private const int TotalJpegImages           = 0x01;             // Total JPEG Images
        private const int OvercoatGlossyPrint       = 0x02;             // OVERCOAT印有
        private const int OvercoarClientDataPrint   = 0xFF;     // クライアント有り　CP暫定
        private const int CodeStartSpoolPrint       = 0x07;     // スプール印刷開始
        /// <summary>
        /// Used both as the start-spool buffer length and as its declared data size. It must stay
        /// 0x20 + 8 * MaxTotalJpegImagesStartSpool, or the last image slot overruns the buffer.
        /// </summary>
        private const int CommandDataSizeStartSpoolPrint   = 0xC0;      // Command Size for Start Spool Print
        private const int MaxTotalJpegImagesStartSpool = 0x14;          // Total JPEG Images for Start Spool Print 20
        private const int BoarderSetting = 0x02;            // Printing type Boarder Print
        private const int TypeJpegEasyPrint = 0x00;         // Typecorrectioon ON

        //Print size
        private const int PrintsizeAuto = 0x00;             // 中で判断する
        private const int PrintsizeCardSize = 0x02;         // Cardsize
        private const int PrintsizeLSize    = 0x03;         // LSize
        private const int PrintsizePostSize = 0x04;         // Postsize


        //Overcoat printing setting
        private const int OvercoatSettingEachPage = 0x01;     //Enable/Disable printing of OC data for each print order
        private const int OvercoatSettingNoClientData = 0x02;     //OC layer exists but no client data
        private const int OvercoatSettingClientDataPrint = 0xFF;     //OC data exists

        //Command code(5)
        private const int CodePrintDataTransfer         = 0x01;     // Print data transfer

        //Jpeg image No.
        private const int JpegImageNo = 0x00;

        //Size of trans. data
        private const int SizeTrans = 0x68;

        //Overcoat printing setting
        private const int OvercoatSettingAddress = 0x20;

        //Command code(6)
        private const int CodeOcDataTransfer = 0x05;        //OC data transfer
        //OC data type
        private const int QX10OcDataType = 0x01;
        //Size of QX10 OC data
        private const int QX10OcDataSize = 0x15880;
        //Width of QX10 OC data
        private const int QX10OcWidth = 0x0350;
        //Height of OC data
        private const int QX10OcHeight = 0x0340;
        //Position of QX10 OC data image on X ais
        private const int QX10OcOffsetX = 0x00;
        //Position of QX10 OC data image on Y ais
        private const int QX10OcOffsetY = 0x00;


        private const int CP2ndGPatternPostCardOcDataType = 0x01;           // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternPostCardOcDataSize = 0x43AD0;        // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternPostCardOcWidth = 0x4D0;             // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternPostCardOcHeight = 0x708;            // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternPostCardOcOffsetX = 0x00;            // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternPostCardOcOffsetY = 0x00;            // 穴抜け部分を消す前のデフォルトの構造体パラメータ

        private const int CP2ndGPatternLSizeOcDataType = 0x01;              // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternLSizeOcDataSize = 0x310E0;           // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternLSizeOcWidth = 0x44C;                // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternLSizeOcHeight = 0x5B0;               // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternLSizeOcOffsetX = 0x00;               // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternLSizeOcOffsetY = 0x00;               // 穴抜け部分を消す前のデフォルトの構造体パラメータ

        private const int CP2ndGPatternCardSizeOcDataType = 0x01;           // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternCardSizeOcDataSize = 0x15338;        // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternCardSizeOcWidth = 0x410;             // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternCardSizeOcHeight = 0x29C;            // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternCardSizeOcOffsetX = 0x00;            // 穴抜け部分を消す前のデフォルトの構造体パラメータ
        private const int CP2ndGPatternCardSizeOcOffsetY = 0x00;            // 穴抜け部分を消す前のデフォルトの構造体パラメータ

        //For spool print, Command code(7)
        private const int CodeExecuteSpoolPrint = 0x08;     //Execute spool print
        //For End Print(8)
        private const int CodeEndPrint      = 0x03;

        private const int AllJobsDone       = 0x00;

        //For Cancel Print(9)
        private const int CodeExecuteCancelPrint    = 0x02;     //Cancel request
        
        //CANCEL
        private const int CancelPrintCancelModeAddress      = 0x08;     //Cancel mode
        private const int CancelModeCancelImmediately       = 0x00;     //Cancel immediately

        //For Resume Print
        private const int CodeResumePrint   = 0x06;

        /// <summary>
        /// Set by Init and copied into the JPEG header of every print-data chunk. Init must run
        /// before the first transfer call, otherwise the header carries zeros or the previous
        /// image's values.
        /// </summary>
        private int _imageSize;
        private int _width;
        private int _height;

        /// <summary>
        ///     Initialize image information.
        /// </summary>
        /// <param name="imageSize">Print image size</param>
        /// <param name="w">image width</param>
        /// <param name="h">image height</param>
        public void Init(int imageSize, int w, int h)
        {
            _imageSize = imageSize;
            _width = w;
            _height = h;
        }


	    /***********************************************************
	    * Make functions(Create)                                   *
	    ***********************************************************/

        public struct SPOOLPRINTPAGEDATA
        {
            public long imageSize;
            public PrintSize printSize;
            public OCDataType overcoatDataType;
            public PrintFinishType printFinishType;
            public AutoCorrectionOnPrinterSide autoCorrectionOnPrinterSide;

            public SPOOLPRINTPAGEDATA(long size, PrintSize printPaper, OCDataType ocDataType, 
                                    PrintFinishType finishType, AutoCorrectionOnPrinterSide autocorrection)
            {
                this.imageSize = size;
                this.printSize = printPaper;
                this.overcoatDataType = ocDataType;
                this.printFinishType = finishType;
                this.autoCorrectionOnPrinterSide = autocorrection;
            }

            /// <summary>
            /// Defaults are glossy finish, auto size, no OC data and printer-side correction on.
            /// Note that Auto maps to an OC size of 0 in MakeStartSpool.
            /// </summary>
            public void Reset()
            {
                this.imageSize = 0;
                this.printSize = PrintSize.Auto;
                this.overcoatDataType = OCDataType.NonData;
                this.printFinishType = PrintFinishType.GlossyPrint;
                this.autoCorrectionOnPrinterSide = AutoCorrectionOnPrinterSide.On;
            }
        }

        /// <summary>
        /// Single-image start command. The image count is fixed at 1 and the size at auto. Only the
        /// overcoat byte varies.
        /// </summary>
        public byte[] MakeStartPrint(bool isOvercoat)
        {
            var buf = new byte[Size];

            // 0x00 Command Type : Printing
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);
            // 0x02 Command Code : Start Print
            // 0x04 Command Size
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeStartPrint);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, Size);

            // 0x08 Print Data Type
            PrinterUtil.LongToBytes(buf, PrintDataTypeAddress, 4, TypeJpegEasyPrint);

            // 0x0C Total JPEG Image
            PrinterUtil.LongToBytes(buf, TotalJpegImagesAddress, 2, TotalJpegImages);

            // 0x0E Print Size
            PrinterUtil.LongToBytes(buf, PrintSizeAddress, 2, PrintsizeAuto);

            // 0x10 Overcoat printing
            if( isOvercoat == true )
            {
                // 0xFF announces client overcoat data; 0x02 is glossy without it.
                PrinterUtil.LongToBytes(buf, OvercoatPrintAddress, 1, OvercoarClientDataPrint);
            }
            else
            {
                PrinterUtil.LongToBytes(buf, OvercoatPrintAddress, 1, OvercoatGlossyPrint);
            }

            return buf;
        }

	    /// <summary>
	    /// Builds the 192-byte start-spool command for at most 20 pages. Extra entries in pageDatas
	    /// are silently dropped, and the count written reflects that.
	    /// </summary>
	    public byte[] MakeStartSpool(List<SPOOLPRINTPAGEDATA> pageDatas)
	    {
            var buf = new byte[CommandDataSizeStartSpoolPrint];

            // 0x00 Command Type : Printing
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);
            // 0x02 Command Code : Start Spool Print
            // 0x04 Command Size
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeStartSpoolPrint);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, CommandDataSizeStartSpoolPrint);

            // 0x08 Print Data Type
            PrinterUtil.LongToBytes(buf, PrintDataTypeAddress, 4, TypeJpegEasyPrint);

            // 0x0C Total JPEG Image
            int totalJpegImages = Math.Min(pageDatas.Count, MaxTotalJpegImagesStartSpool);
            PrinterUtil.LongToBytes(buf, TotalJpegImagesAddress, 2, totalJpegImages);

            // Printing Type Boarder print
            PrinterUtil.LongToBytes(buf, StartSpoolBorderSettingAddress, 1, BoarderSetting);

            // With an empty list, only the header, a count of 0 and the border byte are set.
            // Finish, size, overcoat and correction bytes stay 0.
            if (0 < pageDatas.Count)
            {
                // 印刷開始指示で仕上げの種類情報を 0x13 に格納
                var spoolPrintFinish = pageDatas[0].printFinishType;
                PrinterUtil.LongToBytes(buf, StartSpoolPrintFinishSettingAddress, 1, (int)spoolPrintFinish);

                // 印刷開始指示でOVERCOAT設定情報を 0x10 に格納
                PrinterUtil.LongToBytes(buf, StartSpoolOvercoatSettingAddress, 1, OvercoatSettingEachPage);

                // Holds the OC byte count matching the paper size. It is reported for every page
                // that sends OC data, since all pages share page 0's size.
                var printPaper = 0;

                // 印刷開始指示で用紙サイズ情報を 0x0E に格納
                var spoolPrintSize = pageDatas[0].printSize;
                switch (spoolPrintSize)
                {
                    case PrintSize.CardSizeCP:
                        PrinterUtil.LongToBytes(buf, PrintSizeAddress, 2, PrintsizeCardSize);
                        printPaper = CP2ndGPatternCardSizeOcDataSize;
                        break;
                    case PrintSize.LSizeCP:
                        PrinterUtil.LongToBytes(buf, PrintSizeAddress, 2, PrintsizeLSize);
                        printPaper = CP2ndGPatternLSizeOcDataSize;
                        break;
                    case PrintSize.PostSizeCP:
                        PrinterUtil.LongToBytes(buf, PrintSizeAddress, 2, PrintsizePostSize);
                        printPaper = CP2ndGPatternPostCardOcDataSize;
                        break;
                    case PrintSize.Auto:
                    default:
                        PrinterUtil.LongToBytes(buf, PrintSizeAddress, 2, PrintsizeAuto);
                        // An auto size has no known OC pattern size, so OC pages get 0 in their
                        // OC-size slot.
                        printPaper = 0;
                        break;
                }

                // 印刷開始指示で自動補正設定情報を 0x11 に格納
                PrinterUtil.LongToBytes(buf, StartSpoolImageOptimizeSettingAddress, 1, (int)pageDatas[0].autoCorrectionOnPrinterSide);

                for (int i = 0; i < totalJpegImages; i++)
                {
                    PrinterUtil.LongToBytes(buf, StartSpoolJPEGFileSize01Address + (i * 8), 4, pageDatas[i].imageSize);
                    // Pages without OC data leave their OC-size slot at 0, taken from the freshly
                    // allocated buffer.
                    if (pageDatas[i].overcoatDataType == OCDataType.SendOCData)
                    {
                        PrinterUtil.LongToBytes(buf, StartSpoolOCDataSize01Address + (i * 8), 4, printPaper);
                    }
                }
            }

            return buf;
	    }

        public byte[] MakeExecuteSpoolPrint()
        {
            var buf = new byte[Size];

            // 0x00 Command Type : Printing
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);
            // 0x02 Command Code : Execute Spool Print
            // 0x04 Command Size
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeExecuteSpoolPrint);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, Size);

            return buf;
        }

	    /// <summary>
	    /// Create End print command
	    /// </summary>
	    /// <returns>command buffer</returns>
        public byte[] MakeEndPrint()
	    {
            var buf = new byte[Size];

            // 0x00 Command Type : Printing
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);

            // 0x02 Command Code : End Print
            // 0x04 Command Size
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeEndPrint);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, Size);

            // 0x08 For future
            PrinterUtil.LongToBytes(buf, PrintDataTypeAddress, 4, AllJobsDone);

            return buf;
        }

	    /// <summary>
	    /// Create Cancel print command
	    /// </summary>
	    /// <returns>command buffer</returns>
        public byte[] MakeCancelPrint()
	    {
            var buf = new byte[Size];

            // 0x00 Command Type : Printing
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);
            // 0x02 Command Code : Cancel Print
            // 0x04 Command Size
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeExecuteCancelPrint);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, Size);

            // 0x08 Cancel mode
            PrinterUtil.LongToBytes(buf, CancelPrintCancelModeAddress, 4, CancelModeCancelImmediately);

            return buf;
	    }

        /// <summary>
        /// Fills the 0x68-byte chunk header in the caller's buffer. Bytes between the fields are
        /// not cleared, so they keep whatever the buffer held before.
        /// </summary>
        private void SetTransferPrintDataHeaderQX(byte[] buf, long partialOffset, long partialSize)
        {
            //
            // Header
            //
            // 0x0000
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);
            // 0x0002
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodePrintDataTransfer);
            // 0x0004
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, SizeTrans + partialSize);

            //
            //  Hedder for Print data transfer
            //
            // 0x0008
            PrinterUtil.LongToBytes(buf, PrintDataTypeAddress, 4, 0x00);
            // 0x000C
            PrinterUtil.LongToBytes(buf, TotalJpegImagesAddress, 4, 0x01);

            // 0x0010:JPEG Header(1)
            PrinterUtil.LongToBytes(buf, JpegImageNoAddress, 4, JpegImageNo);
            PrinterUtil.LongToBytes(buf, JpegDataSizeAddress, 4, _imageSize);
            PrinterUtil.LongToBytes(buf, JpegWidthAddress, 4, _width);
            PrinterUtil.LongToBytes(buf, JpegHeightAddress, 4, _height);

            //  Print Transfer Information(5)
            PrinterUtil.LongToBytes(buf, PartialJpegOffsetAddress, 4, partialOffset);
            PrinterUtil.LongToBytes(buf, PartialJpegSizeAddress, 4, partialSize);

        }


        /// <summary>
        /// Copies one chunk of the JPEG stream into buf after the header. Returns the packet length
        /// to send, or -1 if buf is too small or the seek or read throws.
        /// </summary>
        public int MakePrintDataTransferQX(byte[] buf, int lenbuf, long partialOffset, long partialSize, Stream fileStream)
        {
            // Checked before anything is written, so a rejected call leaves buf untouched.
            if (lenbuf < SizeTrans + partialSize)
            {
                return (-1);
            }

            SetTransferPrintDataHeaderQX(buf, partialOffset, partialSize);
            try
            {
                // Each chunk seeks to its absolute offset, so chunks do not depend on where the
                // previous read left the stream.
                fileStream.Seek(partialOffset, SeekOrigin.Begin);
                fileStream.Read(buf, SizeTrans, (int)partialSize);
            }
            catch (Exception e)
            {
                DebugLog.Error( this, e );
                return (-1);
            }


            // Cast to int is safe within this check because the total is at most lenbuf.
            return (int)(SizeTrans + partialSize);
        }

        /// <summary>
        /// Header for an OC-data chunk using the fixed QX10 pattern geometry. The total size field
        /// is repeated in every chunk, with only the partial offset and size changing.
        /// </summary>
        private void SetTransferOcDataHeaderQX(byte[] buf, long partialOffset, long partialSize)
        {
            //
            //  Header
            //
            // 0x0000
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);
            // 0x0002
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeOcDataTransfer);
            // 0x0004
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, SizeTrans + partialSize);

            //  Hedder for Oc data transfer
            //
            // 0x0008:Oc Data
            PrinterUtil.LongToBytes(buf, OcDataTypeAddress, 4, QX10OcDataType);
            // 0x000C
            PrinterUtil.LongToBytes(buf, OcDataSizeAddress, 4, QX10OcDataSize);
            // 0x0010
            PrinterUtil.LongToBytes(buf, OcWidthAddress, 4, QX10OcWidth);
            // 0x0014
            PrinterUtil.LongToBytes(buf, OcHeightAddress, 4, QX10OcHeight);
            // 0x0018
            PrinterUtil.LongToBytes(buf, OcOffsetXAddress, 4, QX10OcOffsetX);
            // 0x001C
            PrinterUtil.LongToBytes(buf, OCOffsetYAddress, 4, QX10OcOffsetY);

            //  Partial Jpeg Offset Size
            PrinterUtil.LongToBytes(buf, PartialOcOffsetAddress, 4, partialOffset);
            PrinterUtil.LongToBytes(buf, PartialOcSizeAddress, 4, partialSize);
        }
	    /// <summary>
	    /// Same contract as MakePrintDataTransferQX, but a null stream also returns -1, before the
	    /// header is written.
	    /// </summary>
	    public int MakeOcDataTransferQX(byte[] buf, int lenbuf, long partialOffset, long partialSize, Stream fileStream)
	    {
            if (lenbuf < SizeTrans + partialSize)
            {
                return (-1);
            }

	        if (fileStream == null)
	        {
	            return (-1);
	        }
            SetTransferOcDataHeaderQX(buf, partialOffset, partialSize);
	        try
	        {
	            fileStream.Seek(partialOffset, SeekOrigin.Begin);
	            fileStream.Read(buf, SizeTrans, (int)partialSize);
	        }
	        catch (Exception e)
	        {
	            DebugLog.Error( this, e );
	            return (-1);
	        }

	        return (int)(SizeTrans + partialSize);
	    }

        /// <summary>
        /// Same layout as the QX print-data header plus the overcoat byte at 0x20.
        /// </summary>
        private void SetTransferPrintDataHeaderCP(byte[] buf, long partialOffset, long partialSize, OvercoatTransferTypeCP ocTransType)
        {
            //
            // Header
            //
            // 0x0000
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);
            // 0x0002
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodePrintDataTransfer);
            // 0x0004
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, SizeTrans + partialSize);

            //
            //  Hedder for Print data transfer
            //
            // 0x0008
            PrinterUtil.LongToBytes(buf, PrintDataTypeAddress, 4, 0x00);
            // 0x000C
            PrinterUtil.LongToBytes(buf, TotalJpegImagesAddress, 4, 0x01);

            // 0x0010:JPEG Header(1)
            PrinterUtil.LongToBytes(buf, JpegImageNoAddress, 4, JpegImageNo);
            PrinterUtil.LongToBytes(buf, JpegDataSizeAddress, 4, _imageSize);
            PrinterUtil.LongToBytes(buf, JpegWidthAddress, 4, _width);
            PrinterUtil.LongToBytes(buf, JpegHeightAddress, 4, _height);

            switch( ocTransType )
            {
                case OvercoatTransferTypeCP.CP2ndGWhole1bitPatternPostCardSize:
                case OvercoatTransferTypeCP.CP2ndGWhole1bitPatternCardSize:
                case OvercoatTransferTypeCP.CP2ndGWhole1bitPatternLSize:    //  OC印刷あり, 1bitパターン
                    // Any pattern type marks the image as carrying client OC data (0xFF). None and
                    // unknown values fall to glossy (0x02).
                    PrinterUtil.LongToBytes(buf, OvercoatSettingAddress, 1, OvercoarClientDataPrint);
                    break;
                default:                                                    //  OC印刷なし
                    PrinterUtil.LongToBytes(buf, OvercoatSettingAddress, 1, OvercoatGlossyPrint);
                    break;
            }

            //  Print Transfer Information(5)
            PrinterUtil.LongToBytes(buf, PartialJpegOffsetAddress, 4, partialOffset);
            PrinterUtil.LongToBytes(buf, PartialJpegSizeAddress, 4, partialSize);

        }


        public int MakePrintDataTransferCP(byte[] buf, int lenbuf, long partialOffset, long partialSize, Stream fileStream, OvercoatTransferTypeCP ocTransType)
        {
            if (lenbuf < SizeTrans + partialSize)
            {
                return (-1);
            }

            SetTransferPrintDataHeaderCP(buf, partialOffset, partialSize, ocTransType);
            try
            {
                fileStream.Seek(partialOffset, SeekOrigin.Begin);
                fileStream.Read(buf, SizeTrans, (int)partialSize);
            }
            catch (Exception e)
            {
                DebugLog.Error( this, e );
                return (-1);
            }


            return (int)(SizeTrans + partialSize);
        }

        /// <summary>
        /// The switch selects the fixed OC header for the paper size. The DataSize constants match
        /// those reported per page by MakeStartSpool for the same size.
        /// </summary>
        private void SetTransferOcDataHeaderCP(byte[] buf, OvercoatTransferTypeCP type, long partialOffset, long partialSize)
        {
            //
            //  Header
            //
            // 0x0000
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);
            // 0x0002
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeOcDataTransfer);
            // 0x0004
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, SizeTrans + partialSize);

            //  Hedder for Oc data transfer
            //
            // 0x0008:Oc Data
            switch (type)
            {
                case OvercoatTransferTypeCP.CP2ndGWhole1bitPatternPostCardSize:                         
                    //Size of CP 2nd print data
                    PrinterUtil.LongToBytes(buf, OcDataTypeAddress, 4, CP2ndGPatternPostCardOcDataType);
                    PrinterUtil.LongToBytes(buf, OcDataSizeAddress, 4, CP2ndGPatternPostCardOcDataSize);
                    PrinterUtil.LongToBytes(buf, OcWidthAddress, 4, CP2ndGPatternPostCardOcWidth);
                    PrinterUtil.LongToBytes(buf, OcHeightAddress, 4, CP2ndGPatternPostCardOcHeight);
                    PrinterUtil.LongToBytes(buf, OcOffsetXAddress, 4, CP2ndGPatternPostCardOcOffsetX);
                    PrinterUtil.LongToBytes(buf, OCOffsetYAddress, 4, CP2ndGPatternPostCardOcOffsetY);
                    break;

                case OvercoatTransferTypeCP.CP2ndGWhole1bitPatternLSize:
                    //Size of CP 2nd print data
                    PrinterUtil.LongToBytes(buf, OcDataTypeAddress, 4, CP2ndGPatternLSizeOcDataType);
                    PrinterUtil.LongToBytes(buf, OcDataSizeAddress, 4, CP2ndGPatternLSizeOcDataSize);
                    PrinterUtil.LongToBytes(buf, OcWidthAddress, 4, CP2ndGPatternLSizeOcWidth);
                    PrinterUtil.LongToBytes(buf, OcHeightAddress, 4, CP2ndGPatternLSizeOcHeight);
                    PrinterUtil.LongToBytes(buf, OcOffsetXAddress, 4, CP2ndGPatternLSizeOcOffsetX);
                    PrinterUtil.LongToBytes(buf, OCOffsetYAddress, 4, CP2ndGPatternLSizeOcOffsetY);

                    break;

                case OvercoatTransferTypeCP.CP2ndGWhole1bitPatternCardSize:
                    //Size of CP 2nd print data
                    PrinterUtil.LongToBytes(buf, OcDataTypeAddress, 4, CP2ndGPatternCardSizeOcDataType);
                    PrinterUtil.LongToBytes(buf, OcDataSizeAddress, 4, CP2ndGPatternCardSizeOcDataSize);
                    PrinterUtil.LongToBytes(buf, OcWidthAddress, 4, CP2ndGPatternCardSizeOcWidth);
                    PrinterUtil.LongToBytes(buf, OcHeightAddress, 4, CP2ndGPatternCardSizeOcHeight);
                    PrinterUtil.LongToBytes(buf, OcOffsetXAddress, 4, CP2ndGPatternCardSizeOcOffsetX);
                    PrinterUtil.LongToBytes(buf, OCOffsetYAddress, 4, CP2ndGPatternCardSizeOcOffsetY);
                    break;
                // With None, bytes 0x08–0x1F are not written and keep the buffer's previous
                // contents.
                case OvercoatTransferTypeCP.None:
                    break;
            }

            //  Partial Jpeg Offset Size
            PrinterUtil.LongToBytes(buf, PartialOcOffsetAddress, 4, partialOffset);
            PrinterUtil.LongToBytes(buf, PartialOcSizeAddress, 4, partialSize);
        }
        /// <summary>
        /// Returns the packet length, or -1 for a short buffer, a null stream or a failed seek or
        /// read. Nothing is written on the first two failures.
        /// </summary>
        public int MakeOcDataTransferCP(byte[] buf, int lenbuf, OvercoatTransferTypeCP type, long partialOffset, long partialSize, Stream fileStream)
        {
            if (lenbuf < SizeTrans + partialSize)
            {
                return (-1);
            }

            if (fileStream == null)
            {
                return (-1);
            }
            SetTransferOcDataHeaderCP(buf, type, partialOffset, partialSize);
            try
            {
                fileStream.Seek(partialOffset, SeekOrigin.Begin);
                fileStream.Read(buf, SizeTrans, (int)partialSize);
            }
            catch (Exception e)
            {
                DebugLog.Error( this, e );
                return (-1);
            }

            return (int)(SizeTrans + partialSize);
        }




    /// <summary>
	/// Create Resume print command
	/// </summary>
	/// <returns>command buffer</returns>
        public byte[] MakeResumePrint()
	    {
            var buf = new byte[Size];

            // 0x00 Command Type : Printing
            PrinterUtil.LongToBytes(buf, CommandTypeAddress, 2, TypePrint);

            // 0x02 Command Code : Resume Print
            // 0x04 Command Size
            PrinterUtil.LongToBytes(buf, CommandCodeAddress, 2, CodeResumePrint);
            PrinterUtil.LongToBytes(buf, CommandDataSizeAddress, 4, Size);

            // 0x08 For future
            PrinterUtil.LongToBytes(buf, CommandTypeAddress+8, 4, 0);
	        return buf;
	    }
    }
}
