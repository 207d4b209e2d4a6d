/*
 * Stands in for the expert system process of part 001: opens a TCP remoting channel on the port
 * that Settings.xml names (MW/General/RemotingPort), publishes an IHandleRemoteError at
 * ExpertSystemRemote and prints each OMNetworkServiceError it receives. Runs until it is ended.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using LPI.Common;
using LPI.Common.Configuration;
using MWRemotingInterfaces;

namespace ExpertSystemStandIn
{
    public class ErrorHandler : MarshalByRefObject, IHandleRemoteError
    {
        public void HandleRemoteError(OMNetworkServiceError entry)
        {
            Console.WriteLine("error: application={0} code={1} process={2} time={3:o}",
                entry.Application, entry.ErrorCode, entry.Process, entry.TimeOfEntry);
            Console.WriteLine("  details: " + entry.Details);
            foreach (MWLogEntryParameter p in entry.Parameters ?? new MWLogEntryParameter[0])
                Console.WriteLine("  parameter {0} = {1}", p.Name, p.Value);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            int port = int.Parse(new Configurator().GetKey("MW/General", "RemotingPort"));
            ChannelServices.RegisterChannel(new TcpChannel(port), false);
            RemotingServices.Marshal(new ErrorHandler(), "ExpertSystemRemote", typeof(IHandleRemoteError));
            Console.WriteLine("listening on tcp://localhost:{0}/ExpertSystemRemote", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
