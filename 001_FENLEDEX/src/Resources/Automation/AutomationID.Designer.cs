#pragma warning disable 1591

namespace FENLEDEX.Resources.Automation {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AutomationID {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AutomationID() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FENLEDEX.Resources.Automation.AutomationID", typeof(AutomationID).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_aboutApp_licenseInfo.
        /// </summary>
        public static string ctl_aboutApp_licenseInfo {
            get {
                return ResourceManager.GetString("ctl_aboutApp_licenseInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_albumSelect_count.
        /// </summary>
        public static string ctl_albumSelect_count {
            get {
                return ResourceManager.GetString("ctl_albumSelect_count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_albumSelect_ok.
        /// </summary>
        public static string ctl_albumSelect_ok {
            get {
                return ResourceManager.GetString("ctl_albumSelect_ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_eula_agree.
        /// </summary>
        public static string ctl_eula_agree {
            get {
                return ResourceManager.GetString("ctl_eula_agree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_eula_disagree.
        /// </summary>
        public static string ctl_eula_disagree {
            get {
                return ResourceManager.GetString("ctl_eula_disagree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_eula_eula_text.
        /// </summary>
        public static string ctl_eula_eula_text {
            get {
                return ResourceManager.GetString("ctl_eula_eula_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_home_layout_bookmark.
        /// </summary>
        public static string ctl_home_layout_bookmark {
            get {
                return ResourceManager.GetString("ctl_home_layout_bookmark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_home_layout_combination.
        /// </summary>
        public static string ctl_home_layout_combination {
            get {
                return ResourceManager.GetString("ctl_home_layout_combination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_home_layout_nup.
        /// </summary>
        public static string ctl_home_layout_nup {
            get {
                return ResourceManager.GetString("ctl_home_layout_nup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_home_layout_seal.
        /// </summary>
        public static string ctl_home_layout_seal {
            get {
                return ResourceManager.GetString("ctl_home_layout_seal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_home_layout_shuffle.
        /// </summary>
        public static string ctl_home_layout_shuffle {
            get {
                return ResourceManager.GetString("ctl_home_layout_shuffle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_home_layout_single.
        /// </summary>
        public static string ctl_home_layout_single {
            get {
                return ResourceManager.GetString("ctl_home_layout_single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_home_menu.
        /// </summary>
        public static string ctl_home_menu {
            get {
                return ResourceManager.GetString("ctl_home_menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_introduction_desctipton.
        /// </summary>
        public static string ctl_introduction_desctipton {
            get {
                return ResourceManager.GetString("ctl_introduction_desctipton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_introduction_image.
        /// </summary>
        public static string ctl_introduction_image {
            get {
                return ResourceManager.GetString("ctl_introduction_image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_introduction_skip.
        /// </summary>
        public static string ctl_introduction_skip {
            get {
                return ResourceManager.GetString("ctl_introduction_skip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_introduction_start_layout.
        /// </summary>
        public static string ctl_introduction_start_layout {
            get {
                return ResourceManager.GetString("ctl_introduction_start_layout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_navigation_back.
        /// </summary>
        public static string ctl_navigation_back {
            get {
                return ResourceManager.GetString("ctl_navigation_back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_photoSelect_count.
        /// </summary>
        public static string ctl_photoSelect_count {
            get {
                return ResourceManager.GetString("ctl_photoSelect_count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_photoSelect_deselect_all.
        /// </summary>
        public static string ctl_photoSelect_deselect_all {
            get {
                return ResourceManager.GetString("ctl_photoSelect_deselect_all", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_photoSelect_image_size.
        /// </summary>
        public static string ctl_photoSelect_image_size {
            get {
                return ResourceManager.GetString("ctl_photoSelect_image_size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_photoSelect_ok.
        /// </summary>
        public static string ctl_photoSelect_ok {
            get {
                return ResourceManager.GetString("ctl_photoSelect_ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_photoSelect_preview_close.
        /// </summary>
        public static string ctl_photoSelect_preview_close {
            get {
                return ResourceManager.GetString("ctl_photoSelect_preview_close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_photoSelect_preview_image.
        /// </summary>
        public static string ctl_photoSelect_preview_image {
            get {
                return ResourceManager.GetString("ctl_photoSelect_preview_image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_photoSelect_preview_select.
        /// </summary>
        public static string ctl_photoSelect_preview_select {
            get {
                return ResourceManager.GetString("ctl_photoSelect_preview_select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_export.
        /// </summary>
        public static string ctl_preview_export {
            get {
                return ResourceManager.GetString("ctl_preview_export", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_image.
        /// </summary>
        public static string ctl_preview_image {
            get {
                return ResourceManager.GetString("ctl_preview_image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_print.
        /// </summary>
        public static string ctl_preview_print {
            get {
                return ResourceManager.GetString("ctl_preview_print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_select_photo.
        /// </summary>
        public static string ctl_preview_select_photo {
            get {
                return ResourceManager.GetString("ctl_preview_select_photo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_select_reshuffle.
        /// </summary>
        public static string ctl_preview_select_reshuffle {
            get {
                return ResourceManager.GetString("ctl_preview_select_reshuffle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_background.
        /// </summary>
        public static string ctl_preview_setting_background {
            get {
                return ResourceManager.GetString("ctl_preview_setting_background", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_background_black.
        /// </summary>
        public static string ctl_preview_setting_background_black {
            get {
                return ResourceManager.GetString("ctl_preview_setting_background_black", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_background_white.
        /// </summary>
        public static string ctl_preview_setting_background_white {
            get {
                return ResourceManager.GetString("ctl_preview_setting_background_white", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_border.
        /// </summary>
        public static string ctl_preview_setting_border {
            get {
                return ResourceManager.GetString("ctl_preview_setting_border", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_border_off.
        /// </summary>
        public static string ctl_preview_setting_border_off {
            get {
                return ResourceManager.GetString("ctl_preview_setting_border_off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_border_on.
        /// </summary>
        public static string ctl_preview_setting_border_on {
            get {
                return ResourceManager.GetString("ctl_preview_setting_border_on", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_dot.
        /// </summary>
        public static string ctl_preview_setting_dot {
            get {
                return ResourceManager.GetString("ctl_preview_setting_dot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_dot_off.
        /// </summary>
        public static string ctl_preview_setting_dot_off {
            get {
                return ResourceManager.GetString("ctl_preview_setting_dot_off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_dot_on.
        /// </summary>
        public static string ctl_preview_setting_dot_on {
            get {
                return ResourceManager.GetString("ctl_preview_setting_dot_on", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_lauout.
        /// </summary>
        public static string ctl_preview_setting_lauout {
            get {
                return ResourceManager.GetString("ctl_preview_setting_lauout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_lauout_combi_4x3.
        /// </summary>
        public static string ctl_preview_setting_lauout_combi_4x3 {
            get {
                return ResourceManager.GetString("ctl_preview_setting_lauout_combi_4x3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_lauout_nup_2.
        /// </summary>
        public static string ctl_preview_setting_lauout_nup_2 {
            get {
                return ResourceManager.GetString("ctl_preview_setting_lauout_nup_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_lauout_nup_4.
        /// </summary>
        public static string ctl_preview_setting_lauout_nup_4 {
            get {
                return ResourceManager.GetString("ctl_preview_setting_lauout_nup_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_lauout_nup_8.
        /// </summary>
        public static string ctl_preview_setting_lauout_nup_8 {
            get {
                return ResourceManager.GetString("ctl_preview_setting_lauout_nup_8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_lauout_seal_petit.
        /// </summary>
        public static string ctl_preview_setting_lauout_seal_petit {
            get {
                return ResourceManager.GetString("ctl_preview_setting_lauout_seal_petit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_lauout_seal_square.
        /// </summary>
        public static string ctl_preview_setting_lauout_seal_square {
            get {
                return ResourceManager.GetString("ctl_preview_setting_lauout_seal_square", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_layout_combi_4x4.
        /// </summary>
        public static string ctl_preview_setting_layout_combi_4x4 {
            get {
                return ResourceManager.GetString("ctl_preview_setting_layout_combi_4x4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_layout_shuffle_20.
        /// </summary>
        public static string ctl_preview_setting_layout_shuffle_20 {
            get {
                return ResourceManager.GetString("ctl_preview_setting_layout_shuffle_20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_layout_shuffle_8.
        /// </summary>
        public static string ctl_preview_setting_layout_shuffle_8 {
            get {
                return ResourceManager.GetString("ctl_preview_setting_layout_shuffle_8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_orientation.
        /// </summary>
        public static string ctl_preview_setting_orientation {
            get {
                return ResourceManager.GetString("ctl_preview_setting_orientation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_orientation_land.
        /// </summary>
        public static string ctl_preview_setting_orientation_land {
            get {
                return ResourceManager.GetString("ctl_preview_setting_orientation_land", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_orientation_port.
        /// </summary>
        public static string ctl_preview_setting_orientation_port {
            get {
                return ResourceManager.GetString("ctl_preview_setting_orientation_port", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_paper.
        /// </summary>
        public static string ctl_preview_setting_paper {
            get {
                return ResourceManager.GetString("ctl_preview_setting_paper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_paper_c.
        /// </summary>
        public static string ctl_preview_setting_paper_c {
            get {
                return ResourceManager.GetString("ctl_preview_setting_paper_c", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_paper_l.
        /// </summary>
        public static string ctl_preview_setting_paper_l {
            get {
                return ResourceManager.GetString("ctl_preview_setting_paper_l", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_setting_paper_p.
        /// </summary>
        public static string ctl_preview_setting_paper_p {
            get {
                return ResourceManager.GetString("ctl_preview_setting_paper_p", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_trimming.
        /// </summary>
        public static string ctl_preview_trimming {
            get {
                return ResourceManager.GetString("ctl_preview_trimming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_warning_base_view.
        /// </summary>
        public static string ctl_preview_warning_base_view {
            get {
                return ResourceManager.GetString("ctl_preview_warning_base_view", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_warning_icon.
        /// </summary>
        public static string ctl_preview_warning_icon {
            get {
                return ResourceManager.GetString("ctl_preview_warning_icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_preview_warning_text.
        /// </summary>
        public static string ctl_preview_warning_text {
            get {
                return ResourceManager.GetString("ctl_preview_warning_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_progress_activity_indicator.
        /// </summary>
        public static string ctl_progress_activity_indicator {
            get {
                return ResourceManager.GetString("ctl_progress_activity_indicator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_progress_cancel.
        /// </summary>
        public static string ctl_progress_cancel {
            get {
                return ResourceManager.GetString("ctl_progress_cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ctl_progress_message.
        /// </summary>
        public static string ctl_progress_message {
            get {
                return ResourceManager.GetString("ctl_progress_message", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
