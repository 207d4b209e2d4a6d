/*
 * Checks the XML digital signature of a licence document against the given certificate. A
 * document without a Signature element, a missing certificate, or a signature that the
 * certificate does not verify is refused.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Unity.Licensing.EntitlementResolver.Xml
{
    public class UlfLicenseXmlSchemaValidator : IXmlValidator
    {
        private readonly X509Certificate2 m_Certificate;

        public UlfLicenseXmlSchemaValidator(X509Certificate2 certificate)
        {
            m_Certificate = certificate;
        }

        public void Validate(XmlDocument document, bool requireSignature)
        {
            if (!requireSignature)
            {
                return;
            }

            var signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count == 0)
            {
                throw new CryptographicException(EntitlementConstants.ErrorSignatureElementNotFound);
            }

            if (m_Certificate == null)
            {
                throw new CryptographicException(EntitlementConstants.ErrorInvalidSignature);
            }

            var signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)signatures[0]);
            if (!signedXml.CheckSignature(m_Certificate, true))
            {
                throw new CryptographicException(EntitlementConstants.ErrorInvalidSignature);
            }
        }
    }
}
