/*
 * Supplies Kestrel with listeners for one fixed named pipe endpoint, building each from the
 * endpoint, logger factory and options given at construction.
 */
using Microsoft.AspNetCore.Connections;
using Microsoft.Extensions.Logging;
using System.Net;

namespace Unity.AspNetCore.NamedPipeSupport;

public class NamedPipeListenerFactory : IConnectionListenerFactory
{
    private ILoggerFactory _loggerFactory;
    private NamedPipeEndpoint _endpoint;

    readonly private NamedPipeListenerOptions _namedpipeListenerOptions;

    public NamedPipeListenerFactory(
        ILoggerFactory loggerFactory,
        NamedPipeEndpoint endpoint,
        NamedPipeListenerOptions namedPipeListenerOptions)
    {
        _loggerFactory = loggerFactory;
        _endpoint = endpoint;
        _namedpipeListenerOptions = namedPipeListenerOptions;
    }

    /// <summary>
    /// The endpoint argument is ignored, so binding always uses the constructor's endpoint; every
    /// call makes a new listener that starts its own accept loops.
    /// </summary>
    public ValueTask<IConnectionListener> BindAsync(EndPoint _, CancellationToken cancellationToken = default)
    {
        return new ValueTask<IConnectionListener>(new NamedPipeListener(_endpoint, _loggerFactory, _namedpipeListenerOptions));
    }
}
