/*
 * XML models for a firmware list and its detail documents, filled by XmlSerializer. FirmwareItem
 * gives an id, a version and the URL of a detail document. FirmwareDetail maps that document's
 * attributes and elements. Its XmlIgnore properties are never serialized, so they carry only local
 * state such as downloaded file paths and the printer type.
 */
using System.Xml.Serialization;

namespace FENLEDEX.Models.Printer.PrinterSpec.PrinterFirmup
{
    /// <summary>
    /// No XmlRoot is set, so as a root element this class is read and written under its class name.
    /// </summary>
    public class FirmwareDetail
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("version")]
        public string ExtVersion { get; set; }

        [XmlElement("firmware")]
        public string FirmwareUrl { get; set; }

        [XmlElement("filesize")]
        public long FileSize { get; set; }

        [XmlElement("changes")]
        public string ChangesUrl { get; set; }

        [XmlElement("caution")]
        public string CautionUrl { get; set; }

        [XmlElement("eula")]
        public string EulaUrl { get; set; }

        [XmlIgnore]
        public string ChangesHtmlFilePath { get; set; }
        [XmlIgnore]
        public string CautionHtmlFilePath { get; set; }
        [XmlIgnore]
        public string EulaHtmlFilePath { get; set; }
        [XmlIgnore]
        public string FirmwareFilePath { get; set; }
        [XmlIgnore]
        public Library.Constants.PrinterTypeConstans.PrinterType PrinterType { get; set; }
    }

    [XmlRoot("item")]
    public class FirmwareItem
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("version")]
        public string ExtVersion { get; set; }

        [XmlElement("url")]
        public string FirmwareDetailUrl { get; set; }
    }
}
