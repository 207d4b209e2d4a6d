/*
 * A ULF licence or licence request document. The unsigned parts (timestamps, system info) are
 * written from this object; a document that was read keeps its License and Signature elements
 * exactly as read, so saving does not disturb what the signature covers.
 */
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Unity.Licensing.EntitlementContext.SystemInfo;
using Unity.Licensing.EntitlementResolver.Xml;

namespace Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema
{
    public class LegacyLicenseXml : Root, IXmlDocumentBacked
    {
        /// <summary>
        /// The document this object was read from, set through the interface; it stays null for an
        /// object built in code, such as a licence request.
        /// </summary>
        private XmlDocument m_Document;

        XmlDocument IXmlDocumentBacked.Document { set => m_Document = value; }

        public void SetSystemInfo(ISystemInfo systemInfo, string user, string version)
        {
            // Replaces the whole SystemInfo element; ValidateLicenseData does not check it.
            // ProcessorCount sets ValueSpecified so that the serializer writes it.
            SystemInfo = new SystemInfo
            {
                UserName = new StringValue { Value = user },
                ComputerName = new StringValue { Value = systemInfo.ComputerName },
                OperatingSystem = new StringValue { Value = systemInfo.OperatingSystem },
                ProcessorType = new StringValue { Value = systemInfo.ProcessorType },
                ProcessorCount = new IntValue { Value = systemInfo.ProcessorCount, ValueSpecified = true },
                PhysicalMemoryMB = new StringValue { Value = systemInfo.PhysicalMemoryMB.ToString() },
                MachineId = new StringValue { Value = systemInfo.MachineId },
                UnityVersion = new StringValue { Value = version }
            };
        }

        public XmlDocument ToXmlDocument()
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            var namespaces = new XmlSerializerNamespaces();
            // An empty prefix and namespace keep the serializer from declaring the xsi and xsd
            // namespaces on the root.
            namespaces.Add(string.Empty, string.Empty);
            using (var writer = document.CreateNavigator().AppendChild())
            {
                // The root is named "root", the same name EntitlementResolverProvider expects when
                // it reads a ULF licence.
                new XmlSerializer(typeof(LegacyLicenseXml), new XmlRootAttribute("root")).Serialize(writer, this, namespaces);
            }

            // Only for a document that was read: License and Signature are swapped for copies of
            // the elements as read, so the signed content stays byte for byte what was read
            // instead of being serialized again.
            if (m_Document != null)
            {
                KeepAsRead(document, "License", string.Empty);
                KeepAsRead(document, "Signature", System.Security.Cryptography.Xml.SignedXml.XmlDsigNamespaceUrl);
            }

            // The declaration is inserted before the root element, so it becomes the document's
            // first node.
            document.InsertBefore(document.CreateXmlDeclaration("1.0", "UTF-8", null), document.DocumentElement);
            return document;
        }

        public Task Save(Stream stream)
        {
            // Writes synchronously and returns an already completed task.
            ToXmlDocument().Save(stream);
            return Task.CompletedTask;
        }

        private void KeepAsRead(XmlDocument document, string name, string namespaceUri)
        {
            // The indexer finds the first child element with this local name and namespace;
            // License has no namespace and Signature uses the XML-DSig one.
            var original = m_Document.DocumentElement[name, namespaceUri];
            if (original == null)
            {
                return;
            }

            var copy = document.ImportNode(original, true);
            // If the serializer wrote the element it is replaced where it stands, keeping the
            // order of the children; if not, the copy is added at the end.
            var written = document.DocumentElement[name, namespaceUri];
            if (written != null)
            {
                document.DocumentElement.ReplaceChild(copy, written);
            }
            else
            {
                document.DocumentElement.AppendChild(copy);
            }
        }
    }
}
