/*
 * Stand-in for the maker's public certificates (ILicensePublicKeyCertificateStore), which cannot be
 * had here. It holds no certificate, so every signature check refuses every licence and list.
 */
using System.Security.Cryptography.X509Certificates;
using Unity.Licensing.EntitlementResolver;

namespace LicensingStandIns
{
    public class CertificateStoreStandIn : ILicensePublicKeyCertificateStore
    {
        public X509Certificate2 LegacyUnityLicensePublicCertificate => null;

        public X509Certificate2 UnityPublicCertificate => null;

        public X509Certificate2 LsoPublicCertificate => null;

        public X509Certificate2 LsoServerLicenseCertificate => null;

        public void Dispose()
        {
        }
    }
}
