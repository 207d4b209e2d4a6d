/*
 * Checks a loaded XML document before it is turned into objects; a refusal is thrown.
 */
using System.Xml;

namespace Unity.Licensing.EntitlementResolver.Xml
{
    public interface IXmlValidator
    {
        void Validate(XmlDocument document, bool requireSignature);
    }
}
