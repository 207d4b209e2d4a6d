/*
 * Checks how GenesisLicensingService chains server calls for ULF activation and how it handles a
 * revoked entitlement licence, using the Answers client below. Activation calls SendLicenseData,
 * then BeginLegacyLicenseTransaction. It calls GetLegacyLicense only when begin succeeded with an
 * rx id, and it returns the code of the step that stopped it. Service gives each test a fresh
 * XDG_DATA_HOME and a service wired to the given Answers.
 */
using Unity.Licensing.Client.Services.Licensing;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.EntitlementContext.SystemInfo;
using Unity.Licensing.Genesis;
using Unity.Licensing.Genesis.Models;
using Unity.Licensing.Infrastructure;
using Unity.Licensing.Infrastructure.FileSystem;
using Unity.Licensing.Platform.FileSystem;
using LicensingStandIns;
using Xunit;

// Server answers that grant nothing: a send without an rx id, a transaction with the rx id it is
// given (none by default), no licence, and a revocation (1404). Each call is counted so that a test
// sees where the step chain stopped, and each ULF request body is kept as the server read it.
public class ServiceStepTests
{
    private class Answers : IGenesisClient
    {
        /// <summary>
        /// Call names in the order the service made them: "send", "begin", "get".
        /// </summary>
        public readonly List<string> Calls = new();
        public readonly List<string> Requests = new();
        /// <summary>
        /// When false (the default), begin fails with 503; when true, it succeeds with BeginRx as
        /// the transaction's rx id.
        /// </summary>
        public bool BeginSucceeds;
        public string BeginRx;

        /// <summary>
        /// Throws if reached, so a test fails if the service calls it.
        /// </summary>
        public Task<ResultWithCode<ActivationManagementResponse>> UpdateActivations(ActivationManagementRequest request) => throw new NotSupportedException();

        /// <summary>
        /// Every licence update is answered as revoked with code 1404.
        /// </summary>
        public Task<ResultWithCode<Stream>> UpdateLicenses(UpdateLicenseRequest request) =>
            Task.FromResult(Result.Fail<Stream>(1404, "revoked", null));

        public Task<ResultWithCode<GetSeatsResponse>> GetSeats(GetSeatsRequest request) => throw new NotSupportedException();

        public Task<ResultWithCode<LegacyLicenseDataResponse>> SendLicenseData(Stream licenseRequest, LicenseCommand command, string txId)
        {
            Calls.Add("send");
            // The whole body is read as text, so a test can compare it with what get receives.
            Requests.Add(new StreamReader(licenseRequest).ReadToEnd());
            return Task.FromResult(Result.Ok(new LegacyLicenseDataResponse(), 200));
        }

        public Task<ResultWithCode<LegacyLicenseTransactionResponse>> BeginLegacyLicenseTransaction(LegacyLicenseTransactionRequest request, string txId)
        {
            Calls.Add("begin");
            return Task.FromResult(BeginSucceeds
                ? Result.Ok(new LegacyLicenseTransactionResponse { Transaction = new LegacyLicenseTransaction { Rx = BeginRx } }, 200)
                : Result.Fail<LegacyLicenseTransactionResponse>(503, "refused", null));
        }

        public Task<ResultWithCode<Stream>> GetLegacyLicense(Stream licenseRequest, LicenseCommand command, string txId, string rxId)
        {
            Calls.Add("get");
            Requests.Add(new StreamReader(licenseRequest).ReadToEnd());
            return Task.FromResult(Result.Fail<Stream>(503, "refused", null));
        }
    }

    private static GenesisLicensingService Service(Answers answers)
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        var systemInfo = new MachineSystemInfo();
        return new GenesisLicensingService(answers, new FileSystem(), new MachineContextProvider(systemInfo), systemInfo, new CertificateStoreStandIn());
    }

    [Fact]
    public async Task UlfActivationStopsAtTheFirstFailedStep()
    {
        var answers = new Answers();
        var result = await Service(answers).ActivateUlfLicense("SERIAL");
        // Begin is refused, so its 503 is the result and get is never called.
        Assert.Equal(503, result.Code);
        Assert.Equal(new[] { "send", "begin" }, answers.Calls);
    }

    [Fact]
    public async Task UlfFetchWithoutRxIdFailsWith502()
    {
        var answers = new Answers { BeginSucceeds = true };
        var result = await Service(answers).ActivateUlfLicense("SERIAL");
        // Begin succeeds but its transaction has no rx id, so the service stops with 502 before
        // calling get.
        Assert.Equal(502, result.Code);
        Assert.Equal(new[] { "send", "begin" }, answers.Calls);
    }

    [Fact]
    public async Task UlfRequestReachesBothServerCalls()
    {
        var answers = new Answers { BeginSucceeds = true, BeginRx = "rx" };
        var result = await Service(answers).ActivateUlfLicense("SERIAL");
        // All three calls are made, and get's refusal code 503 becomes the result.
        Assert.Equal(503, result.Code);
        Assert.Equal(new[] { "send", "begin", "get" }, answers.Calls);
        // The body looks like XML, and the same body reaches both send and get.
        Assert.Contains("<", answers.Requests[0]);
        Assert.Equal(answers.Requests[0], answers.Requests[1]);
    }

    [Fact]
    public async Task RevocationDeletesTheEntitlementLicenceFile()
    {
        var service = Service(new Answers());
        Directory.CreateDirectory(LicensingClientPaths.LicensingClientDirectory);
        File.WriteAllText(LicensingClientPaths.UnityEntitlementLicenseFilePath, "<License />");
        // The revocation answer gives a successful result that still carries 1404, and the
        // entitlement licence file is deleted.
        var result = await service.UpdateEntitlementLicenseFile();
        Assert.True(result.Success);
        Assert.Equal(1404, result.Code);
        Assert.False(File.Exists(LicensingClientPaths.UnityEntitlementLicenseFilePath));
    }
}
