/*
 * Maps one signer to XML through XmlSerializer: the date becomes a "date" attribute, and the
 * certificate, signature and timestamp bytes become child elements written as base64.
 */
using System.Xml.Serialization;

namespace GARRETRA
{

    [XmlRoot(ElementName = "signer")]
    public class Signer
    {
        [XmlAttribute(AttributeName = "date")]
        public string date { get; set; }
        [XmlElement(ElementName = "certificate")]
        public byte[] Certificate { get; set; }
        [XmlElement(ElementName = "sign")]
        public byte[] Sign { get; set; }
        [XmlElement(ElementName = "timestamp")]
        public byte[] timestamp { get; set; }
    }
}
