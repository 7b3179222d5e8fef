using System;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// Wire constants for the printer log upload exchange. Each step is named twice: OpenUrl,
    /// CancelUrl and SendUrl equal their X-Service values (GetProhVerListSc, CancelSc,
    /// PutLogFileSc), so change each pair together. The cancel step uses the header name X-FILE and
    /// the send step uses X-File, and each spelling is kept as its own constant. The session goes
    /// out as Cookie: JSESSIONID=&lt;id&gt;. The send body is form-urlencoded as PLI=&lt;log
    /// data&gt;&amp;TIMESTAMP=&lt;time as yyyy/MM/dd HH:mm:ss&gt;. Responses are split on CRLF into
    /// fields such as [RETURN_CODE], [ID], [STOP_VERSION] and Location:. A return code of "0" means
    /// success.
    /// </summary>
    public static class PrinterLogPesp
    {
        /// <summary>
        /// サーバURL
        /// </summary>
        public static readonly string ServerUrl = FENLEDEX.Constants.AddressSettings.Get("FENLEDEX_PRINTERLOG_PESP_URL", "https://printerlog.example/pesp");

        /// <summary>
        /// 開く処理の送信先URL
        /// </summary>
        public const string OpenUrl = "GetProhVerListSc";

        /// <summary>
        /// 閉じる処理の送信先URL
        /// </summary>
        public const string CancelUrl = "CancelSc";

        /// <summary>
        /// データ送信処理の送信先URL
        /// </summary>
        public const string SendUrl = "PutLogFileSc";

        /// <summary>
        /// HTTPヘッダ:Accept
        /// </summary>
        public const string RequestHeader_Accept = "Accept";

        /// <summary>
        /// HTTPヘッダ:Acceptの値
        /// </summary>
        public const string RequestHeader_Accept_Value = "text/plain";

        /// <summary>
        /// HTTPヘッダ:HOST
        /// </summary>
        public const string RequestHeader_Host = "HOST";

        /// <summary>
        /// HTTPヘッダ:X-Service
        /// </summary>
        public const string RequestHeader_XService = "X-Service";

        /// <summary>
        /// HTTPヘッダ:X-Serviceの値（開く処理）
        /// </summary>
        public const string RequestHeader_XService_Value_Open = "GetProhVerListSc";

        /// <summary>
        /// HTTPヘッダ:X-Serviceの値（閉じる処理）
        /// </summary>
        public const string RequestHeader_XService_Value_Cancel = "CancelSc";

        /// <summary>
        /// HTTPヘッダ:X-Serviceの値（データ送信処理）
        /// </summary>
        public const string RequestHeader_XService_Value_Send = "PutLogFileSc";

        /// <summary>
        /// HTTPヘッダ:X-FILE（閉じる処理）
        /// </summary>
        public const string RequestHeader_XFile_Cancel = "X-FILE";

        /// <summary>
        /// HTTPヘッダ:X-File（データ送信処理）
        /// </summary>
        public const string RequestHeader_XFile_Send = "X-File";

        /// <summary>
        /// HTTPヘッダ:X-FileおよびX-FILEの値（0）
        /// </summary>
        public const string RequestHeader_XFile_Value_0 = "0";

        /// <summary>
        /// HTTPヘッダ:X-Fileの値（1）
        /// </summary>
        public const string RequestHeader_XFile_Value_1 = "1";

        /// <summary>
        /// HTTPヘッダ:Cookie
        /// </summary>
        public const string RequestHeader_Cookie = "Cookie";

        /// <summary>
        /// HTTPヘッダ:Cookieの値の先頭に付加する文字列
        /// </summary>
        public const string RequestHeader_Cookie_ValuePrefix = "JSESSIONID=";

        /// <summary>
        /// HTTPヘッダ:Content-Type
        /// </summary>
        public const string ContentType = "Content-Type";

        /// <summary>
        /// HTTPヘッダ:Content-Typeの値
        /// </summary>
        public const string ContentType_Value = "application/x-www-form-urlencoded";

        /// <summary>
        /// HTTPヘッダ:Content-Length
        /// </summary>
        public const string ContentLength = "Content-Length";

        /// <summary>
        /// 送信データの先頭に付加する文字列
        /// </summary>
        public const string Content_Head = "PLI=";

        /// <summary>
        /// 送信データの末尾に付加する文字列
        /// </summary>
        public const string Content_Tail = "&TIMESTAMP=";

        /// <summary>
        /// 送信データに付加するタイムスタンプの表記
        /// </summary>
        public const string Content_TimeStampFormat = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// 受信データの処理結果フィールド名
        /// </summary>
        public const string Response_ReturnCode = "[RETURN_CODE]";

        /// <summary>
        /// 受信データの送信先URL取得フィールド名
        /// </summary>
        public const string Response_Id = "[ID]";

        /// <summary>
        /// 受信データの送信停止バージョン取得フィールド名
        /// </summary>
        public const string Response_StopVersion = "[STOP_VERSION]";

        /// <summary>
        /// 受信データのリダイレクト先URLフィールド名
        /// </summary>
        public const string Response_RedirectLocation = "Location:";

        /// <summary>
        /// 受信データのフィールド区切り文字
        /// </summary>
        public const string Response_Delimiter = "\r\n";

        /// <summary>
        /// ログサーバからの受信データの処理結果値（成功）
        /// </summary>
        public const string Respose_ReturnCode_Success = "0";
    }
}
