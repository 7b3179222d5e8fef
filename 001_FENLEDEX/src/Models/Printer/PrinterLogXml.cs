/*
 * Defines the element names, attribute names and fixed values for building a printer log XML
 * document, and holds no logic of its own. Version and OS version values come in one iOS and one
 * Android form, and the code that writes the XML must choose between them. PrinterElementNamesV300
 * translates element names found in the printer's data into the element names used in the log; a
 * name that isn't among its keys has no mapping. Being static readonly fixes only the dictionary
 * reference, so its entries can still be changed at run time.
 */
using System.Collections.Generic;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// プリンタログXMLクラス
    /// </summary>
    public static class PrinterLogXml
    {
        // タグ名
        public const string RootElement = "SelnevelICP"; // 固定値
        /// <summary>
        /// Only the attribute name is defined here; whoever writes the XML must produce the sum.
        /// </summary>
        public const string SumAttribute = "SUM"; // pagecntの計算値
        public const string VersionElement = "Version"; // 固定値
        /// <summary>
        /// Text for VersionElement; iOS and Android each get their own value, and only one belongs
        /// in a given log.
        /// </summary>
        public const string VersionValueIOS = "18100";  //  iOS:18100 , 固定値
        public const string VersionValueAndroid = "19100";  //  Andoroid:19100 , 固定値

        /// <summary>
        /// Its text is one of the two prefixes below followed by the device's OS version.
        /// </summary>
        public const string OSVersionElement = "OSVersion";
        /// <summary>
        /// The trailing space lets the OS version be appended directly, with no separator added.
        /// </summary>
        public const string OSVersionPrefixValueIOS = "iOS ";   //  ハード依存
        public const string OSVersionPrefixValueAndroid = "Android ";   //  ハード依存

        public const string DateElement = "Date";
        /// <summary>
        /// In .NET custom format the T is copied literally and K adds the time-zone part: Z for a
        /// UTC DateTime, an offset such as +09:00 for local time, and nothing when the kind is
        /// unspecified.
        /// </summary>
        public const string DateFormat = "yyyy-MM-ddTHH:mm:ssK";  // ハード依存

        public const string LocaleElement = "Locale";   //  ハード依存

        public const string IDElement = "ID";   //  ハード依存

        /// <summary>
        /// Element name; CAttribute and CValue below are the attribute name and fixed attribute
        /// value grouped with it.
        /// </summary>
        public const string EncryptedElement = "Encrypted";
        public const string CAttribute = "C";
        public const string CValue = "N"; // 固定値

        public const string ApplicationElement = "Application";    // 固定値
        /// <summary>
        /// Attribute of ApplicationElement; its value is always the fixed NameValue below.
        /// </summary>
        public const string NameAttribute = "Name"; // 固定値
        public const string NameValue = "SELPHY"; // 固定値

        /// <summary>
        /// The name begins with a letter as XML requires, and the dots in it are legal XML name
        /// characters.
        /// </summary>
        public const string Ver3_0_0Element = "V3.0.0"; // 固定値

        public const string ProgressDaysElement = "ProgressDays";
        /// <summary>
        /// Kept as a string so it can be written directly as element text.
        /// </summary>
        public const string ProgressDaysValue = "90"; // 固定値

        // プリンタ情報要素名(key:SPLでの要素名, value:プリンターログXMLの要素名)
        // 対象要素の値はプリンターログXMLにて構成する要素名で読み込んで、プリンターログXMLの要素名でキーを作成して保持する
        public static readonly Dictionary<string, string> PrinterElementNamesV300 = new Dictionary<string, string>(){
            {"model", "Model"},
            {"cnt", "Cnt"},
            {"fw-ver_ext", "FwVerExt"},
            {"fw-ver_int", "FwVerInt"},
            {"prt-cnt_total", "PrtcntTotal"},
            {"prt-cnt_src_sd", "PrtcntSrcSd" },
            {"prt-cnt_src_usbmem", "PrtcntSrcUsbmem"},
            {"prt-cnt_src_usb-pict", "PrtcntSrcUsbpict"},
            {"prt-cnt_src_wifi-pict", "PrtcntSrcWifipict"},
            {"prt-cnt_src_cpis", "PrtcntSrcCpis"},
            {"prt-cnt_src_fenledex", "PrtcntSrcFenledex"},
            {"prt-cnt_src_ipp_jpeg", "PrtcntSrcIppJpeg"},
            {"prt-cnt_src_ipp-usb_jpeg", "PrtcntSrcIppusbJpeg"},
            {"prt-cnt_src_ipp_araster", "PrtcntSrcIppAraster"},
            {"prt-cnt_src_ipp-usb_araster", "PrtcntSrcIppusbAraster"},
            {"prt-cnt_src_ipp_pwgraster", "PrtcntSrcIppPwgraster"},
            {"prt-cnt_src_ipp-usb_pwgraster", "PrtcntSrcIppusbPwgraster"},
            {"prt-cnt_src_snder-tool", "PrtcntSrcSendertool"},
            {"prt-cnt_size_post", "PrtcntSizePost"},
            {"prt-cnt_size_L", "PrtcntSizeL"},
            {"prt-cnt_size_card", "PrtcntSizeCard"},
            {"prt-cnt_card_layout_1up", "PrtcntCardLayout1up"},
            {"prt-cnt_card_layout_2up", "PrtcntCardLayout2up"},
            {"prt-cnt_card_layout_4up", "PrtCntCardLayout4up"},
            {"prt-cnt_card_layout_8up", "PrtCntCardLayout8up"},
            {"prt-cnt_card_layout_bookmark", "PrtCntCardLayoutBookmark"},
            {"prt-cnt_card_layout_id_standard", "PrtCntCardLayoutIdPasp"},
            {"prt-cnt_card_layout_id_dual", "PrtCntCardLayoutIdDual"},
            {"prt-cnt_card_layout_id_custom", "PrtCntCardLayoutIdCustom"},
            {"prt-cnt_card_layout_shuffle8", "PrtCntCardLayoutShuffle8"},
            {"prt-cnt_card_layout_shuffle20", "PrtCntCardLayoutShuffle20"},
            {"prt-cnt_card_layout_2up-fixed", "PrtCntCardLayout2upfixed"},
            {"prt-cnt_card_layout_index", "PrtCntCardLayoutIndex"},
            {"prt-cnt_card_setting_finish_ptn2", "PrtCntCardSetFinishPtn2"},
            {"prt-cnt_card_setting_finish_ptn3", "PrtCntCardSetFinishPtn3"},
            {"prt-cnt_card_setting_bordered", "PrtCntCardSetBordered"},
            {"prt-cnt_card_setting_back-col_black", "PrtCntCardSetBackcolBlack"},
            {"prt-cnt_card_setting_bright_plus", "PrtCntCardSetBrightPlus"},
            {"prt-cnt_card_setting_bright_minus", "PrtCntCardSetBrightMinus"},
            {"prt-cnt_card_setting_col-adj", "PrtCntCardSetColAdj"},
            {"prt-cnt_card_setting_filter", "PrtCntCardSetFilter"},
            {"prt-cnt_card_setting_redeye", "PrtCntCardSetRedeye"},
            {"prt-cnt_card_setting_skin", "PrtCntCardSetSkin"},
            {"prt-cnt_card_setting_date_prominent", "PrtCntCardSetDateProm"},
            {"prt-cnt_card_setting_date_subtle", "PrtCntCardSetDateSubtle"},
            {"prt-cnt_card_setting_img-no_prominent", "PrtCntCardSetImgnoProm"},
            {"prt-cnt_card_setting_img-no_subtle", "PrtCntCardSetImgnoSubtle"},
            {"prt-cnt_card_setting_reuse-guard", "PrtCntCardSetReuseOff"},
            {"prt-cnt_dpof", "PrtCntDpof"},
            {"prt-cnt_battery", "PrtCntBattery"},
            {"error-cnt_paper-end", "ErrorCntPaperend"},
            {"error-cnt_no-tray", "ErrorCntNotray"},
            {"error-cnt_tray-size-different", "ErrorCntTraysizedifferent"},
            {"error-cnt_paper-jam", "ErrorCntPaperjam"},
            {"error-cnt_abnormal-paper", "ErrorCntAbnormalpaper"},
            {"error-cnt_ink-end", "ErrorCntInkend"},
            {"error-cnt_no-ink", "ErrorCntNoink"},
            {"error-cnt_ink-size-different", "ErrorCntInksizedifferent"},
            {"error-cnt_unknown-ink", "ErrorCntUnknownink"},
            {"error-cnt_abnormal-ink", "ErrorCntAbnormalink"},
            {"error-cnt_no-tray-ink", "ErrorCntNotrayink"},
            {"error-cnt_tray-ink-size-different", "ErrorCntBothsizedifferent"},
            {"error-cnt_battery", "ErrorCntBattery"},
            {"error-cnt_command", "ErrorCntCommand"},
            {"error-cnt_decode", "ErrorCntDecode"},
            {"error-cnt_others", "ErrorCntOthers"},
            {"wifi-set-cnt_fenledex", "WifisetCntFenledex"},
            {"wifi-set-cnt_direct_no-pass", "WifisetCntDirectNopass"},
            {"wifi-set-cnt_direct_pass", "WifisetCntDirectPass"},
            {"wifi-set-cnt_infra_wps", "WifisetCntInfraWps"},
            {"wifi-set-cnt_infra_search", "WifisetCntInfraSearch"},
            {"wifi-set-cnt_infra_manual", "WifisetCntInfraManual"},
        };
    }
}
