namespace Unity.Licensing.EntitlementResolver.License.Xml.Schema
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="")]
    public enum LicenseType {
        
        Assigned,

        Floating,
        
        Borrow,
    }
}
