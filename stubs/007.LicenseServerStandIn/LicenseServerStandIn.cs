/*
 * Stand-in for the licensing backend (the licence server behind IGenesisClient), which cannot be
 * had here. Every call is refused with a failed result that says so; nothing is ever granted.
 */
using System.IO;
using System.Threading.Tasks;
using Unity.Licensing.Genesis;
using Unity.Licensing.Genesis.Models;
using Unity.Licensing.Infrastructure;

namespace LicensingStandIns
{
    public class LicenseServerStandIn : IGenesisClient
    {
        public const int RefusalCode = 503;
        public const string RefusalMessage = "The licence server stand-in refuses every call: no licence server is available.";

        public Task<ResultWithCode<ActivationManagementResponse>> UpdateActivations(ActivationManagementRequest request) => Refuse<ActivationManagementResponse>();

        public Task<ResultWithCode<Stream>> UpdateLicenses(UpdateLicenseRequest request) => Refuse<Stream>();

        public Task<ResultWithCode<GetSeatsResponse>> GetSeats(GetSeatsRequest request) => Refuse<GetSeatsResponse>();

        public Task<ResultWithCode<LegacyLicenseDataResponse>> SendLicenseData(Stream licenseRequest, LicenseCommand command, string txId) => Refuse<LegacyLicenseDataResponse>();

        public Task<ResultWithCode<LegacyLicenseTransactionResponse>> BeginLegacyLicenseTransaction(LegacyLicenseTransactionRequest request, string txId) => Refuse<LegacyLicenseTransactionResponse>();

        public Task<ResultWithCode<Stream>> GetLegacyLicense(Stream licenseRequest, LicenseCommand command, string txId, string rxId) => Refuse<Stream>();

        private static Task<ResultWithCode<T>> Refuse<T>()
        {
            return Task.FromResult(Result.Fail<T>(RefusalCode, RefusalMessage, default));
        }
    }
}
