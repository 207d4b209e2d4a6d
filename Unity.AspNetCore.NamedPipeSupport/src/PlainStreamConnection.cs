/*
 * A Kestrel connection over one connected stream. Two pumps move bytes between the stream and the
 * connection's pipes: stream to Transport.Input, Transport.Output to stream. When either side
 * ends, or the connection is aborted or disposed, both pumps stop, ConnectionClosed fires and the
 * stream is disposed.
 */
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Logging;
using System.Buffers;
using System.IO.Pipelines;
using System.Net;

namespace Unity.AspNetCore.NamedPipeSupport;

public class PlainStreamConnection : ConnectionContext
{
    private readonly Stream _stream;
    private readonly ILogger _logger;
    private readonly Pipe _input;
    private readonly Pipe _output;
    /// <summary>
    /// The single signal that the connection is over: Close cancels it on Abort, on DisposeAsync
    /// and when either pump finishes. Its token is handed out as ConnectionClosed and passed to
    /// every stream and pipe call, so cancelling it also interrupts whichever pump is still
    /// waiting.
    /// </summary>
    private readonly CancellationTokenSource _closedCts = new();
    /// <summary>
    /// Both pump tasks together. DisposeAsync awaits this before disposing the stream, so no pump
    /// still reads or writes a disposed stream.
    /// </summary>
    private readonly Task _pumps;

    public PlainStreamConnection(
        Stream stream,
        MemoryPool<byte> memoryPool,
        PipeScheduler transportScheduler,
        PipeOptions inputOptions,
        PipeOptions outputOptions,
        EndPoint localEndPoint,
        EndPoint remoteEndPoint,
        ILogger logger)
    {
        _stream = stream;
        _logger = logger;
        LocalEndPoint = localEndPoint;
        RemoteEndPoint = remoteEndPoint;
        // The transport side of each pipe runs on the transport scheduler, the application side
        // on the scheduler that the given options name.
        _input = new Pipe(new PipeOptions(memoryPool, inputOptions.ReaderScheduler, transportScheduler,
            inputOptions.PauseWriterThreshold, inputOptions.ResumeWriterThreshold, inputOptions.MinimumSegmentSize, false));
        _output = new Pipe(new PipeOptions(memoryPool, transportScheduler, outputOptions.WriterScheduler,
            outputOptions.PauseWriterThreshold, outputOptions.ResumeWriterThreshold, outputOptions.MinimumSegmentSize, false));
        // The application gets the input pipe's reader and the output pipe's writer; the pumps
        // keep the other two ends.
        Transport = new DuplexPipe(_input.Reader, _output.Writer);
        // Task.Run starts each pump on the thread pool, so the stream is read as soon as the
        // object exists, before any caller touches Transport.
        _pumps = Task.WhenAll(Task.Run(ReadFromStreamAsync), Task.Run(WriteToStreamAsync));
    }

    /// <summary>
    /// Format "N" gives 32 hex digits with no hyphens; the id only shows up in the log messages
    /// below.
    /// </summary>
    public override string ConnectionId { get; set; } = Guid.NewGuid().ToString("N");

    public override IFeatureCollection Features { get; } = new FeatureCollection();

    public override IDictionary<object, object> Items { get; set; } = new Dictionary<object, object>();

    public override IDuplexPipe Transport { get; set; }

    public override CancellationToken ConnectionClosed
    {
        get => _closedCts.Token;
        // Assignments are ignored; the token always comes from _closedCts.
        set { }
    }

    public override void Abort(ConnectionAbortedException abortReason)
    {
        // With a null reason the message part is empty.
        _logger.LogDebug($"Connection {ConnectionId} aborted: {abortReason?.Message}");
        Close();
    }

    public override async ValueTask DisposeAsync()
    {
        // The order matters: cancel so both pumps leave their loops, wait for them, and only then
        // dispose the stream and the token source they use.
        Close();
        await _pumps;
        await _stream.DisposeAsync();
        _closedCts.Dispose();
    }

    private void Close()
    {
        try
        {
            // Close can run several times, once per pump plus Abort and DisposeAsync. A repeated
            // Cancel does nothing, and a call after DisposeAsync has disposed the source throws
            // ObjectDisposedException, which is dropped here.
            _closedCts.Cancel();
        }
        catch (ObjectDisposedException)
        {
        }
    }

    private async Task ReadFromStreamAsync()
    {
        Exception error = null;
        try
        {
            while (true)
            {
                // The stream reads straight into pipe memory, so no extra copy is needed.
                var memory = _input.Writer.GetMemory();
                int read = await _stream.ReadAsync(memory, _closedCts.Token);
                // A zero-byte read means the peer closed its end; the loop ends and the input pipe
                // completes with no error, which the application sees as a clean end of data.
                if (read == 0)
                {
                    break;
                }

                _input.Writer.Advance(read);
                var flush = await _input.Writer.FlushAsync(_closedCts.Token);
                // IsCompleted means the application has stopped reading, so there is no point
                // reading more from the stream.
                if (flush.IsCompleted || flush.IsCanceled)
                {
                    break;
                }
            }
        }
        catch (OperationCanceledException)
        {
            // A cancel comes from a close elsewhere; the reader sees it as an abort rather than as
            // a clean end.
            error = new ConnectionAbortedException();
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"Reading connection {ConnectionId} failed: {ex.Message}");
            error = ex;
        }

        await _input.Writer.CompleteAsync(error);
        // Ending one direction ends the whole connection: this cancel stops the write pump too.
        Close();
    }

    private async Task WriteToStreamAsync()
    {
        Exception error = null;
        try
        {
            while (true)
            {
                var result = await _output.Reader.ReadAsync(_closedCts.Token);
                foreach (var segment in result.Buffer)
                {
                    // One write per buffer segment; a buffer of two segments gives two writes and
                    // then one flush.
                    await _stream.WriteAsync(segment, _closedCts.Token);
                }

                await _stream.FlushAsync(_closedCts.Token);
                // Only after the flush is the whole buffer marked as consumed.
                _output.Reader.AdvanceTo(result.Buffer.End);
                // Checked after writing, so the data that came with the completion is still sent.
                if (result.IsCompleted || result.IsCanceled)
                {
                    break;
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"Writing connection {ConnectionId} failed: {ex.Message}");
            error = ex;
        }

        // Completing the reader tells the application's writer that further output goes nowhere.
        await _output.Reader.CompleteAsync(error);
        Close();
    }

    private sealed class DuplexPipe : IDuplexPipe
    {
        public DuplexPipe(PipeReader input, PipeWriter output)
        {
            Input = input;
            Output = output;
        }

        public PipeReader Input { get; }

        public PipeWriter Output { get; }
    }
}
