/*
 * Keeps the error texts for a missing signature element and an invalid digital signature in an XML
 * document.
 */
namespace Unity.Licensing.EntitlementResolver
{
    public static class EntitlementConstants
    {
        public const string ErrorSignatureElementNotFound =
            "Signature element not found in XML document";
        public const string ErrorInvalidSignature =
            "The digital signature is invalid.";
    }
}
