/*
 * Describes a named pipe address for Kestrel, holding a server part that defaults to the local
 * machine "." and a pipe name.
 */
using System.Net;
using System.Net.Sockets;

namespace Unity.AspNetCore.NamedPipeSupport;

public class NamedPipeEndpoint : EndPoint
{
    public string Name { get; init; }

    public string Server { get; init; } = ".";

    public NamedPipeEndpoint(string name)
    {
        Name = name;
    }

    public NamedPipeEndpoint(string server, string name) : this(name)
    {
        Server = server;
    }

    public override AddressFamily AddressFamily => AddressFamily.Unspecified;

    public override string ToString()
    {
        // Builds the Windows pipe path; for example, Server "." and Name "app" give \\.\pipe\app.
        return "\\\\" + Server + "\\pipe\\" + Name;
    }
}
