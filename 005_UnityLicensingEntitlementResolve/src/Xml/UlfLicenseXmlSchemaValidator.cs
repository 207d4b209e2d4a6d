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
            if (!signedXml.CheckSignature(m_Certificate, true) || !ReferencesAreRooted(document, signedXml))
            {
                throw new CryptographicException(EntitlementConstants.ErrorInvalidSignature);
            }
        }

        /// <summary>
        /// Every reference must cover the whole document ("") or name, by a unique id, the root
        /// element or one of its direct children, so a signed element moved elsewhere in the
        /// document is not taken as covering what is read.
        /// </summary>
        private static bool ReferencesAreRooted(XmlDocument document, SignedXml signedXml)
        {
            foreach (Reference reference in signedXml.SignedInfo.References)
            {
                var uri = reference.Uri ?? string.Empty;
                if (uri.Length == 0)
                {
                    continue;
                }

                if (!uri.StartsWith("#"))
                {
                    return false;
                }

                var id = uri.Substring(1);
                var matches = document.SelectNodes($"//*[@Id='{id.Replace("'", string.Empty)}' or @id='{id.Replace("'", string.Empty)}' or @ID='{id.Replace("'", string.Empty)}']");
                if (matches == null || matches.Count != 1)
                {
                    return false;
                }

                var element = matches[0];
                if (element != document.DocumentElement && element.ParentNode != document.DocumentElement)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
