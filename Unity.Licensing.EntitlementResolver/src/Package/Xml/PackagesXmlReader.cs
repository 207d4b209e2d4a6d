/*
 * Reads a package access control list through XmlReader<T>, so its signature is checked by the
 * given validator before the list is used.
 */
using System.IO;
using Unity.Licensing.EntitlementResolver.Package.Xml.Schema;
using Unity.Licensing.EntitlementResolver.Xml;

namespace Unity.Licensing.EntitlementResolver.Package.Xml
{
    public class PackagesXmlReader : IPackagesXmlReader
    {
        private readonly XmlReader<PackageAccessControlList> m_Reader;

        public PackagesXmlReader(IXmlValidator validator)
        {
            m_Reader = new XmlReader<PackageAccessControlList>(validator, XmlConstants.PackageAccessControlList) { PreserveWhitespace = true };
        }

        public PackageAccessControlList Read(Stream stream, bool requireSignature = true, bool validateSchema = false)
        {
            return m_Reader.Read(stream, requireSignature, validateSchema);
        }
    }
}
