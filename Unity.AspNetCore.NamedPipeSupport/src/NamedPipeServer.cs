/*
 * Runs a fixed number of accept loops. Each loop creates a pipe instance, awaits a client and
 * pushes the connected stream into a bounded queue that TakeOne drains. While the queue is full,
 * the loops wait in Add, so no more than the configured count of streams sit unclaimed.
 * DisposeAsync cancels the shared token, waits for every loop to end, then disposes streams still
 * queued.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.IO.Pipes;

namespace Unity.AspNetCore.NamedPipeSupport;

/// <summary>
/// The encapsulation of a pool of aspcore-sockets.
///
/// In aspcore-sockets, a thread accept (listen) one socket connection at a time.
///
/// NamedPipeServer make it concurrent that
/// (1) a user may configure how many threads to listen for the named pipe.
/// (2) when one or more clients are connected, the server is ready to
/// accept more.
/// </summary>
public class NamedPipeServer
{
    private readonly string _pipeName;
    private readonly ILogger<NamedPipeServer> _logger;
    private BlockingCollection<NamedPipeServerStream> _acceptedQueue;
    private List<Task> _acceptTasks;
    private readonly CancellationTokenSource _cts = new();

    public NamedPipeServer(
        string pipeName,
        NamedPipeListenerOptions options,
        ILogger<NamedPipeServer> logger)
    {
        _logger = logger;
        // The capacity equals the listener count; a count below one makes this constructor throw.
        _acceptedQueue = new(options.ConcurrentListenerCount);
        _pipeName = pipeName;

        _acceptTasks = new List<Task>(options.ConcurrentListenerCount);
        for (int i = 0; i < options.ConcurrentListenerCount; i++)
        {
            // The loops start at once and share _cts and the queue.
            _acceptTasks.Add(AcceptLoop(options.UseNamedPipeMessageSemantic));
        }
    }

    public async ValueTask DisposeAsync()
    {
        _cts.Cancel();
        await Task.WhenAll(_acceptTasks);

        // Streams accepted but never taken are disposed here; once all loops have ended, nothing
        // more is added.
        foreach (var namedPipe in _acceptedQueue)
        {
            await namedPipe.DisposeAsync();
        }
    }

    public NamedPipeServerStream TakeOne(CancellationToken cancellationToken)
    {
        return _acceptedQueue.Take(cancellationToken);
    }

    private async Task AcceptLoop(bool useNamedPipeMessageSemantic)
    {
        PipeTransmissionMode transmissionMode = useNamedPipeMessageSemantic
            ? PipeTransmissionMode.Message
            : PipeTransmissionMode.Byte;

        var token = _cts.Token;
        while (!token.IsCancellationRequested)
        {
            NamedPipeServerStream stream = null;
            try
            {
                // MaxAllowedServerInstances lets every loop hold an instance of the same pipe name
                // at once.
                stream = new NamedPipeServerStream(
                    _pipeName,
                    PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances,
                    transmissionMode,
                    PipeOptions.WriteThrough | PipeOptions.Asynchronous);
                await stream.WaitForConnectionAsync(token);
                // Blocks while the queue is full; cancellation during that wait throws, and the
                // stream is disposed below.
                _acceptedQueue.Add(stream, token);
            }
            catch (Exception ex)
            {
                stream?.Dispose();

                // An exception after cancellation ends the loop quietly; any other failure is
                // logged and a new instance is tried.
                if (token.IsCancellationRequested)
                {
                    break;
                }

                _logger.LogWarning($"Exception occured while accepting client connection: {ex}");
            }
        }
    }
}
