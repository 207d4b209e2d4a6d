/*
 * Supplies the X.509 certificates that check signatures on legacy serial files, activation files
 * and licence server licences, along with the licence server's own certificate. Each one is
 * exposed as a property, so callers pick the certificate that matches the kind of file they are
 * checking.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using log4net;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using Unity.Licensing.EntitlementContext;

namespace Unity.Licensing.EntitlementResolver
{
    /// <summary>
    /// Because it extends IDisposable, a holder of a store disposes it, with using or Dispose, once
    /// it no longer needs the certificates.
    /// </summary>
    public interface ILicensePublicKeyCertificateStore : IDisposable
    {
        /// <summary>
        /// Returns the certificate used for verifying legacy serial file signatures.
        /// </summary>
        X509Certificate2 LegacyUnityLicensePublicCertificate { get; }

        /// <summary>
        /// Returns the certificate used for verifying signatures on activation files.
        /// </summary>
        X509Certificate2 UnityPublicCertificate { get; }

        /// <summary>
        /// Returns the certificate used for verifying signatures on license server licenses.
        /// </summary>
        X509Certificate2 LsoPublicCertificate { get; }

        /// <summary>
        /// Returns the LSO license server certificate
        /// </summary>
        X509Certificate2 LsoServerLicenseCertificate { get; }
    }
}
