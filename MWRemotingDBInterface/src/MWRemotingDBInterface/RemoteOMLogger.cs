/*
 * Forwards log entries to the expert system process: the constructor builds a remoting proxy from
 * the configured port, and each Write copies the entry into an OMNetworkServiceError and calls
 * HandleRemoteError on that proxy.
 */
using System;
using LPI.Common;
using LPI.Common.Configuration;
using MWRemotingInterfaces;

namespace MWRemotingDBInterface
{
    public class RemoteOMLogger : IMWLogEntryListener
    {
        private IHandleRemoteError remoteErrorHandler;      // remote error reporting agent

        /// <summary>
        /// Activator.GetObject only creates the proxy and does not contact the server, so a wrong
        /// port or absent listener shows up at the first Write.
        /// </summary>
        public RemoteOMLogger()
        {
            Configurator configuration = new Configurator();
            string sPort = configuration.GetKey("MW/General", "RemotingPort");
            remoteErrorHandler =
                (IHandleRemoteError)Activator.GetObject(
                    typeof(IHandleRemoteError),
                    "tcp://localhost:" + sPort + "/ExpertSystemRemote");
        }

        public void Write(MWLogEntry entry)
        {
            OMNetworkServiceError rEntry = new OMNetworkServiceError();
            rEntry.Application = entry.Application;
            rEntry.Details = entry.Details;
            rEntry.ErrorCode = entry.ErrorCode;
            rEntry.TimeOfEntry = entry.TimeOfEntry;
            rEntry.Parameters = entry.GetParameters().ToArray();
            rEntry.Process = entry.Process;

            remoteErrorHandler.HandleRemoteError(rEntry);
        }
    }
}
