/*
 * The entitlement licence file in its plainest form: entitlement groups, each with its id, licence
 * type, product name, validity dates, required context and entitlements, and the XML signature
 * that covers the file. Its root element is License.
 */
namespace Unity.Licensing.EntitlementResolver.License.Xml.Schema
{
    using System;
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;
    using Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema;

    /// <summary>
    /// When this type is read through XmlReader&lt;T&gt;, the XmlRootAttribute that the reader
    /// passes to the serializer takes the place of this one, so the root name given to the reader
    /// is the one that counts.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("License", Namespace="")]
    public class EntitlementLicense
    {
        /// <summary>
        /// Set up empty, so a file without the EntitlementGroups element still gives an empty
        /// collection rather than null.
        /// </summary>
        [XmlArrayAttribute("EntitlementGroups")]
        [XmlArrayItemAttribute("EntitlementGroup")]
        public Collection<EntitlementGroupType> EntitlementGroups { get; set; } = new Collection<EntitlementGroupType>();

        /// <summary>
        /// Read only as data; the signature is checked on the loaded document by the validator
        /// before deserializing.
        /// </summary>
        [XmlElementAttribute("Signature", Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("EntitlementGroup", Namespace="")]
    public class EntitlementGroupType
    {
        [XmlAttributeAttribute("Id")]
        public string Id { get; set; }

        /// <summary>
        /// Parsed into the LicenseType enum by member name; a value that names no member makes
        /// deserialization fail.
        /// </summary>
        [XmlAttributeAttribute("Type")]
        public LicenseType Type { get; set; }

        [XmlAttributeAttribute("ProductName")]
        public string ProductName { get; set; }

        [XmlAttributeAttribute("ValidFrom")]
        public DateTime ValidFrom { get; set; }

        /// <summary>
        /// XmlSerializer sets this true only when the ValidFrom attribute is present; when it is
        /// false ValidFrom stays DateTime.MinValue, so code must check this flag to tell an open
        /// start from a real date.
        /// </summary>
        [XmlIgnoreAttribute()]
        public bool ValidFromSpecified { get; set; }

        [XmlAttributeAttribute("ValidTo")]
        public DateTime ValidTo { get; set; }

        /// <summary>
        /// The same pairing for ValidTo: false means no end date, and ValidTo then holds
        /// DateTime.MinValue.
        /// </summary>
        [XmlIgnoreAttribute()]
        public bool ValidToSpecified { get; set; }

        [XmlArrayAttribute("RequiredContext")]
        [XmlArrayItemAttribute("Item")]
        public Collection<ContextItemType> RequiredContext { get; set; } = new Collection<ContextItemType>();

        [XmlArrayAttribute("Entitlements")]
        [XmlArrayItemAttribute("Entitlement")]
        public Collection<EntitlementType> Entitlements { get; set; } = new Collection<EntitlementType>();
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("ContextItem", Namespace="")]
    public class ContextItemType
    {
        [XmlAttributeAttribute("Key")]
        public string Key { get; set; }

        [XmlAttributeAttribute("Value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Elements inside Entitlements are named Entitlement by the array item attribute on that list;
    /// EntitlementItem only names the type, not the element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("EntitlementItem", Namespace="")]
    public class EntitlementType
    {
        [XmlAttributeAttribute("Id")]
        public string Id { get; set; }
    }
}
