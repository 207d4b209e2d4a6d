/*
 * The context of the pipe the clients talk over: a session id made when the context is made, the
 * licence session id, and the protocol version and user agent of the last handshake. It is also a
 * context provider, so its values can be matched against entitlement groups and audited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Licensing.EntitlementContext;

namespace Unity.Licensing.Client.Communication
{
    public interface IPipeContext : IContextProvider
    {
        Guid SessionId { get; }

        Guid LicenseSessionId { get; }

        string ProtocolVersion { get; }

        string UserAgent { get; }
    }

    public interface IMutablePipeContext : IPipeContext
    {
        void Update(string protocolVersion, string userAgent);
    }

    public class PipeContext : IMutablePipeContext
    {
        private readonly object m_Lock = new object();

        public Guid SessionId { get; } = Guid.NewGuid();

        public Guid LicenseSessionId { get; } = Guid.NewGuid();

        public string ProtocolVersion { get; private set; }

        public string UserAgent { get; private set; }

        public void Update(string protocolVersion, string userAgent)
        {
            lock (m_Lock)
            {
                ProtocolVersion = protocolVersion;
                UserAgent = userAgent;
            }
        }

        public IEnumerable<string> Keys => Dump().Keys.ToList();

        public string GetValue(string key) => TryGetValue(key, out var value) ? value : null;

        public bool TryGetValue(string key, out string value) => Dump().TryGetValue(key, out value);

        public IDictionary<string, string> Dump()
        {
            lock (m_Lock)
            {
                var values = new Dictionary<string, string>
                {
                    { nameof(SessionId), SessionId.ToString("N") },
                    { nameof(LicenseSessionId), LicenseSessionId.ToString("N") }
                };
                if (ProtocolVersion != null)
                {
                    values.Add(nameof(ProtocolVersion), ProtocolVersion);
                }

                if (UserAgent != null)
                {
                    values.Add(nameof(UserAgent), UserAgent);
                }

                return values;
            }
        }
    }
}
