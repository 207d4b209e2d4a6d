/*
 * The SystemInfo element of a licence request or licence: the user, the machine and the version
 * that asked for it. Each value sits in a Value attribute, like the other elements of the schema.
 */
namespace Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema
{
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("SystemInfo", Namespace="")]
    public class SystemInfo
    {
        [XmlElementAttribute("UserName")]
        public StringValue UserName { get; set; }

        [XmlElementAttribute("ComputerName")]
        public StringValue ComputerName { get; set; }

        [XmlElementAttribute("OperatingSystem")]
        public StringValue OperatingSystem { get; set; }

        [XmlElementAttribute("ProcessorType")]
        public StringValue ProcessorType { get; set; }

        [XmlElementAttribute("ProcessorCount")]
        public IntValue ProcessorCount { get; set; }

        [XmlElementAttribute("PhysicalMemoryMB")]
        public StringValue PhysicalMemoryMB { get; set; }

        [XmlElementAttribute("MachineID")]
        public StringValue MachineId { get; set; }

        [XmlElementAttribute("UnityVersion")]
        public StringValue UnityVersion { get; set; }
    }
}
