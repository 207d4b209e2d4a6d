/*
 * Starts the whole licensing client host from a temporary settings file, sends a JSON post to each
 * of its routes and checks the response codes and fields that come back. InitializeAsync runs for
 * each test. It points XDG_DATA_HOME at a fresh folder and writes settings that name a unique
 * pipe. It then builds and starts the app and creates an HttpClient whose every connection is a
 * Unix domain socket to that pipe. Post sends a body to "/route" and parses the reply, and Code
 * reads its responseCode. DisposeAsync closes the client before it stops the app.
 */
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Unity.Licensing.Client;
using Xunit;

// Each job through the started program, over a test pipe, with the stand-ins that the start uses.
public class ProgramTests : IAsyncLifetime
{
    /// <summary>
    /// A GUID in "N" form makes the pipe name unique for each test instance, so hosts from
    /// different tests never share a socket path.
    /// </summary>
    private readonly string m_Pipe = "test007_" + Guid.NewGuid().ToString("N");
    private WebApplication m_App;
    private HttpClient m_Client;

    public async Task InitializeAsync()
    {
        // Each test gets a new, empty data folder, so licence files read or written during it come
        // only from there.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        var settings = Path.GetTempFileName();
        // Doubled braces in the interpolated string give literal JSON braces. The base URL is a
        // local address that the tests named for a refusing server expect nothing to answer.
        File.WriteAllText(settings, $"{{\"licensingServiceBaseUrl\":\"http://localhost:8080/\",\"pipeName\":\"{m_Pipe}\"}}");
        m_App = Program.Build(new JsonServicesConfiguration(settings));
        await m_App.StartAsync();
        m_Client = new HttpClient(new SocketsHttpHandler
        {
            ConnectCallback = async (_, token) =>
            {
                var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
                // On Unix, .NET places a named pipe's socket at the temp folder path "CoreFxPipe_"
                // plus the pipe name, so this reaches the host's pipe server.
                await socket.ConnectAsync(new UnixDomainSocketEndPoint("/tmp/CoreFxPipe_" + m_Pipe), token);
                // Passing true makes the stream own the socket, so disposing the connection closes
                // it.
                return new NetworkStream(socket, true);
            }
        }) { BaseAddress = new Uri("http://localhost") };
    }

    public async Task DisposeAsync()
    {
        m_Client.Dispose();
        await m_App.StopAsync();
    }

    private async Task<JsonElement> Post(string route, string json)
    {
        var reply = await m_Client.PostAsync("/" + route, new StringContent(json, Encoding.UTF8, "application/json"));
        // The body is parsed whatever the HTTP status is, because the route's own code is carried
        // in the JSON; a reply with no JSON body throws here.
        return JsonDocument.Parse(await reply.Content.ReadAsStringAsync()).RootElement;
    }

    private static int Code(JsonElement response) => response.GetProperty("responseCode").GetInt32();

    [Fact]
    public async Task HandshakeAnswersWithSessionAndRefusesOtherVersions()
    {
        var ok = await Post("Handshake", "{\"protocolVersion\":\"1.0\",\"userAgent\":\"tests\"}");
        Assert.Equal(200, Code(ok));
        Assert.Equal(32, ok.GetProperty("sessionId").GetString().Length);
        Assert.Equal("1.0", ok.GetProperty("protocolVersion").GetString());
        // A protocol version other than 1.0 gets 505 in the body.
        Assert.Equal(505, Code(await Post("Handshake", "{\"protocolVersion\":\"9.9\",\"userAgent\":\"tests\"}")));
    }

    [Fact]
    public async Task EntitlementsMarksPackagesAndRefusesBlankEntries()
    {
        var ok = await Post("Entitlements", "{\"entitlements\":[\"com.unity.pro\",\"com.example.package\"]}");
        Assert.Equal(200, Code(ok));
        Assert.Equal("PackageEnforcerNotInitialized", ok.GetProperty("entitlements").GetProperty("com.example.package").GetString());
        // Blank names and names that contain a wildcard are both refused with 400.
        Assert.Equal(400, Code(await Post("Entitlements", "{\"entitlements\":[\" \"]}")));
        Assert.Equal(400, Code(await Post("Entitlements", "{\"entitlements\":[\"com.*.pro\"]}")));
    }

    [Fact]
    public async Task UpdateLicenseFailsWhileTheServerRefuses()
    {
        var response = await Post("UpdateLicense", "{}");
        Assert.Equal(500, Code(response));
        Assert.Contains("Unable to update license", response.GetProperty("responseStatus").GetString());
    }

    [Fact]
    public async Task ReturnEntitlementGroupGivesOneResultPerId()
    {
        var response = await Post("ReturnEntitlementGroup", "{\"entitlementGroupIds\":[\"a\",\"b\"]}");
        Assert.Equal(207, Code(response));
        // One result per id, in the order the ids were sent.
        Assert.Equal(new[] { "a", "b" }, response.GetProperty("returnEntitlementGroupResults").EnumerateArray().Select(r => r.GetProperty("entitlementGroupId").GetString()));
    }

    [Fact]
    public async Task GetSeatsGivesNoSeatsWhileTheServerRefuses()
    {
        var response = await Post("GetSeats", "{\"orgId\":\"org\"}");
        Assert.NotEqual(200, Code(response));
        Assert.Empty(response.GetProperty("seats").EnumerateArray());
    }

    [Fact]
    public async Task UlfActivationPassesTheRefusalOn()
    {
        var response = await Post("ULFActivation", "{\"serial\":\"XX-XXXX\"}");
        Assert.NotEqual(200, Code(response));
        Assert.False(string.IsNullOrEmpty(response.GetProperty("responseStatus").GetString()));
    }

    [Fact]
    public async Task ReturnLicenseEndsTheOnlySession()
    {
        await Post("Handshake", "{\"protocolVersion\":\"1.0\",\"userAgent\":\"tests\"}");
        // The handshake above is the only session on this fresh host, so returning the licence
        // ends it with 200.
        Assert.Equal(200, Code(await Post("ReturnLicense", "{}")));
    }

    [Fact]
    public async Task ManualActivationWritesTheLicenceRequest()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The folder path goes into the JSON unescaped; the reply's filePath names the request
        // file written inside that folder.
        var response = await Post("ManualLicenseActivation", $"{{\"folderPath\":\"{folder}\",\"unityVersion\":\"2020.1.0\"}}");
        Assert.Equal(201, Code(response));
        var request = File.ReadAllText(response.GetProperty("filePath").GetString());
        Assert.Contains("2020.1.0", request);
        Assert.Contains(Environment.MachineName, request);
        // A folder that does not exist, sent with no unityVersion, is refused with 400.
        Assert.Equal(400, Code(await Post("ManualLicenseActivation", "{\"folderPath\":\"/proc/no/such\"}")));
    }
}
