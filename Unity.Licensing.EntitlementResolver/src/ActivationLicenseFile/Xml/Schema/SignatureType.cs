/*
 * The XML digital signature element in its plainest form: its child elements and Id are kept as
 * read; the signature itself is checked on the document, not on this object.
 */
namespace Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema
{
    using System.Xml;
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("SignatureType", Namespace="http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureType
    {
        [XmlAnyElementAttribute()]
        public XmlElement[] Any { get; set; }

        [XmlAttributeAttribute("Id")]
        public string Id { get; set; }
    }
}
