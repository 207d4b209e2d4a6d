/*
 * xUnit tests for a named pipe transport under Kestrel. The first test hosts a small web app on a
 * uniquely named pipe endpoint and registers NamedPipeListenerFactory as the connection listener
 * factory. Two HTTP clients then reach the pipe through its Unix domain socket and post three
 * requests, and each reply must echo its own body. The second test starts an accept on a lone
 * NamedPipeListener and checks that unbinding the listener ends that accept with null.
 */
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Unity.AspNetCore.NamedPipeSupport;
using Xunit;

public class NamedPipeTransportTests
{
    /// <summary>
    /// On Unix, .NET serves a named pipe as a Unix domain socket named CoreFxPipe_ plus the pipe
    /// name, so this client connects to that socket directly. BaseAddress only supplies the host
    /// and the base for relative URIs, because every connection goes through the callback.
    /// </summary>
    private static HttpClient PipeClient(string name) => new(new SocketsHttpHandler
    {
        ConnectCallback = async (_, token) =>
        {
            var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
            await socket.ConnectAsync(new UnixDomainSocketEndPoint("/tmp/CoreFxPipe_" + name), token);
            // The stream owns the socket, so disposing the connection also closes the socket.
            return new NetworkStream(socket, true);
        }
    }) { BaseAddress = new Uri("http://localhost") };

    [Fact]
    public async Task KestrelServesSeveralClientsOverThePipe()
    {
        // A fresh name for each run keeps a socket file left behind by another run from clashing
        // with this endpoint.
        var name = "test003_" + Guid.NewGuid().ToString("N");
        var builder = WebApplication.CreateBuilder();
        var endpoint = new NamedPipeEndpoint(name);
        builder.Services.AddSingleton<IConnectionListenerFactory>(
            new NamedPipeListenerFactory(NullLoggerFactory.Instance, endpoint, new NamedPipeListenerOptions { ConcurrentListenerCount = 2 }));
        builder.WebHost.ConfigureKestrel(options => options.Listen(endpoint));
        await using var app = builder.Build();
        // The reply is "echo:" followed by the request body, so posting "two" gives "echo:two".
        app.MapPost("/echo", async (HttpRequest request) => "echo:" + await new StreamReader(request.Body).ReadToEndAsync());
        await app.StartAsync();

        using var first = PipeClient(name);
        using var second = PipeClient(name);
        // Task.WhenAll returns results in the order the tasks were passed, not the order they
        // finish, so the replies line up with one, two, three even if the server answers them in
        // another order.
        var replies = await Task.WhenAll(
            first.PostAsync("/echo", new StringContent("one")),
            second.PostAsync("/echo", new StringContent("two")),
            first.PostAsync("/echo", new StringContent("three")));

        Assert.Equal(new[] { "echo:one", "echo:two", "echo:three" },
            await Task.WhenAll(replies.Select(r => r.Content.ReadAsStringAsync())));
        await app.StopAsync();
    }

    [Fact]
    public async Task UnbindEndsAWaitingAccept()
    {
        var listener = new NamedPipeListener(new NamedPipeEndpoint("test003_" + Guid.NewGuid().ToString("N")),
            NullLoggerFactory.Instance, new NamedPipeListenerOptions { ConcurrentListenerCount = 1 });
        var accept = Task.Run(() => listener.AcceptAsync().AsTask());
        // Gives the accept started above time to be waiting when the listener is unbound.
        await Task.Delay(200);

        await listener.UnbindAsync();

        // WaitAsync throws TimeoutException after ten seconds, so an accept that unbinding does
        // not end fails the test instead of hanging it; once unbound, the listener must give a
        // null connection.
        Assert.Null(await accept.WaitAsync(TimeSpan.FromSeconds(10)));
    }
}
