/*
 * Declares the WCF data contracts of the MWExpertystemController namespace: a heartbeat status, an
 * antivirus service summary and a virus vault record. Each matches, member for member, the class
 * of the same name in MWExpertSystemController, yet they are distinct types, and their default
 * data contract namespaces, taken from the CLR namespace, differ as well, so the serializer does
 * not treat them as one contract. IMWExpertSystemTest uses SiteStatus and AvVirusVault from here.
 */
using System;
using System.Runtime.Serialization;

namespace MWRemotingDBInterface.MWExpertystemController {
    [DataContract]
    public class SiteStatus {

        [DataMember] public int receivedID;
        [DataMember] public int processedID;

        public SiteStatus() {
        }
    }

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
        /// <summary>
        /// The nullable members let a summary leave a value unset; a null stays distinct from zero
        /// when serialized.
        /// </summary>
        [DataMember] public DateTime? LastDefinitionUpdate;
        [DataMember] public int? ItemsInVirusVault;
        [DataMember] public DateTime? LastScanDate;
        [DataMember] public int? ObjectsScanned;
        [DataMember] public int? InfectionsFound;
        [DataMember] public int? InfectionsNotRemoved;

        public ServiceSummary() {
        }
    }

    [DataContract]
    public class AvVirusVault {

        [DataMember] public Guid DeviceGuid;
        [DataMember] public byte[] OMRowVersion;
        [DataMember] public DateTime DateCreated;
        [DataMember] public DateTime DateModified;
        [DataMember] public Guid SyncGuid;
        /// <summary>
        /// id and device_id are not nullable, so an unset value reaches the service as 0.
        /// </summary>
        [DataMember] public int id;
        [DataMember] public int device_id;
        [DataMember] public string threat_description;
        [DataMember] public string object_name;
        [DataMember] public string orig_object_name;
        [DataMember] public int? threat_object_type_id;
        [DataMember] public int? threat_severity_id;
        [DataMember] public int? threat_state;
        [DataMember] public int? threat_type_id;
        [DataMember] public DateTime? detection_time;
        [DataMember] public int? process_id;
        [DataMember] public int? threat_source_id;
        [DataMember] public int? successfully_sent;
        [DataMember] public int? watch_for_delete;
        [DataMember] public int? watch_for_alert;

        public AvVirusVault() {
        }
    }
}
