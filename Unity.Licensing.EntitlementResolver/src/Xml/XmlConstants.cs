/*
 * Collects, as constants, the XML element names for licence, package access control list, signing
 * delegation and server registration nodes.
 */
namespace Unity.Licensing.EntitlementResolver.Xml
{
    public static class XmlConstants
    {
        public const string License = "License";
        public const string PackageAccessControlList = "PackageAccessControlList";
        public const string SigningDelegationNodeName = "SigningDelegation";
        public const string ServerRegistrationRequestNodeName = "ServerRegistrationRequest";
    }
}
