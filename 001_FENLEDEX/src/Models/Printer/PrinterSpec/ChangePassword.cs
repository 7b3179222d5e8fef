using System;
using System.Threading.Tasks;
using FENLEDEX.Constants;
using FENLEDEX.Library.Constants;

namespace FENLEDEX.Models.Printer.PrinterSpec
{
    /// <summary>
    /// Changes the soft-AP passphrase of the printer. QX10 and CP2ndG printers take the same
    /// change-setting session (QX10ChangeSetting).
    /// </summary>
    public class ChangePassword
    {
        private QX10ChangeSetting _changeSetting;

        public async Task<PrinterConstants.ChangeSettingResultType> ChangePasswordAsync(PrinterTypeConstans.PrinterType printerType, string ipAddress, string newPassword)
        {
            if (printerType != PrinterTypeConstans.PrinterType.QX10 && printerType != PrinterTypeConstans.PrinterType.CP2ndG)
            {
                return PrinterConstants.ChangeSettingResultType.GeneralError;
            }

            _changeSetting = new QX10ChangeSetting();
            var result = await _changeSetting.ChangeAsync(ipAddress, newPassword);
            _changeSetting = null;

            // Both enums name the same results.
            return (PrinterConstants.ChangeSettingResultType)Enum.Parse(typeof(PrinterConstants.ChangeSettingResultType), result.ToString());
        }

        public void CancelChangePassword()
        {
            _changeSetting?.CancelPasswordChange();
        }
    }
}
