/*
 * Holds one registered printer's identity, firmware versions and Wi-Fi connection details for
 * DataContract serialization, under the names given in each DataMember. Battery level, connection
 * status and power info have no DataMember, so they are runtime state only and are neither written
 * nor restored. The Wi-Fi password is serialized only in encrypted form, through a private member.
 */
using System;
using System.Runtime.Serialization;
using FENLEDEX.Constants;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Constants;
using FENLEDEX.Models.AppInfo;

namespace FENLEDEX.Models.Printer
{
    [DataContract]
    public class PrinterData
    {
        [DataMember(Name = "printer_type")]
        public PrinterTypeConstans.PrinterType PrinterType { get; set; }

        [DataMember(Name = "ip_address")]
        public string IpAddress { get; set; }

        [DataMember(Name = "mac_address")]
        public string MacAddress { get; set; }

        [DataMember(Name = "device_id")]
        public string DeviceId { get; set; }

        [DataMember(Name = "model_name")]
        public string ModelName { get; set; }

        [DataMember(Name = "ext_firm_version")]
        public string ExtFirmVersion { get; set; }

        [DataMember(Name = "tmp_ext_firm_version")]
        public string TmpExtFirmVersion { get; set; }

        [DataMember(Name = "int_firm_version")]
        public string IntFirmVersion { get; set; }

        public PrinterConstants.BatteryLevelType CurrentBatteryLevel { get; set;}

        public PrinterConstants.PrinterConnectionStatus ConnectStatus { get; set; }

        public PrinterConstants.PowerInfoType PowerInfo { get; set; }

        [DataMember(Name = "ssid")]
        public string Ssid { get; set; }

        /// <summary>
        /// Private but still serialized under "password", because DataContract serialization
        /// honours DataMember on non-public members.
        /// </summary>
        [DataMember(Name = "password")]
        private string PasswordFieldString { get; set; }

        /// <summary>
        /// Each get and set derives the key from AppInfo.ParamData and then decrypts or encrypts
        /// through CryptUtils; no field here ever holds the plain text.
        /// </summary>
        public string Password
        {
            get 
            {
                byte[] key = CryptUtils.GenerateParam(AppInfo.AppInfo.ParamData);
                return CryptUtils.Decrypt(PasswordFieldString, key);
            }
            set
            {
                byte[] key = CryptUtils.GenerateParam(AppInfo.AppInfo.ParamData);
                PasswordFieldString = CryptUtils.Encrypt(value, key);
            }
        }

        [DataMember(Name = "security_type")]
        public Network.SecurityType SecurityType { get; set; }

        [DataMember(Name = "registration_date")]
        public DateTime RegistrationDate { get; set; }
    }
}
