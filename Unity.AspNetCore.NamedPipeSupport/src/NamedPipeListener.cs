/*
 * Adapts a queue of connected named pipe streams to Kestrel's listener contract. The constructor
 * starts a NamedPipeServer, whose accept loops fill the queue. AcceptAsync waits on that queue and
 * wraps each stream in a PlainStreamConnection. UnbindAsync or DisposeAsync cancels any waiting
 * accept and shuts the server down.
 */
using Microsoft.AspNetCore.Connections;
using Microsoft.Extensions.Logging;
using System.Buffers;
using System.IO.Pipelines;
using System.IO.Pipes;
using System.Net;
using System.Threading.Tasks;

namespace Unity.AspNetCore.NamedPipeSupport;

public class NamedPipeListener : IConnectionListener, IAsyncDisposable
{
    private readonly NamedPipeEndpoint _endpoint;
    private readonly ILoggerFactory _loggerFactory;

    private readonly NamedPipeServer _server;
    /// <summary>
    /// UnbindAsync cancels this so any AcceptAsync still waiting on the queue wakes up.
    /// </summary>
    private CancellationTokenSource _globalListenCts = new();

    public NamedPipeListener(
        NamedPipeEndpoint endpoint,
        ILoggerFactory loggerFactory,
        NamedPipeListenerOptions namedPipeListenerOptions)
    {
        _endpoint = endpoint;

        _server = new NamedPipeServer(
            endpoint.Name,
            namedPipeListenerOptions,
            loggerFactory.CreateLogger<NamedPipeServer>());
        _loggerFactory = loggerFactory;
    }

    public ValueTask<ConnectionContext> AcceptAsync(CancellationToken cancellationToken = default)
    {
        // Links the caller's token with the listener-wide one so either can end the wait; a token
        // that cannot be cancelled is replaced by the global token alone.
        cancellationToken = cancellationToken.CanBeCanceled
            ? CancellationTokenSource.CreateLinkedTokenSource(_globalListenCts.Token, cancellationToken).Token
            : _globalListenCts.Token;
        NamedPipeServerStream stream;
        try
        {
            // TakeOne blocks the calling thread until a stream is queued, so the returned
            // ValueTask is already complete.
            stream = _server.TakeOne(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Cancellation yields a null connection rather than an exception.
            return ValueTask.FromResult<ConnectionContext>(null);
        }

        var connection = new PlainStreamConnection(
            stream,
            MemoryPool<byte>.Shared,
            PipeScheduler.Inline,
            System.IO.Pipelines.PipeOptions.Default,
            System.IO.Pipelines.PipeOptions.Default,
            EndPoint,
            EndPoint,
            _loggerFactory.CreateLogger<PlainStreamConnection>());

        connection.Features.Set<IConnectionListener>(this);
        return new ValueTask<ConnectionContext>(connection);
    }

    public ValueTask UnbindAsync(CancellationToken cancellationToken = default)
    {
        _globalListenCts.Cancel();
        return _server.DisposeAsync();
    }

    public EndPoint EndPoint
    {
        get { return _endpoint; }
    }

    public ValueTask DisposeAsync()
    {
        return UnbindAsync();
    }
}
