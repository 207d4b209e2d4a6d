/*
 * The public operations of the licensing backend service: activation management, entitlement
 * licence file update, seats, licence request generation and the ULF activate/update/return.
 */
using System.IO;
using System.Threading.Tasks;
using Unity.Licensing.Genesis.Models;
using Unity.Licensing.Infrastructure;

namespace Unity.Licensing.Client.Services.Licensing
{
    public interface IGenesisLicensingService
    {
        Task<ResultWithCode<ActivationManagementResponse>> UpdateActivations(ActivationManagementRequest request);

        Task<ResultWithCode> UpdateEntitlementLicenseFile();

        Task<ResultWithCode<GetSeatsResponse>> GetSeats(GetSeatsRequest request);

        Result<Stream> GenerateAlf(string unityVersion = "2017.2.0");

        Task<ResultWithCode> ActivateUlfLicense(string serial = null, string unityVersion = "2017.2.0");

        Task<ResultWithCode> UpdateUlfLicense();

        Task<ResultWithCode> ReturnUlfLicense();
    }
}
