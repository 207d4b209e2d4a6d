/*
 * xUnit tests for the remoting database interface and its configuration. The first test serves a
 * RecordingHandler over a TCP remoting channel on the port read from the configuration. It then
 * sends a log entry through RemoteOMLogger and checks that each field and parameter reaches the
 * handler unchanged. The other tests check Configurator key lookup, the operation counts of three
 * service contracts and a data contract serialization round trip. Only the first test registers
 * remoting state for the whole process, and its finally block removes that state again.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using LPI.Common;
using LPI.Common.Configuration;
using MWRemotingDBInterface;
using MWRemotingDBInterface.MWExpertSystemController;
using MWRemotingDBInterface.MWExpertystemController;
using MWRemotingInterfaces;
using Xunit;

namespace RemotingDBInterface.Tests
{
    /// <summary>
    /// Remoting passes this object by reference, so the logger's remote call runs on this instance;
    /// each call overwrites Received, so it holds only the last entry.
    /// </summary>
    public class RecordingHandler : MarshalByRefObject, IHandleRemoteError
    {
        public OMNetworkServiceError Received;
        public void HandleRemoteError(OMNetworkServiceError entry) { Received = entry; }
    }

    public class RemotingDBInterfaceTests
    {
        [Fact]
        public void WriteReachesHandlerOnConfiguredPort()
        {
            // This is the key the second test expects to read as "50901", so with that
            // configuration the channel listens on TCP port 50901.
            TcpChannel channel = new TcpChannel(int.Parse(new Configurator().GetKey("MW/General", "RemotingPort")));
            ChannelServices.RegisterChannel(channel, false);
            RecordingHandler handler = new RecordingHandler();
            // The test expects RemoteOMLogger to reach the handler under this URI on the
            // configured port, so the handler must be published before Write is called.
            RemotingServices.Marshal(handler, "ExpertSystemRemote", typeof(IHandleRemoteError));
            try
            {
                MWLogEntry entry = new MWLogEntry();
                entry.Application = (MWApplication)3;
                entry.ErrorCode = (MWErrorCode)404;
                entry.Process = "proc";
                entry.Details = "details";
                entry.TimeOfEntry = new DateTime(2020, 1, 2, 3, 4, 5);
                entry.GetParameters().Add(new MWLogEntryParameter("a", "1"));
                entry.GetParameters().Add(new MWLogEntryParameter("b", "2"));

                new RemoteOMLogger().Write(entry);

                // Received is read as soon as Write returns, so the test relies on Write
                // delivering the call before it returns; if delivery were still under way,
                // Received would be null and the next line would throw.
                OMNetworkServiceError r = handler.Received;
                Assert.Equal((MWApplication)3, r.Application);
                Assert.Equal((MWErrorCode)404, r.ErrorCode);
                Assert.Equal("proc", r.Process);
                Assert.Equal("details", r.Details);
                Assert.Equal(entry.TimeOfEntry, r.TimeOfEntry);
                // Parameters are compared in order as name=value strings, so the two added above
                // must arrive as a=1 then b=2.
                Assert.Equal(new[] { "a=1", "b=2" }, Array.ConvertAll(r.Parameters, p => p.Name + "=" + p.Value));
            }
            finally
            {
                // Running these in finally frees the channel registration and the port even when
                // an assertion fails, so a later test in the same process can register a channel
                // again.
                RemotingServices.Disconnect(handler);
                ChannelServices.UnregisterChannel(channel);
            }
        }

        [Fact]
        public void ConfiguratorReadsKeyAndGivesNullForMissingOne()
        {
            Configurator configurator = new Configurator();
            Assert.Equal("50901", configurator.GetKey("MW/General", "RemotingPort"));
            Assert.Null(configurator.GetKey("MW/General", "NoSuchKey"));
        }

        [Theory]
        [InlineData(typeof(IAvgTest), 12)]
        [InlineData(typeof(ISiteNotCommunicatingTest), 8)]
        [InlineData(typeof(IMWExpertSystemTest), 20)]
        public void ContractLoads(Type contract, int operations)
        {
            // GetContract builds the service description from the interface's contract attributes,
            // so an expected count changes whenever an operation is added to or removed from that
            // contract.
            Assert.Equal(operations, ContractDescription.GetContract(contract).Operations.Count);
        }

        [Fact]
        public void DataContractCarriesValues()
        {
            MWRemotingDBInterface.MWExpertystemController.AvVirusVault vault = new MWRemotingDBInterface.MWExpertystemController.AvVirusVault();
            vault.device_id = 42;
            vault.object_name = "file";
            vault.threat_state = 0;
            // Writing and reading back through one memory stream means only the values the data
            // contract carries survive the round trip.
            DataContractSerializer serializer = new DataContractSerializer(vault.GetType());
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, vault);
            // Rewinds to the start of the written data; without this, ReadObject would begin
            // reading at the end of the stream.
            stream.Position = 0;
            vault = (MWRemotingDBInterface.MWExpertystemController.AvVirusVault)serializer.ReadObject(stream);
            Assert.Equal(42, vault.device_id);
            Assert.Equal("file", vault.object_name);
            Assert.Equal(0, vault.threat_state);
            // threat_severity_id is never set above, so it must still be null after the round
            // trip.
            Assert.Null(vault.threat_severity_id);
        }
    }
}
