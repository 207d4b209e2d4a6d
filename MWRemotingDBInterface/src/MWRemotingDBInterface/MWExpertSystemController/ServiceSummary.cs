/*
 * Declares the antivirus service summary data contract taken by IAvgTest.AVUpdateServiceSummary,
 * carrying received and processed IDs, device and sync identifiers, product and definition
 * versions, and the latest definition update, vault count and scan results, where each nullable
 * member may be left null.
 */
using System;
using System.Runtime.Serialization;

namespace MWRemotingDBInterface.MWExpertSystemController {
	[DataContract]
	public class ServiceSummary {

		[DataMember] public int receivedID;
		[DataMember] public int processedID;
        [DataMember] public Guid DeviceGuid;
        [DataMember] public byte[] OMRowVersion;
        [DataMember] public DateTime DateCreated;
        [DataMember] public DateTime DateModified;
        [DataMember] public Guid SyncGuid;
        [DataMember] public string AntivirusVersion;
        [DataMember] public string DefinitionVersion;
        [DataMember] public DateTime? LastDefinitionUpdate;
        [DataMember] public int? ItemsInVirusVault;
        [DataMember] public DateTime? LastScanDate;
        [DataMember] public int? ObjectsScanned;
        [DataMember] public int? InfectionsFound;
        [DataMember] public int? InfectionsNotRemoved;
        

		public ServiceSummary() {
		}
    }
}
