/*
 * Plain container for the SSID, password and security type of a Wi-Fi network, with no validation.
 */
namespace FENLEDEX.Models.Network {
    public class WifiSettings {
        public string SsidName {
            get; set;
        }

        public string Password {
            get; set;
        }

        public SecurityType SecurityType {
            get; set;
        }
    }
}
