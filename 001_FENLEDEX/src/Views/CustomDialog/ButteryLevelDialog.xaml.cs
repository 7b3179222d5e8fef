/*
 * Shows a battery state in a dialog. Initialize reads the "Level" entry from a string dictionary
 * and maps it, in a first switch, to an icon file, a localized message and a ButteryStatus. A
 * second switch maps that status to the small badge: hidden, warning or error. For example,
 * {"Level": "CP2ndG_Level2"} gives img_info_battery_cp_level_2.png, gl_Battery_CP_Level2 and
 * Warning, so the badge shows ic_battery_warning. The OK handler completes the dialog with a true
 * result.
 */
using FENLEDEX.Resources.Localize;
using FENLEDEX.Views;
using FENLEDEX.Views.CustomDialog.Base;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.CustomDialog
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButteryLevelDialog : BaseDialog
    {
        #region Initialize Parameter Keys

        /// <summary>
        /// Dictionary key under which the caller passes one of the level constants below to
        /// Initialize.
        /// </summary>
        public const string InitializeParamLevelKey = "Level";
        public const string InitializeParamLevelUnknown = "LevelUnknown";
        public const string InitializeParamLevelCharging = "LevelCharging";
        public const string InitializeParamLevelAdapter = "LevelAdapter";

        /// <summary>
        /// QX10 has four levels. Level 0 maps to Error, level 1 to Warning, and levels 2 and 3 show
        /// no badge.
        /// </summary>
        public const string InitializeParamQX10Level0 = "QX10_Level0";
        public const string InitializeParamQX10Level1 = "QX10_Level1";
        public const string InitializeParamQX10Level2 = "QX10_Level2";
        public const string InitializeParamQX10Level3 = "QX10_Level3";

        /// <summary>
        /// CP2ndG has five levels. Levels 0 and 1 map to Error, level 2 to Warning, and levels 3
        /// and 4 show no badge.
        /// </summary>
        public const string InitializeParamCP2ndGLevel0 = "CP2ndG_Level0";
        public const string InitializeParamCP2ndGLevel1 = "CP2ndG_Level1";
        public const string InitializeParamCP2ndGLevel2 = "CP2ndG_Level2";
        public const string InitializeParamCP2ndGLevel3 = "CP2ndG_Level3";
        public const string InitializeParamCP2ndGLevel4 = "CP2ndG_Level4";

        /// <summary>
        /// Chooses the badge in the second switch of Initialize. None hides it, while Warning and
        /// Error show different icons.
        /// </summary>
        private enum ButteryStatus { None, Warning, Error }


        #endregion

        public ButteryLevelDialog()
        {
            InitializeComponent();
        }


        public override void Initialize(object param)
        {
            base.Initialize(param);

            // A null param, or one that is not a Dictionary<string, string>, makes the as-cast
            // null, so ?. yields a null level and the switch falls to the unknown case. A
            // dictionary without the key makes the indexer throw KeyNotFoundException.
            string level = (param as Dictionary<string, string>)?[InitializeParamLevelKey];

            // The message label is shown for every level, because each branch below sets its text.
            MessageLable.IsVisible = true;

            string batteryIconFileName;
            ButteryStatus batteryIconStatus;
            // Every branch assigns both batteryIconFileName and batteryIconStatus, which the
            // compiler requires before they are read below. A new case must set both and the
            // message text.
            switch (level)
            {
                case InitializeParamQX10Level0:
                    {
                        batteryIconFileName = "img_info_battery_qx_level_0.png";
                        batteryIconStatus = ButteryStatus.Error;
                        MessageLable.Text = LocalizeStrings.gl_Battery_QX_Level0;
                        break;
                    }
                case InitializeParamQX10Level1:
                    {
                        batteryIconFileName = "img_info_battery_qx_level_1.png";
                        batteryIconStatus = ButteryStatus.Warning;
                        MessageLable.Text = LocalizeStrings.gl_Battery_QX_Level1;
                        break;
                    }
                case InitializeParamQX10Level2:
                    {
                        batteryIconFileName = "img_info_battery_qx_level_2.png";
                        batteryIconStatus = ButteryStatus.None;
                        MessageLable.Text = LocalizeStrings.gl_Battery_QX_Level2;
                        break;
                    }
                case InitializeParamQX10Level3:
                    {
                        batteryIconFileName = "img_info_battery_qx_level_3.png";
                        batteryIconStatus = ButteryStatus.None;
                        MessageLable.Text = LocalizeStrings.gl_Battery_QX_Level3;
                        break;
                    }
                case InitializeParamCP2ndGLevel0:
                    {
                        batteryIconFileName = "img_info_battery_cp_level_0.png";
                        batteryIconStatus = ButteryStatus.Error;
                        MessageLable.Text = LocalizeStrings.gl_Battery_CP_Level0;
                        break;
                    }
                case InitializeParamCP2ndGLevel1:
                    {
                        batteryIconFileName = "img_info_battery_cp_level_1.png";
                        batteryIconStatus = ButteryStatus.Error;
                        MessageLable.Text = LocalizeStrings.gl_Battery_CP_Level1;
                        break;
                    }
                case InitializeParamCP2ndGLevel2:
                    {
                        batteryIconFileName = "img_info_battery_cp_level_2.png";
                        batteryIconStatus = ButteryStatus.Warning;
                        MessageLable.Text = LocalizeStrings.gl_Battery_CP_Level2;
                        break;
                    }
                case InitializeParamCP2ndGLevel3:
                    {
                        batteryIconFileName = "img_info_battery_cp_level_3.png";
                        batteryIconStatus = ButteryStatus.None;
                        MessageLable.Text = LocalizeStrings.gl_Battery_CP_Level3;
                        break;
                    }
                case InitializeParamCP2ndGLevel4:
                    {
                        batteryIconFileName = "img_info_battery_cp_level_4.png";
                        batteryIconStatus = ButteryStatus.None;
                        MessageLable.Text = LocalizeStrings.gl_Battery_CP_Level4;
                        break;
                    }
                // Charging and adapter are shared by both device families. Each has its own icon
                // and never shows a badge.
                case InitializeParamLevelCharging:
                    {
                        batteryIconFileName = "img_info_battery_qx_charging.png";
                        batteryIconStatus = ButteryStatus.None;
                        MessageLable.Text = LocalizeStrings.gl_Battery_Charging;
                        break;
                    }
                case InitializeParamLevelAdapter:
                    {
                        batteryIconFileName = "img_info_battery_cp_adapter.png";
                        batteryIconStatus = ButteryStatus.None;
                        MessageLable.Text = LocalizeStrings.gl_Battery_Adapter;
                        break;
                    }

                // Unknown is listed next to default, so an unrecognized string, a null level and
                // the explicit unknown value all get the same icon and message.
                case InitializeParamLevelUnknown:
                default:
                    {
                        batteryIconFileName = "img_info_battery_unknown.png";
                        batteryIconStatus = ButteryStatus.None;
                        MessageLable.Text = LocalizeStrings.gl_Battery_Unknown;
                        break;
                    }
            }

            // The icon is loaded by the file name chosen in the first switch.
            BatteryIcon.Source = ImageSource.FromFile(batteryIconFileName);
            // Starts hidden, so only the Warning and Error cases below turn the badge on.
            WarningIcon.IsVisible = false;
            switch (batteryIconStatus)
            {
                case ButteryStatus.None:
                    {
                        WarningIcon.IsVisible = false;
                        break;
                    }
                case ButteryStatus.Warning:
                    {
                        WarningIcon.IsVisible = true;
                        WarningIcon.Source = ImageSource.FromFile("ic_battery_warning");
                        break;
                    }
                case ButteryStatus.Error:
                    {
                        WarningIcon.IsVisible = true;
                        WarningIcon.Source = ImageSource.FromFile("ic_battery_error");
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns true only when running on Android and false on every other platform. The caller
        /// in the base dialog decides what the value means.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {

            if (Device.RuntimePlatform == Device.Android)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Completes the dialog with a BaseDialogResult built from true. This is the only result
        /// this class sets.
        /// </summary>
        void OnOkClicked(object sender, EventArgs e)
        {
            SetResult(new BaseDialogResult(true));
        }
    }
}
