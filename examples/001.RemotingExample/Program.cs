/*
 * Example for part 001: writes two log entries through RemoteOMLogger to the process listening on
 * the configured port (start the stand-in in stubs/ first), prints the operation count of each
 * WCF test contract, and round-trips one AvVirusVault through DataContractSerializer.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using LPI.Common;
using MWRemotingDBInterface;
using MWRemotingDBInterface.MWExpertSystemController;
using MWRemotingDBInterface.MWExpertystemController;

namespace RemotingExample
{
    public static class Program
    {
        public static void Main()
        {
            RemoteOMLogger logger = new RemoteOMLogger();
            for (int i = 1; i <= 2; i++)
            {
                MWLogEntry entry = new MWLogEntry();
                // Casting the loop number gives applications 1 and 2 and error codes 101 and 102;
                // C# allows such casts even where the enum defines no member with that value.
                entry.Application = (MWApplication)i;
                entry.ErrorCode = (MWErrorCode)(100 + i);
                entry.Process = "example";
                entry.Details = "log entry " + i;
                entry.TimeOfEntry = DateTime.Now;
                entry.GetParameters().Add(new MWLogEntryParameter("attempt", i.ToString()));
                entry.GetParameters().Add(new MWLogEntryParameter("host", Environment.MachineName));
                logger.Write(entry);
                Console.WriteLine("wrote log entry " + i);
            }

            // ContractDescription.GetContract builds the WCF description from each interface's
            // ServiceContract and OperationContract attributes, and Operations.Count is the number
            // of methods marked as operations.
            foreach (Type contract in new[] { typeof(IAvgTest), typeof(ISiteNotCommunicatingTest), typeof(IMWExpertSystemTest) })
                Console.WriteLine("{0}: {1} operations", contract.Name, ContractDescription.GetContract(contract).Operations.Count);

            // The full name picks the AvVirusVault of MWExpertSystemController, whatever the other
            // imported namespaces, among them the similarly spelled MWExpertystemController, may
            // hold.
            MWRemotingDBInterface.MWExpertSystemController.AvVirusVault vault = new MWRemotingDBInterface.MWExpertSystemController.AvVirusVault();
            vault.id = 7;
            vault.device_id = 42;
            vault.threat_description = "test threat";
            vault.detection_time = DateTime.Now;
            DataContractSerializer serializer = new DataContractSerializer(vault.GetType());
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, vault);
            // Rewinds the stream that WriteObject left at its end, so ReadObject reads the object
            // just written.
            stream.Position = 0;
            vault = (MWRemotingDBInterface.MWExpertSystemController.AvVirusVault)serializer.ReadObject(stream);
            // threat_severity_id is left unset above, so this shows whatever the round trip gives
            // it, printing the word null when it is null.
            Console.WriteLine("AvVirusVault back: id={0} device_id={1} threat={2} detected={3:o} severity={4}",
                vault.id, vault.device_id, vault.threat_description, vault.detection_time, vault.threat_severity_id == null ? "null" : vault.threat_severity_id.ToString());
        }
    }
}
