namespace FENLEDEX.Resources.Localize {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LocalizeStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizeStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FENLEDEX.Resources.Localize.LocalizeStrings", typeof(LocalizeStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   berschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads fr alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string gl_AboutApp_Build {
            get {
                return ResourceManager.GetString("gl_AboutApp_Build", resourceCulture);
            }
        }
        
        public static string gl_AboutApp_Copyright {
            get {
                return ResourceManager.GetString("gl_AboutApp_Copyright", resourceCulture);
            }
        }
        
        public static string gl_AboutApp_LicenseInfo {
            get {
                return ResourceManager.GetString("gl_AboutApp_LicenseInfo", resourceCulture);
            }
        }
        
        public static string gl_AboutApp_LicenseInfo_Title {
            get {
                return ResourceManager.GetString("gl_AboutApp_LicenseInfo_Title", resourceCulture);
            }
        }
        
        public static string gl_AboutApp_Privacy_Policy {
            get {
                return ResourceManager.GetString("gl_AboutApp_Privacy_Policy", resourceCulture);
            }
        }
        
        public static string gl_AboutApp_Title {
            get {
                return ResourceManager.GetString("gl_AboutApp_Title", resourceCulture);
            }
        }
        
        public static string gl_AboutApp_Version {
            get {
                return ResourceManager.GetString("gl_AboutApp_Version", resourceCulture);
            }
        }
        
        public static string gl_AboutApp_Version_Title {
            get {
                return ResourceManager.GetString("gl_AboutApp_Version_Title", resourceCulture);
            }
        }
        
        public static string gl_Agree {
            get {
                return ResourceManager.GetString("gl_Agree", resourceCulture);
            }
        }
        
        public static string gl_AlbumSelect_Title {
            get {
                return ResourceManager.GetString("gl_AlbumSelect_Title", resourceCulture);
            }
        }
        
        public static string gl_App_Name {
            get {
                return ResourceManager.GetString("gl_App_Name", resourceCulture);
            }
        }
        
        public static string gl_App_Name_Short {
            get {
                return ResourceManager.GetString("gl_App_Name_Short", resourceCulture);
            }
        }
        
        public static string gl_AppSetting_Save_PrintHistory {
            get {
                return ResourceManager.GetString("gl_AppSetting_Save_PrintHistory", resourceCulture);
            }
        }
        
        public static string gl_AppSetting_Title {
            get {
                return ResourceManager.GetString("gl_AppSetting_Title", resourceCulture);
            }
        }
        
        public static string gl_Battery_Adapter {
            get {
                return ResourceManager.GetString("gl_Battery_Adapter", resourceCulture);
            }
        }
        
        public static string gl_Battery_Charging {
            get {
                return ResourceManager.GetString("gl_Battery_Charging", resourceCulture);
            }
        }
        
        public static string gl_Battery_CP_Level0 {
            get {
                return ResourceManager.GetString("gl_Battery_CP_Level0", resourceCulture);
            }
        }
        
        public static string gl_Battery_CP_Level1 {
            get {
                return ResourceManager.GetString("gl_Battery_CP_Level1", resourceCulture);
            }
        }
        
        public static string gl_Battery_CP_Level2 {
            get {
                return ResourceManager.GetString("gl_Battery_CP_Level2", resourceCulture);
            }
        }
        
        public static string gl_Battery_CP_Level3 {
            get {
                return ResourceManager.GetString("gl_Battery_CP_Level3", resourceCulture);
            }
        }
        
        public static string gl_Battery_CP_Level4 {
            get {
                return ResourceManager.GetString("gl_Battery_CP_Level4", resourceCulture);
            }
        }
        
        public static string gl_Battery_QX_Level0 {
            get {
                return ResourceManager.GetString("gl_Battery_QX_Level0", resourceCulture);
            }
        }
        
        public static string gl_Battery_QX_Level1 {
            get {
                return ResourceManager.GetString("gl_Battery_QX_Level1", resourceCulture);
            }
        }
        
        public static string gl_Battery_QX_Level2 {
            get {
                return ResourceManager.GetString("gl_Battery_QX_Level2", resourceCulture);
            }
        }
        
        public static string gl_Battery_QX_Level3 {
            get {
                return ResourceManager.GetString("gl_Battery_QX_Level3", resourceCulture);
            }
        }
        
        public static string gl_Battery_Unknown {
            get {
                return ResourceManager.GetString("gl_Battery_Unknown", resourceCulture);
            }
        }
        
        public static string gl_Cancel {
            get {
                return ResourceManager.GetString("gl_Cancel", resourceCulture);
            }
        }
        
        public static string gl_Change_Password_Description_CP2ndG {
            get {
                return ResourceManager.GetString("gl_Change_Password_Description_CP2ndG", resourceCulture);
            }
        }
        
        public static string gl_Change_Password_Description_QX10 {
            get {
                return ResourceManager.GetString("gl_Change_Password_Description_QX10", resourceCulture);
            }
        }
        
        public static string gl_Close {
            get {
                return ResourceManager.GetString("gl_Close", resourceCulture);
            }
        }
        
        public static string gl_Confirm_Reprint_Paper_C {
            get {
                return ResourceManager.GetString("gl_Confirm_Reprint_Paper_C", resourceCulture);
            }
        }
        
        public static string gl_Confirm_Reprint_Paper_C_Petit_Seal {
            get {
                return ResourceManager.GetString("gl_Confirm_Reprint_Paper_C_Petit_Seal", resourceCulture);
            }
        }
        
        public static string gl_Confirm_Reprint_Paper_C_Square {
            get {
                return ResourceManager.GetString("gl_Confirm_Reprint_Paper_C_Square", resourceCulture);
            }
        }
        
        public static string gl_Confirm_Reprint_Paper_L {
            get {
                return ResourceManager.GetString("gl_Confirm_Reprint_Paper_L", resourceCulture);
            }
        }
        
        public static string gl_Confirm_Reprint_Paper_P {
            get {
                return ResourceManager.GetString("gl_Confirm_Reprint_Paper_P", resourceCulture);
            }
        }
        
        public static string gl_Date_Format_DMY {
            get {
                return ResourceManager.GetString("gl_Date_Format_DMY", resourceCulture);
            }
        }
        
        public static string gl_Date_Format_MDY {
            get {
                return ResourceManager.GetString("gl_Date_Format_MDY", resourceCulture);
            }
        }
        
        public static string gl_Date_Format_YMD {
            get {
                return ResourceManager.GetString("gl_Date_Format_YMD", resourceCulture);
            }
        }
        
        public static string gl_Disagree {
            get {
                return ResourceManager.GetString("gl_Disagree", resourceCulture);
            }
        }
        
        public static string gl_Eula {
            get {
                return ResourceManager.GetString("gl_Eula", resourceCulture);
            }
        }
        
        public static string gl_Extended_Survey_Title {
            get {
                return ResourceManager.GetString("gl_Extended_Survey_Title", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Changes {
            get {
                return ResourceManager.GetString("gl_Firmup_Changes", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Connect_Printer {
            get {
                return ResourceManager.GetString("gl_Firmup_Connect_Printer", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Current_Version {
            get {
                return ResourceManager.GetString("gl_Firmup_Current_Version", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Download {
            get {
                return ResourceManager.GetString("gl_Firmup_Download", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Download_Completed_Description {
            get {
                return ResourceManager.GetString("gl_Firmup_Download_Completed_Description", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Download_Completed_Title {
            get {
                return ResourceManager.GetString("gl_Firmup_Download_Completed_Title", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Download_Description {
            get {
                return ResourceManager.GetString("gl_Firmup_Download_Description", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Download_Title {
            get {
                return ResourceManager.GetString("gl_Firmup_Download_Title", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Latest_File_Size {
            get {
                return ResourceManager.GetString("gl_Firmup_Latest_File_Size", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Latest_Version {
            get {
                return ResourceManager.GetString("gl_Firmup_Latest_Version", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Latest_Version_CP1500 {
            get {
                return ResourceManager.GetString("gl_Firmup_Latest_Version_CP1500", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Latest_Version_QX10 {
            get {
                return ResourceManager.GetString("gl_Firmup_Latest_Version_QX10", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Transfer_Completed_Description {
            get {
                return ResourceManager.GetString("gl_Firmup_Transfer_Completed_Description", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Transfer_Completed_Description_CP2ndG {
            get {
                return ResourceManager.GetString("gl_Firmup_Transfer_Completed_Description_CP2ndG", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Transfer_Completed_Description_QX10 {
            get {
                return ResourceManager.GetString("gl_Firmup_Transfer_Completed_Description_QX10", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Transfer_Completed_Title {
            get {
                return ResourceManager.GetString("gl_Firmup_Transfer_Completed_Title", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Transfer_Description {
            get {
                return ResourceManager.GetString("gl_Firmup_Transfer_Description", resourceCulture);
            }
        }
        
        public static string gl_Firmup_Transfer_Title {
            get {
                return ResourceManager.GetString("gl_Firmup_Transfer_Title", resourceCulture);
            }
        }
        
        public static string gl_Home_Title {
            get {
                return ResourceManager.GetString("gl_Home_Title", resourceCulture);
            }
        }
        
        public static string gl_IdPhotSize_25x30mm {
            get {
                return ResourceManager.GetString("gl_IdPhotSize_25x30mm", resourceCulture);
            }
        }
        
        public static string gl_IdPhotSize_25x35mm {
            get {
                return ResourceManager.GetString("gl_IdPhotSize_25x35mm", resourceCulture);
            }
        }
        
        public static string gl_IdPhotSize_2x2in {
            get {
                return ResourceManager.GetString("gl_IdPhotSize_2x2in", resourceCulture);
            }
        }
        
        public static string gl_IdPhotSize_30x40mm {
            get {
                return ResourceManager.GetString("gl_IdPhotSize_30x40mm", resourceCulture);
            }
        }
        
        public static string gl_IdPhotSize_35x45mm_Passport {
            get {
                return ResourceManager.GetString("gl_IdPhotSize_35x45mm_Passport", resourceCulture);
            }
        }
        
        public static string gl_IdPhotSize_40x50mm {
            get {
                return ResourceManager.GetString("gl_IdPhotSize_40x50mm", resourceCulture);
            }
        }
        
        public static string gl_IdPhotSize_Title {
            get {
                return ResourceManager.GetString("gl_IdPhotSize_Title", resourceCulture);
            }
        }
        
        public static string gl_Intent_AddToSiri_Command_OpenCP1500Manual {
            get {
                return ResourceManager.GetString("gl_Intent_AddToSiri_Command_OpenCP1500Manual", resourceCulture);
            }
        }
        
        public static string gl_Intent_PrintPhotos_Suggestion_Photo {
            get {
                return ResourceManager.GetString("gl_Intent_PrintPhotos_Suggestion_Photo", resourceCulture);
            }
        }
        
        public static string gl_Introduction_Desctipton_1 {
            get {
                return ResourceManager.GetString("gl_Introduction_Desctipton_1", resourceCulture);
            }
        }
        
        public static string gl_Introduction_Desctipton_2 {
            get {
                return ResourceManager.GetString("gl_Introduction_Desctipton_2", resourceCulture);
            }
        }
        
        public static string gl_Introduction_Desctipton_3 {
            get {
                return ResourceManager.GetString("gl_Introduction_Desctipton_3", resourceCulture);
            }
        }
        
        public static string gl_Introduction_Skip {
            get {
                return ResourceManager.GetString("gl_Introduction_Skip", resourceCulture);
            }
        }
        
        public static string gl_Introduction_Start_Layout {
            get {
                return ResourceManager.GetString("gl_Introduction_Start_Layout", resourceCulture);
            }
        }
        
        public static string gl_Layout_Bookmark {
            get {
                return ResourceManager.GetString("gl_Layout_Bookmark", resourceCulture);
            }
        }
        
        public static string gl_Layout_Combination {
            get {
                return ResourceManager.GetString("gl_Layout_Combination", resourceCulture);
            }
        }
        
        public static string gl_Layout_IdPhoto {
            get {
                return ResourceManager.GetString("gl_Layout_IdPhoto", resourceCulture);
            }
        }
        
        public static string gl_Layout_Nup {
            get {
                return ResourceManager.GetString("gl_Layout_Nup", resourceCulture);
            }
        }
        
        public static string gl_Layout_Seal {
            get {
                return ResourceManager.GetString("gl_Layout_Seal", resourceCulture);
            }
        }
        
        public static string gl_Layout_Shuffle {
            get {
                return ResourceManager.GetString("gl_Layout_Shuffle", resourceCulture);
            }
        }
        
        public static string gl_Layout_Single {
            get {
                return ResourceManager.GetString("gl_Layout_Single", resourceCulture);
            }
        }
        
        public static string gl_Layout_SquareNup {
            get {
                return ResourceManager.GetString("gl_Layout_SquareNup", resourceCulture);
            }
        }
        
        public static string gl_Layout_SquareSingle {
            get {
                return ResourceManager.GetString("gl_Layout_SquareSingle", resourceCulture);
            }
        }
        
        public static string gl_LayoutDescription_Bookmark {
            get {
                return ResourceManager.GetString("gl_LayoutDescription_Bookmark", resourceCulture);
            }
        }
        
        public static string gl_LayoutDescription_Combination {
            get {
                return ResourceManager.GetString("gl_LayoutDescription_Combination", resourceCulture);
            }
        }
        
        public static string gl_LayoutDescription_IdPhoto {
            get {
                return ResourceManager.GetString("gl_LayoutDescription_IdPhoto", resourceCulture);
            }
        }
        
        public static string gl_LayoutDescription_Nup {
            get {
                return ResourceManager.GetString("gl_LayoutDescription_Nup", resourceCulture);
            }
        }
        
        public static string gl_LayoutDescription_Seal {
            get {
                return ResourceManager.GetString("gl_LayoutDescription_Seal", resourceCulture);
            }
        }
        
        public static string gl_LayoutDescription_Shuffle {
            get {
                return ResourceManager.GetString("gl_LayoutDescription_Shuffle", resourceCulture);
            }
        }
        
        public static string gl_LayoutDescription_Single {
            get {
                return ResourceManager.GetString("gl_LayoutDescription_Single", resourceCulture);
            }
        }
        
        public static string gl_LayoutDescription_SquareNup {
            get {
                return ResourceManager.GetString("gl_LayoutDescription_SquareNup", resourceCulture);
            }
        }
        
        public static string gl_LayoutDescription_SquareSingle {
            get {
                return ResourceManager.GetString("gl_LayoutDescription_SquareSingle", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Ink {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Ink", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Ink_Step1 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Ink_Step1", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Ink_Step2 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Ink_Step2", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Ink_Step3 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Ink_Step3", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Ink_Step4 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Ink_Step4", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Ink_Step5 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Ink_Step5", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Ink_Title {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Ink_Title", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Paper {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Paper", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Paper_Step1 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Paper_Step1", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Paper_Step2 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Paper_Step2", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Paper_Step3 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Paper_Step3", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Paper_Step4 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Paper_Step4", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Paper_Step5 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Paper_Step5", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_Paper_Title {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_Paper_Title", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_RegisterOtherSP {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_RegisterOtherSP", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_RegisterOtherSP_Step1 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_RegisterOtherSP_Step1", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_RegisterOtherSP_Step2 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_RegisterOtherSP_Step2", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_RegisterOtherSP_Step3 {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_RegisterOtherSP_Step3", resourceCulture);
            }
        }
        
        public static string gl_Manual_CP1500_RegisterOtherSP_Title {
            get {
                return ResourceManager.GetString("gl_Manual_CP1500_RegisterOtherSP_Title", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Charge {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Charge", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Charge_Step1 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Charge_Step1", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Charge_Step2 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Charge_Step2", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Charge_Title {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Charge_Title", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Ink {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Ink", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Ink_Step1 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Ink_Step1", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Ink_Step2 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Ink_Step2", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Ink_Step3 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Ink_Step3", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Ink_Step4 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Ink_Step4", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Ink_Title {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Ink_Title", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Paper {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Paper", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Paper_Step1 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Paper_Step1", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Paper_Step2 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Paper_Step2", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Paper_Step3 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Paper_Step3", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Paper_Title {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Paper_Title", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Print {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Print", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Print_Step1 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Print_Step1", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Print_Step2 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Print_Step2", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Print_Step3 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Print_Step3", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Print_Step4 {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Print_Step4", resourceCulture);
            }
        }
        
        public static string gl_Manual_QX10_Print_Title {
            get {
                return ResourceManager.GetString("gl_Manual_QX10_Print_Title", resourceCulture);
            }
        }
        
        public static string gl_Manual_Web_Manual {
            get {
                return ResourceManager.GetString("gl_Manual_Web_Manual", resourceCulture);
            }
        }
        
        public static string gl_Menu_AboutApp {
            get {
                return ResourceManager.GetString("gl_Menu_AboutApp", resourceCulture);
            }
        }
        
        public static string gl_Menu_AppSetting {
            get {
                return ResourceManager.GetString("gl_Menu_AppSetting", resourceCulture);
            }
        }
        
        public static string gl_Menu_Battery_Infomation {
            get {
                return ResourceManager.GetString("gl_Menu_Battery_Infomation", resourceCulture);
            }
        }
        
        public static string gl_Menu_Selnevel_ID {
            get {
                return ResourceManager.GetString("gl_Menu_Selnevel_ID", resourceCulture);
            }
        }
        
        public static string gl_Menu_Change_Password {
            get {
                return ResourceManager.GetString("gl_Menu_Change_Password", resourceCulture);
            }
        }
        
        public static string gl_Menu_Extended_Survey {
            get {
                return ResourceManager.GetString("gl_Menu_Extended_Survey", resourceCulture);
            }
        }
        
        public static string gl_Menu_Extended_Survey_Title {
            get {
                return ResourceManager.GetString("gl_Menu_Extended_Survey_Title", resourceCulture);
            }
        }
        
        public static string gl_Menu_Firmup {
            get {
                return ResourceManager.GetString("gl_Menu_Firmup", resourceCulture);
            }
        }
        
        public static string gl_Menu_Firmup_Title {
            get {
                return ResourceManager.GetString("gl_Menu_Firmup_Title", resourceCulture);
            }
        }
        
        public static string gl_Menu_PrintHistory {
            get {
                return ResourceManager.GetString("gl_Menu_PrintHistory", resourceCulture);
            }
        }
        
        public static string gl_Menu_Show_Introduction {
            get {
                return ResourceManager.GetString("gl_Menu_Show_Introduction", resourceCulture);
            }
        }
        
        public static string gl_Menu_Show_Printer_Manual {
            get {
                return ResourceManager.GetString("gl_Menu_Show_Printer_Manual", resourceCulture);
            }
        }
        
        public static string gl_Menu_Show_Tips {
            get {
                return ResourceManager.GetString("gl_Menu_Show_Tips", resourceCulture);
            }
        }
        
        public static string gl_Menu_Title {
            get {
                return ResourceManager.GetString("gl_Menu_Title", resourceCulture);
            }
        }
        
        public static string gl_Menu_WebService_Logout {
            get {
                return ResourceManager.GetString("gl_Menu_WebService_Logout", resourceCulture);
            }
        }
        
        public static string gl_New_Password_Confirm_PH {
            get {
                return ResourceManager.GetString("gl_New_Password_Confirm_PH", resourceCulture);
            }
        }
        
        public static string gl_New_Password_PH {
            get {
                return ResourceManager.GetString("gl_New_Password_PH", resourceCulture);
            }
        }
        
        public static string gl_Next {
            get {
                return ResourceManager.GetString("gl_Next", resourceCulture);
            }
        }
        
        public static string gl_No {
            get {
                return ResourceManager.GetString("gl_No", resourceCulture);
            }
        }
        
        public static string gl_Notification_Channel {
            get {
                return ResourceManager.GetString("gl_Notification_Channel", resourceCulture);
            }
        }
        
        public static string gl_OK {
            get {
                return ResourceManager.GetString("gl_OK", resourceCulture);
            }
        }
        
        public static string gl_OS_AppSetting {
            get {
                return ResourceManager.GetString("gl_OS_AppSetting", resourceCulture);
            }
        }
        
        public static string gl_PaperSettings_Description {
            get {
                return ResourceManager.GetString("gl_PaperSettings_Description", resourceCulture);
            }
        }
        
        public static string gl_PaperSettings_Title {
            get {
                return ResourceManager.GetString("gl_PaperSettings_Title", resourceCulture);
            }
        }
        
        public static string gl_PaperSize_C {
            get {
                return ResourceManager.GetString("gl_PaperSize_C", resourceCulture);
            }
        }
        
        public static string gl_PaperSize_L {
            get {
                return ResourceManager.GetString("gl_PaperSize_L", resourceCulture);
            }
        }
        
        public static string gl_PaperSize_P {
            get {
                return ResourceManager.GetString("gl_PaperSize_P", resourceCulture);
            }
        }
        
        public static string gl_PhotoAdjust_Image_Contrast {
            get {
                return ResourceManager.GetString("gl_PhotoAdjust_Image_Contrast", resourceCulture);
            }
        }
        
        public static string gl_PhotoAdjust_Image_Luminanse {
            get {
                return ResourceManager.GetString("gl_PhotoAdjust_Image_Luminanse", resourceCulture);
            }
        }
        
        public static string gl_PhotoAdjust_Image_Reset {
            get {
                return ResourceManager.GetString("gl_PhotoAdjust_Image_Reset", resourceCulture);
            }
        }
        
        public static string gl_PhotoAdjust_Image_Saturation {
            get {
                return ResourceManager.GetString("gl_PhotoAdjust_Image_Saturation", resourceCulture);
            }
        }
        
        public static string gl_PhotoAdjust_Title {
            get {
                return ResourceManager.GetString("gl_PhotoAdjust_Title", resourceCulture);
            }
        }
        
        public static string gl_PhotoLocation_Instagram {
            get {
                return ResourceManager.GetString("gl_PhotoLocation_Instagram", resourceCulture);
            }
        }
        
        public static string gl_PhotoLocation_Local {
            get {
                return ResourceManager.GetString("gl_PhotoLocation_Local", resourceCulture);
            }
        }
        
        public static string gl_PhotoLocation_Local_Header {
            get {
                return ResourceManager.GetString("gl_PhotoLocation_Local_Header", resourceCulture);
            }
        }
        
        public static string gl_PhotoLocation_Title {
            get {
                return ResourceManager.GetString("gl_PhotoLocation_Title", resourceCulture);
            }
        }
        
        public static string gl_PhotoLocation_Use_WebService {
            get {
                return ResourceManager.GetString("gl_PhotoLocation_Use_WebService", resourceCulture);
            }
        }
        
        public static string gl_PhotoLocation_WebService_Header {
            get {
                return ResourceManager.GetString("gl_PhotoLocation_WebService_Header", resourceCulture);
            }
        }
        
        public static string gl_Preview_All_Page_Setting_Changed {
            get {
                return ResourceManager.GetString("gl_Preview_All_Page_Setting_Changed", resourceCulture);
            }
        }
        
        public static string gl_Preview_Over_Max_Print_Page {
            get {
                return ResourceManager.GetString("gl_Preview_Over_Max_Print_Page", resourceCulture);
            }
        }
        
        public static string gl_Preview_Page_Number {
            get {
                return ResourceManager.GetString("gl_Preview_Page_Number", resourceCulture);
            }
        }
        
        public static string gl_Preview_Paper_Type {
            get {
                return ResourceManager.GetString("gl_Preview_Paper_Type", resourceCulture);
            }
        }
        
        public static string gl_Preview_Paper_Type_And_Print_Finish {
            get {
                return ResourceManager.GetString("gl_Preview_Paper_Type_And_Print_Finish", resourceCulture);
            }
        }
        
        public static string gl_Preview_Photo_Size {
            get {
                return ResourceManager.GetString("gl_Preview_Photo_Size", resourceCulture);
            }
        }
        
        public static string gl_Preview_Print {
            get {
                return ResourceManager.GetString("gl_Preview_Print", resourceCulture);
            }
        }
        
        public static string gl_Preview_Print_Previw {
            get {
                return ResourceManager.GetString("gl_Preview_Print_Previw", resourceCulture);
            }
        }
        
        public static string gl_Preview_Select_Photos {
            get {
                return ResourceManager.GetString("gl_Preview_Select_Photos", resourceCulture);
            }
        }
        
        public static string gl_Preview_Share_Description {
            get {
                return ResourceManager.GetString("gl_Preview_Share_Description", resourceCulture);
            }
        }
        
        public static string gl_Preview_Share_OpenIn {
            get {
                return ResourceManager.GetString("gl_Preview_Share_OpenIn", resourceCulture);
            }
        }
        
        public static string gl_Preview_Share_SaveImage {
            get {
                return ResourceManager.GetString("gl_Preview_Share_SaveImage", resourceCulture);
            }
        }
        
        public static string gl_Preview_Share_Title {
            get {
                return ResourceManager.GetString("gl_Preview_Share_Title", resourceCulture);
            }
        }
        
        public static string gl_Preview_Title {
            get {
                return ResourceManager.GetString("gl_Preview_Title", resourceCulture);
            }
        }
        
        public static string gl_Printer_CP {
            get {
                return ResourceManager.GetString("gl_Printer_CP", resourceCulture);
            }
        }
        
        public static string gl_Printer_CP_Description {
            get {
                return ResourceManager.GetString("gl_Printer_CP_Description", resourceCulture);
            }
        }
        
        public static string gl_Printer_CP1500 {
            get {
                return ResourceManager.GetString("gl_Printer_CP1500", resourceCulture);
            }
        }
        
        public static string gl_Printer_Manual_Title {
            get {
                return ResourceManager.GetString("gl_Printer_Manual_Title", resourceCulture);
            }
        }
        
        public static string gl_Printer_New_CP1500 {
            get {
                return ResourceManager.GetString("gl_Printer_New_CP1500", resourceCulture);
            }
        }
        
        public static string gl_Printer_New_QX10 {
            get {
                return ResourceManager.GetString("gl_Printer_New_QX10", resourceCulture);
            }
        }
        
        public static string gl_Printer_QX10 {
            get {
                return ResourceManager.GetString("gl_Printer_QX10", resourceCulture);
            }
        }
        
        public static string gl_Printer_Registration_Date {
            get {
                return ResourceManager.GetString("gl_Printer_Registration_Date", resourceCulture);
            }
        }
        
        public static string gl_Printer_Select_Printer {
            get {
                return ResourceManager.GetString("gl_Printer_Select_Printer", resourceCulture);
            }
        }
        
        public static string gl_Printer_Title {
            get {
                return ResourceManager.GetString("gl_Printer_Title", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_No_History {
            get {
                return ResourceManager.GetString("gl_PrintHistory_No_History", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_Print {
            get {
                return ResourceManager.GetString("gl_PrintHistory_Print", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_Print_Preview {
            get {
                return ResourceManager.GetString("gl_PrintHistory_Print_Preview", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_SelectItem {
            get {
                return ResourceManager.GetString("gl_PrintHistory_SelectItem", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_SelectItem_Count {
            get {
                return ResourceManager.GetString("gl_PrintHistory_SelectItem_Count", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_SelectItem_Delete {
            get {
                return ResourceManager.GetString("gl_PrintHistory_SelectItem_Delete", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_SelectItem_DeselectAll {
            get {
                return ResourceManager.GetString("gl_PrintHistory_SelectItem_DeselectAll", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_SelectItem_SelectAll {
            get {
                return ResourceManager.GetString("gl_PrintHistory_SelectItem_SelectAll", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_SelectItem_Title {
            get {
                return ResourceManager.GetString("gl_PrintHistory_SelectItem_Title", resourceCulture);
            }
        }
        
        public static string gl_PrintHistory_Title {
            get {
                return ResourceManager.GetString("gl_PrintHistory_Title", resourceCulture);
            }
        }
        
        public static string gl_PrintProgress_Print {
            get {
                return ResourceManager.GetString("gl_PrintProgress_Print", resourceCulture);
            }
        }
        
        public static string gl_QR_Description_CP2ndG {
            get {
                return ResourceManager.GetString("gl_QR_Description_CP2ndG", resourceCulture);
            }
        }
        
        public static string gl_QR_Description_QX10 {
            get {
                return ResourceManager.GetString("gl_QR_Description_QX10", resourceCulture);
            }
        }
        
        public static string gl_QR_Device_Setting_Android {
            get {
                return ResourceManager.GetString("gl_QR_Device_Setting_Android", resourceCulture);
            }
        }
        
        public static string gl_QR_Device_Setting_Android12 {
            get {
                return ResourceManager.GetString("gl_QR_Device_Setting_Android12", resourceCulture);
            }
        }
        
        public static string gl_QR_Device_Setting_iOS {
            get {
                return ResourceManager.GetString("gl_QR_Device_Setting_iOS", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Input_ID_CP2ndG {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Input_ID_CP2ndG", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Input_ID_PH_CP2ndG {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Input_ID_PH_CP2ndG", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Input_ID_PH_QX10 {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Input_ID_PH_QX10", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Input_ID_QX10 {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Input_ID_QX10", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Input_Password {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Input_Password", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Input_SecurityType {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Input_SecurityType", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Input_SecurityType_WPA2 {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Input_SecurityType_WPA2", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Input_SecurityType_WPA3 {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Input_SecurityType_WPA3", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Password_PH {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Password_PH", resourceCulture);
            }
        }
        
        public static string gl_QR_Manual_Register {
            get {
                return ResourceManager.GetString("gl_QR_Manual_Register", resourceCulture);
            }
        }
        
        public static string gl_QR_Read_Not_Available_StageManager {
            get {
                return ResourceManager.GetString("gl_QR_Read_Not_Available_StageManager", resourceCulture);
            }
        }
        
        public static string gl_QR_Title {
            get {
                return ResourceManager.GetString("gl_QR_Title", resourceCulture);
            }
        }
        
        public static string gl_QuickStart_CP1500_QR_Content {
            get {
                return ResourceManager.GetString("gl_QuickStart_CP1500_QR_Content", resourceCulture);
            }
        }
        
        public static string gl_QuickStart_CP1500_QR_Title {
            get {
                return ResourceManager.GetString("gl_QuickStart_CP1500_QR_Title", resourceCulture);
            }
        }
        
        public static string gl_QuickStart_QX10_Ink_Title {
            get {
                return ResourceManager.GetString("gl_QuickStart_QX10_Ink_Title", resourceCulture);
            }
        }
        
        public static string gl_QuickStart_QX10_Paper_Title {
            get {
                return ResourceManager.GetString("gl_QuickStart_QX10_Paper_Title", resourceCulture);
            }
        }
        
        public static string gl_QuickStart_QX10_Power_Title {
            get {
                return ResourceManager.GetString("gl_QuickStart_QX10_Power_Title", resourceCulture);
            }
        }
        
        public static string gl_QuickStart_QX10_QR_Step1 {
            get {
                return ResourceManager.GetString("gl_QuickStart_QX10_QR_Step1", resourceCulture);
            }
        }
        
        public static string gl_QuickStart_QX10_QR_Title {
            get {
                return ResourceManager.GetString("gl_QuickStart_QX10_QR_Title", resourceCulture);
            }
        }
        
        public static string gl_SelectPhoto_Count {
            get {
                return ResourceManager.GetString("gl_SelectPhoto_Count", resourceCulture);
            }
        }
        
        public static string gl_SelectPhoto_DeselectAll {
            get {
                return ResourceManager.GetString("gl_SelectPhoto_DeselectAll", resourceCulture);
            }
        }
        
        public static string gl_SelectPhoto_Image_Size {
            get {
                return ResourceManager.GetString("gl_SelectPhoto_Image_Size", resourceCulture);
            }
        }
        
        public static string gl_SelectPhoto_No_Image {
            get {
                return ResourceManager.GetString("gl_SelectPhoto_No_Image", resourceCulture);
            }
        }
        
        public static string gl_SelectPhoto_SortOrder_New {
            get {
                return ResourceManager.GetString("gl_SelectPhoto_SortOrder_New", resourceCulture);
            }
        }
        
        public static string gl_SelectPhoto_SortOrder_Old {
            get {
                return ResourceManager.GetString("gl_SelectPhoto_SortOrder_Old", resourceCulture);
            }
        }
        
        public static string gl_SelectPhoto_Title {
            get {
                return ResourceManager.GetString("gl_SelectPhoto_Title", resourceCulture);
            }
        }
        
        public static string gl_Setting_AutoCorrection {
            get {
                return ResourceManager.GetString("gl_Setting_AutoCorrection", resourceCulture);
            }
        }
        
        public static string gl_Setting_AutoCorrection_Off {
            get {
                return ResourceManager.GetString("gl_Setting_AutoCorrection_Off", resourceCulture);
            }
        }
        
        public static string gl_Setting_AutoCorrection_On {
            get {
                return ResourceManager.GetString("gl_Setting_AutoCorrection_On", resourceCulture);
            }
        }
        
        public static string gl_Setting_Background {
            get {
                return ResourceManager.GetString("gl_Setting_Background", resourceCulture);
            }
        }
        
        public static string gl_Setting_Background_Black {
            get {
                return ResourceManager.GetString("gl_Setting_Background_Black", resourceCulture);
            }
        }
        
        public static string gl_Setting_Background_White {
            get {
                return ResourceManager.GetString("gl_Setting_Background_White", resourceCulture);
            }
        }
        
        public static string gl_Setting_Border {
            get {
                return ResourceManager.GetString("gl_Setting_Border", resourceCulture);
            }
        }
        
        public static string gl_Setting_Border_Off {
            get {
                return ResourceManager.GetString("gl_Setting_Border_Off", resourceCulture);
            }
        }
        
        public static string gl_Setting_Border_On {
            get {
                return ResourceManager.GetString("gl_Setting_Border_On", resourceCulture);
            }
        }
        
        public static string gl_Setting_Border_Width {
            get {
                return ResourceManager.GetString("gl_Setting_Border_Width", resourceCulture);
            }
        }
        
        public static string gl_Setting_Border_Width_Narrow {
            get {
                return ResourceManager.GetString("gl_Setting_Border_Width_Narrow", resourceCulture);
            }
        }
        
        public static string gl_Setting_Border_Width_Normal {
            get {
                return ResourceManager.GetString("gl_Setting_Border_Width_Normal", resourceCulture);
            }
        }
        
        public static string gl_Setting_Border_Width_Wide {
            get {
                return ResourceManager.GetString("gl_Setting_Border_Width_Wide", resourceCulture);
            }
        }
        
        public static string gl_Setting_Corner {
            get {
                return ResourceManager.GetString("gl_Setting_Corner", resourceCulture);
            }
        }
        
        public static string gl_Setting_Date {
            get {
                return ResourceManager.GetString("gl_Setting_Date", resourceCulture);
            }
        }
        
        public static string gl_Setting_Date_None {
            get {
                return ResourceManager.GetString("gl_Setting_Date_None", resourceCulture);
            }
        }
        
        public static string gl_Setting_Date_Nothing {
            get {
                return ResourceManager.GetString("gl_Setting_Date_Nothing", resourceCulture);
            }
        }
        
        public static string gl_Setting_Delete_Page {
            get {
                return ResourceManager.GetString("gl_Setting_Delete_Page", resourceCulture);
            }
        }
        
        public static string gl_Setting_Division_Number {
            get {
                return ResourceManager.GetString("gl_Setting_Division_Number", resourceCulture);
            }
        }
        
        public static string gl_Setting_Dot {
            get {
                return ResourceManager.GetString("gl_Setting_Dot", resourceCulture);
            }
        }
        
        public static string gl_Setting_Dot_Off {
            get {
                return ResourceManager.GetString("gl_Setting_Dot_Off", resourceCulture);
            }
        }
        
        public static string gl_Setting_Dot_On {
            get {
                return ResourceManager.GetString("gl_Setting_Dot_On", resourceCulture);
            }
        }
        
        public static string gl_Setting_Filter {
            get {
                return ResourceManager.GetString("gl_Setting_Filter", resourceCulture);
            }
        }
        
        public static string gl_Setting_Frame {
            get {
                return ResourceManager.GetString("gl_Setting_Frame", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout {
            get {
                return ResourceManager.GetString("gl_Setting_Layout", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Bookmark_Bottom {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Bookmark_Bottom", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Bookmark_Top {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Bookmark_Top", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Combination_4x3 {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Combination_4x3", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Combination_4x4 {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Combination_4x4", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Nup_2up {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Nup_2up", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Nup_4up {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Nup_4up", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Nup_8up {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Nup_8up", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Seal_Petit {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Seal_Petit", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Seal_Square {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Seal_Square", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Shuffle_20 {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Shuffle_20", resourceCulture);
            }
        }
        
        public static string gl_Setting_Layout_Shuffle_8 {
            get {
                return ResourceManager.GetString("gl_Setting_Layout_Shuffle_8", resourceCulture);
            }
        }
        
        public static string gl_Setting_Max_Images_Number {
            get {
                return ResourceManager.GetString("gl_Setting_Max_Images_Number", resourceCulture);
            }
        }
        
        public static string gl_Setting_Orientation {
            get {
                return ResourceManager.GetString("gl_Setting_Orientation", resourceCulture);
            }
        }
        
        public static string gl_Setting_Orientation_Landscape {
            get {
                return ResourceManager.GetString("gl_Setting_Orientation_Landscape", resourceCulture);
            }
        }
        
        public static string gl_Setting_Orientation_Portrait {
            get {
                return ResourceManager.GetString("gl_Setting_Orientation_Portrait", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Color_Color {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Color_Color", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Color_None {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Color_None", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Color_White {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Color_White", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Flower {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Flower", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Footprints {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Footprints", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Heart {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Heart", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Heart_Rotate {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Heart_Rotate", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Intensive_Line {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Intensive_Line", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Normal {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Normal", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Snow {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Snow", resourceCulture);
            }
        }
        
        public static string gl_Setting_Overcoat_Star {
            get {
                return ResourceManager.GetString("gl_Setting_Overcoat_Star", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paint {
            get {
                return ResourceManager.GetString("gl_Setting_Paint", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paint_BluaPen {
            get {
                return ResourceManager.GetString("gl_Setting_Paint_BluaPen", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paint_Bring_To_Back {
            get {
                return ResourceManager.GetString("gl_Setting_Paint_Bring_To_Back", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paint_Bring_To_Front {
            get {
                return ResourceManager.GetString("gl_Setting_Paint_Bring_To_Front", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paint_Clear {
            get {
                return ResourceManager.GetString("gl_Setting_Paint_Clear", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paint_Eraser {
            get {
                return ResourceManager.GetString("gl_Setting_Paint_Eraser", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paint_Pen {
            get {
                return ResourceManager.GetString("gl_Setting_Paint_Pen", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paper {
            get {
                return ResourceManager.GetString("gl_Setting_Paper", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paper_C {
            get {
                return ResourceManager.GetString("gl_Setting_Paper_C", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paper_L {
            get {
                return ResourceManager.GetString("gl_Setting_Paper_L", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paper_P {
            get {
                return ResourceManager.GetString("gl_Setting_Paper_P", resourceCulture);
            }
        }
        
        public static string gl_Setting_Paper_Setting {
            get {
                return ResourceManager.GetString("gl_Setting_Paper_Setting", resourceCulture);
            }
        }
        
        public static string gl_Setting_Photo_Size {
            get {
                return ResourceManager.GetString("gl_Setting_Photo_Size", resourceCulture);
            }
        }
        
        public static string gl_Setting_Print_Finish {
            get {
                return ResourceManager.GetString("gl_Setting_Print_Finish", resourceCulture);
            }
        }
        
        public static string gl_Setting_Print_Finish_Gloss_100 {
            get {
                return ResourceManager.GetString("gl_Setting_Print_Finish_Gloss_100", resourceCulture);
            }
        }
        
        public static string gl_Setting_Print_Finish_Gloss_20 {
            get {
                return ResourceManager.GetString("gl_Setting_Print_Finish_Gloss_20", resourceCulture);
            }
        }
        
        public static string gl_Setting_Print_Finish_Gloss_50 {
            get {
                return ResourceManager.GetString("gl_Setting_Print_Finish_Gloss_50", resourceCulture);
            }
        }
        
        public static string gl_Setting_QRCode {
            get {
                return ResourceManager.GetString("gl_Setting_QRCode", resourceCulture);
            }
        }
        
        public static string gl_Setting_QRCode_Edit_URL {
            get {
                return ResourceManager.GetString("gl_Setting_QRCode_Edit_URL", resourceCulture);
            }
        }
        
        public static string gl_Setting_QRCode_Edit_URL_Enter_Here {
            get {
                return ResourceManager.GetString("gl_Setting_QRCode_Edit_URL_Enter_Here", resourceCulture);
            }
        }
        
        public static string gl_Setting_QRCode_Edit_URL_Open_Web_Browser {
            get {
                return ResourceManager.GetString("gl_Setting_QRCode_Edit_URL_Open_Web_Browser", resourceCulture);
            }
        }
        
        public static string gl_Setting_QRCode_Size {
            get {
                return ResourceManager.GetString("gl_Setting_QRCode_Size", resourceCulture);
            }
        }
        
        public static string gl_Setting_QRCode_Size_L {
            get {
                return ResourceManager.GetString("gl_Setting_QRCode_Size_L", resourceCulture);
            }
        }
        
        public static string gl_Setting_QRCode_Size_M {
            get {
                return ResourceManager.GetString("gl_Setting_QRCode_Size_M", resourceCulture);
            }
        }
        
        public static string gl_Setting_QRCode_Size_S {
            get {
                return ResourceManager.GetString("gl_Setting_QRCode_Size_S", resourceCulture);
            }
        }
        
        public static string gl_Setting_QRCode_Size_XL {
            get {
                return ResourceManager.GetString("gl_Setting_QRCode_Size_XL", resourceCulture);
            }
        }
        
        public static string gl_Setting_Select_Photo_Adjust {
            get {
                return ResourceManager.GetString("gl_Setting_Select_Photo_Adjust", resourceCulture);
            }
        }
        
        public static string gl_Setting_Select_Photo_Change {
            get {
                return ResourceManager.GetString("gl_Setting_Select_Photo_Change", resourceCulture);
            }
        }
        
        public static string gl_Setting_Select_Photo_Triming {
            get {
                return ResourceManager.GetString("gl_Setting_Select_Photo_Triming", resourceCulture);
            }
        }
        
        public static string gl_Setting_Select_Stamp_Bring_To_Back {
            get {
                return ResourceManager.GetString("gl_Setting_Select_Stamp_Bring_To_Back", resourceCulture);
            }
        }
        
        public static string gl_Setting_Select_Stamp_Bring_To_Front {
            get {
                return ResourceManager.GetString("gl_Setting_Select_Stamp_Bring_To_Front", resourceCulture);
            }
        }
        
        public static string gl_Setting_Select_Text_Bring_To_Back {
            get {
                return ResourceManager.GetString("gl_Setting_Select_Text_Bring_To_Back", resourceCulture);
            }
        }
        
        public static string gl_Setting_Select_Text_Bring_To_Front {
            get {
                return ResourceManager.GetString("gl_Setting_Select_Text_Bring_To_Front", resourceCulture);
            }
        }
        
        public static string gl_Setting_Select_Text_Edit {
            get {
                return ResourceManager.GetString("gl_Setting_Select_Text_Edit", resourceCulture);
            }
        }
        
        public static string gl_Setting_Stamp {
            get {
                return ResourceManager.GetString("gl_Setting_Stamp", resourceCulture);
            }
        }
        
        public static string gl_Setting_Tab {
            get {
                return ResourceManager.GetString("gl_Setting_Tab", resourceCulture);
            }
        }
        
        public static string gl_Setting_Tab_Bottom {
            get {
                return ResourceManager.GetString("gl_Setting_Tab_Bottom", resourceCulture);
            }
        }
        
        public static string gl_Setting_Tab_Left {
            get {
                return ResourceManager.GetString("gl_Setting_Tab_Left", resourceCulture);
            }
        }
        
        public static string gl_Setting_Tab_Right {
            get {
                return ResourceManager.GetString("gl_Setting_Tab_Right", resourceCulture);
            }
        }
        
        public static string gl_Setting_Tab_Top {
            get {
                return ResourceManager.GetString("gl_Setting_Tab_Top", resourceCulture);
            }
        }
        
        public static string gl_Setting_Text {
            get {
                return ResourceManager.GetString("gl_Setting_Text", resourceCulture);
            }
        }
        
        public static string gl_Setting_Text_Alignment {
            get {
                return ResourceManager.GetString("gl_Setting_Text_Alignment", resourceCulture);
            }
        }
        
        public static string gl_Setting_Text_Background_Color_None {
            get {
                return ResourceManager.GetString("gl_Setting_Text_Background_Color_None", resourceCulture);
            }
        }
        
        public static string gl_Setting_Text_Font_Cursive {
            get {
                return ResourceManager.GetString("gl_Setting_Text_Font_Cursive", resourceCulture);
            }
        }
        
        public static string gl_Setting_Text_Font_Monospace {
            get {
                return ResourceManager.GetString("gl_Setting_Text_Font_Monospace", resourceCulture);
            }
        }
        
        public static string gl_Setting_Text_Font_SansSerif {
            get {
                return ResourceManager.GetString("gl_Setting_Text_Font_SansSerif", resourceCulture);
            }
        }
        
        public static string gl_Setting_Text_Font_Verdana {
            get {
                return ResourceManager.GetString("gl_Setting_Text_Font_Verdana", resourceCulture);
            }
        }
        
        public static string gl_Setting_Text_Input_Placeholder {
            get {
                return ResourceManager.GetString("gl_Setting_Text_Input_Placeholder", resourceCulture);
            }
        }
        
        public static string gl_Setting_Text_Style {
            get {
                return ResourceManager.GetString("gl_Setting_Text_Style", resourceCulture);
            }
        }
        
        public static string gl_Tips_Check_NoTipsAgain {
            get {
                return ResourceManager.GetString("gl_Tips_Check_NoTipsAgain", resourceCulture);
            }
        }
        
        public static string gl_Tips_Detail_Swap_Photo {
            get {
                return ResourceManager.GetString("gl_Tips_Detail_Swap_Photo", resourceCulture);
            }
        }
        
        public static string gl_Tips_Detail_Triming {
            get {
                return ResourceManager.GetString("gl_Tips_Detail_Triming", resourceCulture);
            }
        }
        
        public static string gl_Tips_Name_Swap_Photo {
            get {
                return ResourceManager.GetString("gl_Tips_Name_Swap_Photo", resourceCulture);
            }
        }
        
        public static string gl_Tips_Name_Triming {
            get {
                return ResourceManager.GetString("gl_Tips_Name_Triming", resourceCulture);
            }
        }
        
        public static string gl_Tips_Title {
            get {
                return ResourceManager.GetString("gl_Tips_Title", resourceCulture);
            }
        }
        
        public static string gl_Trimming_Image_Fill {
            get {
                return ResourceManager.GetString("gl_Trimming_Image_Fill", resourceCulture);
            }
        }
        
        public static string gl_Trimming_Image_Fit {
            get {
                return ResourceManager.GetString("gl_Trimming_Image_Fit", resourceCulture);
            }
        }
        
        public static string gl_Trimming_Image_Reset {
            get {
                return ResourceManager.GetString("gl_Trimming_Image_Reset", resourceCulture);
            }
        }
        
        public static string gl_Trimming_Image_Rotation {
            get {
                return ResourceManager.GetString("gl_Trimming_Image_Rotation", resourceCulture);
            }
        }
        
        public static string gl_Trimming_Image_Rotation90 {
            get {
                return ResourceManager.GetString("gl_Trimming_Image_Rotation90", resourceCulture);
            }
        }
        
        public static string gl_Trimming_Title {
            get {
                return ResourceManager.GetString("gl_Trimming_Title", resourceCulture);
            }
        }
        
        public static string gl_WebService_Terms {
            get {
                return ResourceManager.GetString("gl_WebService_Terms", resourceCulture);
            }
        }
        
        public static string gl_WebService_Terms_Title {
            get {
                return ResourceManager.GetString("gl_WebService_Terms_Title", resourceCulture);
            }
        }
        
        public static string gl_Yes {
            get {
                return ResourceManager.GetString("gl_Yes", resourceCulture);
            }
        }
        
        public static string LocaleIdentifer {
            get {
                return ResourceManager.GetString("LocaleIdentifer", resourceCulture);
            }
        }
        
        public static string ms_Camera_Access_Denied_Android {
            get {
                return ResourceManager.GetString("ms_Camera_Access_Denied_Android", resourceCulture);
            }
        }
        
        public static string ms_Camera_Access_Denied_iOS {
            get {
                return ResourceManager.GetString("ms_Camera_Access_Denied_iOS", resourceCulture);
            }
        }
        
        public static string ms_Camera_Access_Rationale_Android {
            get {
                return ResourceManager.GetString("ms_Camera_Access_Rationale_Android", resourceCulture);
            }
        }
        
        public static string ms_Canceled {
            get {
                return ResourceManager.GetString("ms_Canceled", resourceCulture);
            }
        }
        
        public static string ms_Canceling {
            get {
                return ResourceManager.GetString("ms_Canceling", resourceCulture);
            }
        }
        
        public static string ms_Change_Passowrd_Failed {
            get {
                return ResourceManager.GetString("ms_Change_Passowrd_Failed", resourceCulture);
            }
        }
        
        public static string ms_Change_Passowrd_Success {
            get {
                return ResourceManager.GetString("ms_Change_Passowrd_Success", resourceCulture);
            }
        }
        
        public static string ms_Change_Passowrd_Success_Android10 {
            get {
                return ResourceManager.GetString("ms_Change_Passowrd_Success_Android10", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Borderless_Print_Setting {
            get {
                return ResourceManager.GetString("ms_Confirm_Borderless_Print_Setting", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Connect_Printer_Regist_CP2ndG {
            get {
                return ResourceManager.GetString("ms_Confirm_Connect_Printer_Regist_CP2ndG", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Connect_Printer_Regist_QX10 {
            get {
                return ResourceManager.GetString("ms_Confirm_Connect_Printer_Regist_QX10", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Connect_Printer_Regist_WiFi_CP2ndG {
            get {
                return ResourceManager.GetString("ms_Confirm_Connect_Printer_Regist_WiFi_CP2ndG", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Connect_Printer_Regist_WiFi_QX10 {
            get {
                return ResourceManager.GetString("ms_Confirm_Connect_Printer_Regist_WiFi_QX10", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Connect_Printer_Request_WiFi {
            get {
                return ResourceManager.GetString("ms_Confirm_Connect_Printer_Request_WiFi", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Connect_Printer_Request_WiFi_Register_CP2ndG {
            get {
                return ResourceManager.GetString("ms_Confirm_Connect_Printer_Request_WiFi_Register_CP2ndG", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Connect_Printer_Request_WiFi_Register_QX10 {
            get {
                return ResourceManager.GetString("ms_Confirm_Connect_Printer_Request_WiFi_Register_QX10", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Connect_Printer_WiFi {
            get {
                return ResourceManager.GetString("ms_Confirm_Connect_Printer_WiFi", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Connected_Google_Account {
            get {
                return ResourceManager.GetString("ms_Confirm_Connected_Google_Account", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Delete_Last_Photo {
            get {
                return ResourceManager.GetString("ms_Confirm_Delete_Last_Photo", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Delete_Page {
            get {
                return ResourceManager.GetString("ms_Confirm_Delete_Page", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Delete_Photo {
            get {
                return ResourceManager.GetString("ms_Confirm_Delete_Photo", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Delete_PrintHistory {
            get {
                return ResourceManager.GetString("ms_Confirm_Delete_PrintHistory", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Deselect_All_Photos {
            get {
                return ResourceManager.GetString("ms_Confirm_Deselect_All_Photos", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Deselect_All_Photos_Siri {
            get {
                return ResourceManager.GetString("ms_Confirm_Deselect_All_Photos_Siri", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Discard_Editing {
            get {
                return ResourceManager.GetString("ms_Confirm_Discard_Editing", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Discard_Editing_PhotoChange {
            get {
                return ResourceManager.GetString("ms_Confirm_Discard_Editing_PhotoChange", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Discard_Editing_SettingChange {
            get {
                return ResourceManager.GetString("ms_Confirm_Discard_Editing_SettingChange", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Layout_Space {
            get {
                return ResourceManager.GetString("ms_Confirm_Layout_Space", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Layout_Space_ForPrint {
            get {
                return ResourceManager.GetString("ms_Confirm_Layout_Space_ForPrint", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Overcoat_Only_Normal_Gloss {
            get {
                return ResourceManager.GetString("ms_Confirm_Overcoat_Only_Normal_Gloss", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Paint_Clear {
            get {
                return ResourceManager.GetString("ms_Confirm_Paint_Clear", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Permission_Select_Photo {
            get {
                return ResourceManager.GetString("ms_Confirm_Permission_Select_Photo", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Printer_Setting {
            get {
                return ResourceManager.GetString("ms_Confirm_Printer_Setting", resourceCulture);
            }
        }
        
        public static string ms_Confirm_QRCode_Not_Fit_On_Paper {
            get {
                return ResourceManager.GetString("ms_Confirm_QRCode_Not_Fit_On_Paper", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Reprint_Paper {
            get {
                return ResourceManager.GetString("ms_Confirm_Reprint_Paper", resourceCulture);
            }
        }
        
        public static string ms_Confirm_Restart_Print {
            get {
                return ResourceManager.GetString("ms_Confirm_Restart_Print", resourceCulture);
            }
        }
        
        public static string ms_Confirm_WebService_Logout {
            get {
                return ResourceManager.GetString("ms_Confirm_WebService_Logout", resourceCulture);
            }
        }
        
        public static string ms_Confirm_WebService_Logout_Google {
            get {
                return ResourceManager.GetString("ms_Confirm_WebService_Logout_Google", resourceCulture);
            }
        }
        
        public static string ms_Connect_Printer {
            get {
                return ResourceManager.GetString("ms_Connect_Printer", resourceCulture);
            }
        }
        
        public static string ms_Cool_Down {
            get {
                return ResourceManager.GetString("ms_Cool_Down", resourceCulture);
            }
        }
        
        public static string ms_Creating_PrintImage {
            get {
                return ResourceManager.GetString("ms_Creating_PrintImage", resourceCulture);
            }
        }
        
        public static string ms_Delete_Last_Page {
            get {
                return ResourceManager.GetString("ms_Delete_Last_Page", resourceCulture);
            }
        }
        
        public static string ms_Export_Complete {
            get {
                return ResourceManager.GetString("ms_Export_Complete", resourceCulture);
            }
        }
        
        public static string ms_Export_Processing {
            get {
                return ResourceManager.GetString("ms_Export_Processing", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Battery_Error {
            get {
                return ResourceManager.GetString("ms_Firmup_Battery_Error", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Cancel {
            get {
                return ResourceManager.GetString("ms_Firmup_Cancel", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Canceled {
            get {
                return ResourceManager.GetString("ms_Firmup_Canceled", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Canceled_Auto_Update {
            get {
                return ResourceManager.GetString("ms_Firmup_Canceled_Auto_Update", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Checking_Need_Update {
            get {
                return ResourceManager.GetString("ms_Firmup_Checking_Need_Update", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Confirm {
            get {
                return ResourceManager.GetString("ms_Firmup_Confirm", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Confirm_Cancel {
            get {
                return ResourceManager.GetString("ms_Firmup_Confirm_Cancel", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Connection_Error {
            get {
                return ResourceManager.GetString("ms_Firmup_Connection_Error", resourceCulture);
            }
        }
        
        public static string ms_Firmup_DL_Error {
            get {
                return ResourceManager.GetString("ms_Firmup_DL_Error", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Latest_Check_Error {
            get {
                return ResourceManager.GetString("ms_Firmup_Latest_Check_Error", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Latest_Version_CP1500 {
            get {
                return ResourceManager.GetString("ms_Firmup_Latest_Version_CP1500", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Latest_Version_QX10 {
            get {
                return ResourceManager.GetString("ms_Firmup_Latest_Version_QX10", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Not_Required {
            get {
                return ResourceManager.GetString("ms_Firmup_Not_Required", resourceCulture);
            }
        }
        
        public static string ms_Firmup_Transfer_Error {
            get {
                return ResourceManager.GetString("ms_Firmup_Transfer_Error", resourceCulture);
            }
        }
        
        public static string ms_Guide_Selnevel_ID {
            get {
                return ResourceManager.GetString("ms_Guide_Selnevel_ID", resourceCulture);
            }
        }
        
        public static string ms_Install_App_CPIS {
            get {
                return ResourceManager.GetString("ms_Install_App_CPIS", resourceCulture);
            }
        }
        
        public static string ms_Invalid_Photos {
            get {
                return ResourceManager.GetString("ms_Invalid_Photos", resourceCulture);
            }
        }
        
        public static string ms_Invalid_QR {
            get {
                return ResourceManager.GetString("ms_Invalid_QR", resourceCulture);
            }
        }
        
        public static string ms_LocalNetwork_Access_Denied_iOS {
            get {
                return ResourceManager.GetString("ms_LocalNetwork_Access_Denied_iOS", resourceCulture);
            }
        }
        
        public static string ms_Manual_Connect_Error_Android {
            get {
                return ResourceManager.GetString("ms_Manual_Connect_Error_Android", resourceCulture);
            }
        }
        
        public static string ms_Manual_Connect_Error_Android12 {
            get {
                return ResourceManager.GetString("ms_Manual_Connect_Error_Android12", resourceCulture);
            }
        }
        
        public static string ms_Manual_Connect_Error_iOS {
            get {
                return ResourceManager.GetString("ms_Manual_Connect_Error_iOS", resourceCulture);
            }
        }
        
        public static string ms_Max_Count_Pages {
            get {
                return ResourceManager.GetString("ms_Max_Count_Pages", resourceCulture);
            }
        }
        
        public static string ms_Max_Count_Photos {
            get {
                return ResourceManager.GetString("ms_Max_Count_Photos", resourceCulture);
            }
        }
        
        public static string ms_No_Available_Web_Browser {
            get {
                return ResourceManager.GetString("ms_No_Available_Web_Browser", resourceCulture);
            }
        }
        
        public static string ms_Not_Delete_Last_Photo {
            get {
                return ResourceManager.GetString("ms_Not_Delete_Last_Photo", resourceCulture);
            }
        }
        
        public static string ms_Not_Enough_Space {
            get {
                return ResourceManager.GetString("ms_Not_Enough_Space", resourceCulture);
            }
        }
        
        public static string ms_OpenCanNot_Siri_Only_CP1500 {
            get {
                return ResourceManager.GetString("ms_OpenCanNot_Siri_Only_CP1500", resourceCulture);
            }
        }
        
        public static string ms_OpenCanNot_Siri_Processing {
            get {
                return ResourceManager.GetString("ms_OpenCanNot_Siri_Processing", resourceCulture);
            }
        }
        
        public static string ms_Password_Changing {
            get {
                return ResourceManager.GetString("ms_Password_Changing", resourceCulture);
            }
        }
        
        public static string ms_Photo_Access_Denied_Android {
            get {
                return ResourceManager.GetString("ms_Photo_Access_Denied_Android", resourceCulture);
            }
        }
        
        public static string ms_Photo_Access_Denied_iOS {
            get {
                return ResourceManager.GetString("ms_Photo_Access_Denied_iOS", resourceCulture);
            }
        }
        
        public static string ms_Photo_Access_Rationale_Android {
            get {
                return ResourceManager.GetString("ms_Photo_Access_Rationale_Android", resourceCulture);
            }
        }
        
        public static string ms_Preparing {
            get {
                return ResourceManager.GetString("ms_Preparing", resourceCulture);
            }
        }
        
        public static string ms_Print_Sending {
            get {
                return ResourceManager.GetString("ms_Print_Sending", resourceCulture);
            }
        }
        
        public static string ms_Print_Start {
            get {
                return ResourceManager.GetString("ms_Print_Start", resourceCulture);
            }
        }
        
        public static string ms_Printer_Busy {
            get {
                return ResourceManager.GetString("ms_Printer_Busy", resourceCulture);
            }
        }
        
        public static string ms_Printer_Busy_Cancel_Print {
            get {
                return ResourceManager.GetString("ms_Printer_Busy_Cancel_Print", resourceCulture);
            }
        }
        
        public static string ms_Printer_Disconnect_Printer {
            get {
                return ResourceManager.GetString("ms_Printer_Disconnect_Printer", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Battery_Error {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Battery_Error", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Communication_Failed {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Communication_Failed", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Cover_Open {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Cover_Open", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Different_Ink_Cassette_Kind {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Different_Ink_Cassette_Kind", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Different_Ink_Cassette_Size {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Different_Ink_Cassette_Size", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Different_Tray_And_Ink_Cassette {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Different_Tray_And_Ink_Cassette", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Ink_Abnormal {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Ink_Abnormal", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Ink_End {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Ink_End", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Low_Battery {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Low_Battery", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Low_Battery_Adapter {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Low_Battery_Adapter", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_No_Ink_Cassette {
            get {
                return ResourceManager.GetString("ms_Printer_Error_No_Ink_Cassette", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_No_Tray_And_Ink_Cassette {
            get {
                return ResourceManager.GetString("ms_Printer_Error_No_Tray_And_Ink_Cassette", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Other_Error {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Other_Error", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Paper_Abnormal_CP {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Paper_Abnormal_CP", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Paper_Abnormal_QX {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Paper_Abnormal_QX", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Paper_End_CP {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Paper_End_CP", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Paper_End_QX {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Paper_End_QX", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Paper_Feed_Error {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Paper_Feed_Error", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Paper_Jam {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Paper_Jam", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Paper_Pick_Wait {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Paper_Pick_Wait", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Unknown_Ink_Cassette {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Unknown_Ink_Cassette", resourceCulture);
            }
        }
        
        public static string ms_Printer_Error_Unknown_Ink_Cassette_firm {
            get {
                return ResourceManager.GetString("ms_Printer_Error_Unknown_Ink_Cassette_firm", resourceCulture);
            }
        }
        
        public static string ms_Printer_Not_Found_Android {
            get {
                return ResourceManager.GetString("ms_Printer_Not_Found_Android", resourceCulture);
            }
        }
        
        public static string ms_Printer_Not_Found_Android12 {
            get {
                return ResourceManager.GetString("ms_Printer_Not_Found_Android12", resourceCulture);
            }
        }
        
        public static string ms_Printer_Not_Found_CP2ndG_Android {
            get {
                return ResourceManager.GetString("ms_Printer_Not_Found_CP2ndG_Android", resourceCulture);
            }
        }
        
        public static string ms_Printer_Not_Found_CP2ndG_Android12 {
            get {
                return ResourceManager.GetString("ms_Printer_Not_Found_CP2ndG_Android12", resourceCulture);
            }
        }
        
        public static string ms_Printer_Not_Found_CP2ndG_iOS {
            get {
                return ResourceManager.GetString("ms_Printer_Not_Found_CP2ndG_iOS", resourceCulture);
            }
        }
        
        public static string ms_Printer_Not_Found_iOS {
            get {
                return ResourceManager.GetString("ms_Printer_Not_Found_iOS", resourceCulture);
            }
        }
        
        public static string ms_Printer_Regist_Done_CP2ndG {
            get {
                return ResourceManager.GetString("ms_Printer_Regist_Done_CP2ndG", resourceCulture);
            }
        }
        
        public static string ms_Printer_Regist_Done_QX10 {
            get {
                return ResourceManager.GetString("ms_Printer_Regist_Done_QX10", resourceCulture);
            }
        }
        
        public static string ms_Printing {
            get {
                return ResourceManager.GetString("ms_Printing", resourceCulture);
            }
        }
        
        public static string ms_Processing {
            get {
                return ResourceManager.GetString("ms_Processing", resourceCulture);
            }
        }
        
        public static string ms_Processing_OpenCanNot {
            get {
                return ResourceManager.GetString("ms_Processing_OpenCanNot", resourceCulture);
            }
        }
        
        public static string ms_Progress_Page {
            get {
                return ResourceManager.GetString("ms_Progress_Page", resourceCulture);
            }
        }
        
        public static string ms_Progress_Page_Sent {
            get {
                return ResourceManager.GetString("ms_Progress_Page_Sent", resourceCulture);
            }
        }
        
        public static string ms_Prompt_VersionUp {
            get {
                return ResourceManager.GetString("ms_Prompt_VersionUp", resourceCulture);
            }
        }
        
        public static string ms_QR_Connect_Error_CP2ndG_Android {
            get {
                return ResourceManager.GetString("ms_QR_Connect_Error_CP2ndG_Android", resourceCulture);
            }
        }
        
        public static string ms_QR_Connect_Error_CP2ndG_Android12 {
            get {
                return ResourceManager.GetString("ms_QR_Connect_Error_CP2ndG_Android12", resourceCulture);
            }
        }
        
        public static string ms_QR_Connect_Error_CP2ndG_iOS {
            get {
                return ResourceManager.GetString("ms_QR_Connect_Error_CP2ndG_iOS", resourceCulture);
            }
        }
        
        public static string ms_QR_Connect_Error_QX10_Android {
            get {
                return ResourceManager.GetString("ms_QR_Connect_Error_QX10_Android", resourceCulture);
            }
        }
        
        public static string ms_QR_Connect_Error_QX10_Android12 {
            get {
                return ResourceManager.GetString("ms_QR_Connect_Error_QX10_Android12", resourceCulture);
            }
        }
        
        public static string ms_QR_Connect_Error_QX10_iOS {
            get {
                return ResourceManager.GetString("ms_QR_Connect_Error_QX10_iOS", resourceCulture);
            }
        }
        
        public static string ms_QR_Read_Start_CP2ndG {
            get {
                return ResourceManager.GetString("ms_QR_Read_Start_CP2ndG", resourceCulture);
            }
        }
        
        public static string ms_QR_Read_Start_QX10 {
            get {
                return ResourceManager.GetString("ms_QR_Read_Start_QX10", resourceCulture);
            }
        }
        
        public static string ms_QRCode_Change_Small {
            get {
                return ResourceManager.GetString("ms_QRCode_Change_Small", resourceCulture);
            }
        }
        
        public static string ms_QRCode_Edit_Error_Invalid_Format_URL {
            get {
                return ResourceManager.GetString("ms_QRCode_Edit_Error_Invalid_Format_URL", resourceCulture);
            }
        }
        
        public static string ms_QRCode_Edit_Error_Invalid_URL {
            get {
                return ResourceManager.GetString("ms_QRCode_Edit_Error_Invalid_URL", resourceCulture);
            }
        }
        
        public static string ms_QRCode_Edit_Error_Too_Long_URL {
            get {
                return ResourceManager.GetString("ms_QRCode_Edit_Error_Too_Long_URL", resourceCulture);
            }
        }
        
        public static string ms_QRCode_Edit_Error_Unsupported_DoubleByte_Char {
            get {
                return ResourceManager.GetString("ms_QRCode_Edit_Error_Unsupported_DoubleByte_Char", resourceCulture);
            }
        }
        
        public static string ms_QRCode_Not_Change_Size {
            get {
                return ResourceManager.GetString("ms_QRCode_Not_Change_Size", resourceCulture);
            }
        }
        
        public static string ms_Retry {
            get {
                return ResourceManager.GetString("ms_Retry", resourceCulture);
            }
        }
        
        public static string ms_Retry_QR {
            get {
                return ResourceManager.GetString("ms_Retry_QR", resourceCulture);
            }
        }
        
        public static string ms_Show_Tips {
            get {
                return ResourceManager.GetString("ms_Show_Tips", resourceCulture);
            }
        }
        
        public static string ms_Stamp_Text_Limit {
            get {
                return ResourceManager.GetString("ms_Stamp_Text_Limit", resourceCulture);
            }
        }
        
        public static string ms_Stop {
            get {
                return ResourceManager.GetString("ms_Stop", resourceCulture);
            }
        }
        
        public static string ms_Stop_Print {
            get {
                return ResourceManager.GetString("ms_Stop_Print", resourceCulture);
            }
        }
        
        public static string ms_Unknown_Error {
            get {
                return ResourceManager.GetString("ms_Unknown_Error", resourceCulture);
            }
        }
        
        public static string ms_Unsupported_Image {
            get {
                return ResourceManager.GetString("ms_Unsupported_Image", resourceCulture);
            }
        }
        
        public static string ms_Unsupported_WPA3 {
            get {
                return ResourceManager.GetString("ms_Unsupported_WPA3", resourceCulture);
            }
        }
        
        public static string ms_WebService_Connect_Failed {
            get {
                return ResourceManager.GetString("ms_WebService_Connect_Failed", resourceCulture);
            }
        }
        
        public static string ms_WebService_FileAccess_Failed {
            get {
                return ResourceManager.GetString("ms_WebService_FileAccess_Failed", resourceCulture);
            }
        }
        
        public static string ms_WebService_Get_Failed {
            get {
                return ResourceManager.GetString("ms_WebService_Get_Failed", resourceCulture);
            }
        }
        
        public static string ms_WebService_InvalidPhoto_Deselect {
            get {
                return ResourceManager.GetString("ms_WebService_InvalidPhoto_Deselect", resourceCulture);
            }
        }
        
        public static string ms_WebService_Nothing {
            get {
                return ResourceManager.GetString("ms_WebService_Nothing", resourceCulture);
            }
        }
        
        public static string ms_Wifi_Access_Denied_Android {
            get {
                return ResourceManager.GetString("ms_Wifi_Access_Denied_Android", resourceCulture);
            }
        }
        
        public static string ms_Wifi_Access_Denied_Android12 {
            get {
                return ResourceManager.GetString("ms_Wifi_Access_Denied_Android12", resourceCulture);
            }
        }
        
        public static string ms_Wifi_Access_Denied_AppHibernation_Android {
            get {
                return ResourceManager.GetString("ms_Wifi_Access_Denied_AppHibernation_Android", resourceCulture);
            }
        }
        
        public static string ms_Wifi_Access_Rationale_Android {
            get {
                return ResourceManager.GetString("ms_Wifi_Access_Rationale_Android", resourceCulture);
            }
        }
        
        public static string ms_Wifi_Access_Rationale_Android12 {
            get {
                return ResourceManager.GetString("ms_Wifi_Access_Rationale_Android12", resourceCulture);
            }
        }
    }
}
