/*
 * Reads a package access control list from a stream; by default a signature is required and schema
 * validation is skipped.
 */
using System.IO;
using Unity.Licensing.EntitlementResolver.Package.Xml.Schema;

namespace Unity.Licensing.EntitlementResolver.Package.Xml
{
    public interface IPackagesXmlReader
    {
        PackageAccessControlList Read(Stream stream, bool requireSignature = true, bool validateSchema = false);
    }
}
