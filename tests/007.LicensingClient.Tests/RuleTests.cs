/*
 * Checks single rules of the licensing client directly, without starting its host. It covers
 * settings validation, ULF update and return needing a signed licence file, the XML signature
 * check, and the orchestrator keeping the licence session until its last client returns. It also
 * covers validity windows and required-context matching. Service gives each test its own data
 * folder and a GenesisLicensingService wired to LicenseServerStandIn and CertificateStoreStandIn.
 * Tests run one at a time because XDG_DATA_HOME is a process-wide variable.
 */
using System.Security.Cryptography;
using System.Xml;
using LicensingStandIns;
using Unity.Licensing.Client;
using Unity.Licensing.Client.Communication;
using Unity.Licensing.Client.Services;
using Unity.Licensing.Client.Services.Licensing;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.EntitlementContext.SystemInfo;
using Unity.Licensing.EntitlementResolver;
using Unity.Licensing.EntitlementResolver.Xml;
using Unity.Licensing.Infrastructure.FileSystem;
using Unity.Licensing.Platform.FileSystem;
using Xunit;

// The licence files live under $XDG_DATA_HOME, which these tests point at their own folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    private static GenesisLicensingService Service()
    {
        // Set before the service is built, so that each service starts from an empty data folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        var systemInfo = new MachineSystemInfo();
        return new GenesisLicensingService(new LicenseServerStandIn(), new FileSystem(), new MachineContextProvider(systemInfo), systemInfo, new CertificateStoreStandIn());
    }

    /// <summary>
    /// Carries only the required context pairs and the optional validity window that
    /// ValidityDatesAndRequiredContext checks, under a fixed identifier.
    /// </summary>
    private record Data(IEnumerable<KeyValuePair<string, string>> RequiredContext, DateTime? ValidFrom, DateTime? ValidTo) : IContextBoundData
    {
        public string Identifier => "group";
    }

    [Fact]
    public void ConfigurationNeedsAUsableBaseUrl()
    {
        var settings = Path.GetTempFileName();
        // An ftp base URL is not usable: the configuration reports itself invalid and
        // Program.Build returns null instead of an app.
        File.WriteAllText(settings, "{\"licensingServiceBaseUrl\":\"ftp://localhost/\",\"pipeName\":\"unused\"}");
        Assert.False(new LicensingServiceConfiguration(new JsonServicesConfiguration(settings)).IsValid);
        Assert.Null(Program.Build(new JsonServicesConfiguration(settings)));
    }

    [Fact]
    public async Task UlfUpdateAndReturnNeedASignedLicenceFile()
    {
        var service = Service();
        // With no ULF file present, both update and return answer 1404.
        Assert.Equal(1404, (await service.UpdateUlfLicense()).Code);
        Assert.Equal(1404, (await service.ReturnUlfLicense()).Code);

        Directory.CreateDirectory(UnityPaths.UnityCommonDirectory);
        // A licence file with no Signature element makes update fail and both calls answer 1400.
        File.WriteAllText(UnityPaths.UlfLicensePath, "<root><License /></root>");
        var update = await service.UpdateUlfLicense();
        Assert.False(update.Success);
        Assert.Equal(1400, update.Code);
        Assert.Equal(1400, (await service.ReturnUlfLicense()).Code);
    }

    [Fact]
    public void SignatureCheckRefusesUnsignedOrUncertifiedDocuments()
    {
        var unsigned = new XmlDocument();
        unsigned.LoadXml("<root><License /></root>");
        // An unsigned document fails with the signature-not-found message. An empty xmldsig
        // Signature element fails with the invalid-signature message instead.
        var error = Assert.Throws<CryptographicException>(() => new UlfLicenseXmlSchemaValidator(null).Validate(unsigned, true));
        Assert.Equal(EntitlementConstants.ErrorSignatureElementNotFound, error.Message);

        var signed = new XmlDocument();
        signed.LoadXml("<root><License /><Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\" /></root>");
        error = Assert.Throws<CryptographicException>(() => new UlfLicenseXmlSchemaValidator(null).Validate(signed, true));
        Assert.Equal(EntitlementConstants.ErrorInvalidSignature, error.Message);
    }

    [Fact]
    public void OrchestratorEndsTheLicenceSessionWithItsLastClient()
    {
        var service = Service();
        var orchestrator = new LicensingOrchestrator(service, new EntitlementResolverProvider(new CertificateStoreStandIn(), null));
        PipeContext first = new(), second = new();
        // The first handshake reports failure here, yet it still counts as a client: returning for
        // it while the second client remains is refused. Returning for the second, the last
        // client, succeeds.
        Assert.False(orchestrator.OnClientHandshakeSuccess(first).Success);
        orchestrator.OnClientHandshakeSuccess(second);

        Assert.False(orchestrator.TryReturnLicense(first.SessionId));
        Assert.True(orchestrator.TryReturnLicense(second.SessionId));
    }

    [Fact]
    public void ValidityDatesAndRequiredContext()
    {
        // A fixed UTC instant keeps the date checks independent of the clock.
        var now = new DateTime(2026, 6, 1, 0, 0, 0, DateTimeKind.Utc);
        // ValidTo equal to now is still valid, so the window includes its end.
        Assert.True(new Data(null, now.AddDays(-1), now).IsValidAt(now));
        // A window that starts tomorrow is not valid yet, and one that ended a tick before now has
        // expired.
        Assert.False(new Data(null, now.AddDays(1), null).IsValidAt(now));
        Assert.False(new Data(null, null, now.AddTicks(-1)).IsValidAt(now));

        var context = new CompositeContextProvider();
        context.ChildProviders.Add(new MachineContextProvider(new MachineSystemInfo()));
        var user = Environment.UserName;
        // The current user name under EnvironmentUser matches. A different value fails, and so
        // does a key that the machine provider does not supply.
        Assert.True(new Data(new[] { KeyValuePair.Create(MachineContextProvider.EnvironmentUser, user) }, null, null).IsValidInContext(context));
        Assert.False(new Data(new[] { KeyValuePair.Create(MachineContextProvider.EnvironmentUser, user + "x") }, null, null).IsValidInContext(context));
        Assert.False(new Data(new[] { KeyValuePair.Create("NoSuchKey", "v") }, null, null).IsValidInContext(context));
    }
}
