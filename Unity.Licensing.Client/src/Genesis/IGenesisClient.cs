/*
 * The calls made to the licensing backend. Every call answers with a result carrying the backend's
 * code; a refusal is a failed result, not an exception.
 */
using System.IO;
using System.Threading.Tasks;
using Unity.Licensing.Genesis.Models;
using Unity.Licensing.Infrastructure;

namespace Unity.Licensing.Genesis
{
    public enum LicenseCommand
    {
        Activate,
        Update,
        Return
    }

    public interface IGenesisClient
    {
        Task<ResultWithCode<ActivationManagementResponse>> UpdateActivations(ActivationManagementRequest request);

        /// <summary>
        /// On success the value is the new entitlement licence document.
        /// </summary>
        Task<ResultWithCode<Stream>> UpdateLicenses(UpdateLicenseRequest request);

        Task<ResultWithCode<GetSeatsResponse>> GetSeats(GetSeatsRequest request);

        /// <summary>
        /// Sends a ULF licence request; the response names the rx id of the licence to fetch.
        /// </summary>
        Task<ResultWithCode<LegacyLicenseDataResponse>> SendLicenseData(Stream licenseRequest, LicenseCommand command, string txId);

        Task<ResultWithCode<LegacyLicenseTransactionResponse>> BeginLegacyLicenseTransaction(LegacyLicenseTransactionRequest request, string txId);

        /// <summary>
        /// On success the value is the ULF licence document.
        /// </summary>
        Task<ResultWithCode<Stream>> GetLegacyLicense(Stream licenseRequest, LicenseCommand command, string txId, string rxId);
    }
}
