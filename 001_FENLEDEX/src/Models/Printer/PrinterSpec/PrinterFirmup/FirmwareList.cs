/*
 * Root of a firmware list XML document. Each unwrapped "item" element becomes one FirmwareItem.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace FENLEDEX.Models.Printer.PrinterSpec.PrinterFirmup
{
    [XmlRoot("firmwarelist")]
    public class FirmwareList
    {
        [XmlElement("item")]
        public List<FirmwareItem> FirmwareItems { get; set; }
    }
}
