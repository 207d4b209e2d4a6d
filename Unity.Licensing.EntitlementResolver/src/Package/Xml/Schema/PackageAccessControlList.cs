/*
 * The signed package access control list in its plainest form: the packages it names, each by its
 * identifier, and the XML signature that covers the list.
 */
namespace Unity.Licensing.EntitlementResolver.Package.Xml.Schema
{
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;
    using Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("PackageAccessControlList", Namespace="")]
    public class PackageAccessControlList
    {
        [XmlArrayAttribute("Packages")]
        [XmlArrayItemAttribute("Package")]
        public Collection<PackageType> Packages { get; set; } = new Collection<PackageType>();

        [XmlElementAttribute("Signature", Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("Package", Namespace="")]
    public class PackageType
    {
        [XmlAttributeAttribute("Id")]
        public string Id { get; set; }
    }
}
