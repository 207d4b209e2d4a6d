/*
 * Reads an XML document of the given root element into T: the document is loaded, its root name
 * checked, the validator run on it, and then it is deserialized. With validateSchema an element
 * or attribute that T does not know refuses the document. A T that keeps its source document is
 * handed the document as loaded.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Unity.Licensing.EntitlementResolver.Xml
{
    internal interface IXmlDocumentBacked
    {
        XmlDocument Document { set; }
    }

    public class XmlReader<T> where T : class
    {
        private readonly IXmlValidator m_Validator;
        private readonly string m_RootName;

        public XmlReader(IXmlValidator validator, string rootName)
        {
            m_Validator = validator;
            m_RootName = rootName;
        }

        public bool PreserveWhitespace { get; set; }

        public T Read(Stream stream, bool requireSignature = true, bool validateSchema = false)
        {
            var document = new XmlDocument { PreserveWhitespace = PreserveWhitespace, XmlResolver = null };
            document.Load(stream);
            if (document.DocumentElement?.LocalName != m_RootName)
            {
                throw new XmlException($"Root element {m_RootName} not found in XML document");
            }

            m_Validator.Validate(document, requireSignature);

            var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(m_RootName));
            if (validateSchema)
            {
                serializer.UnknownNode += (sender, e) => throw new XmlException($"Unexpected node {e.Name} in XML document");
            }

            var value = (T)serializer.Deserialize(new XmlNodeReader(document));
            if (value is IXmlDocumentBacked backed)
            {
                backed.Document = document;
            }

            return value;
        }
    }
}
