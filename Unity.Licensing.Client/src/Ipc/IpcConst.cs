/*
 * The protocol versions that this service speaks with its clients.
 */
using System.Linq;

namespace Unity.Licensing.Ipc
{
    public static class IpcConst
    {
        public static readonly string[] SupportedVersions = { "1.0" };

        public static bool IsProtocolVersionSupported(string protocolVersion)
        {
            return protocolVersion != null && SupportedVersions.Contains(protocolVersion);
        }
    }
}
