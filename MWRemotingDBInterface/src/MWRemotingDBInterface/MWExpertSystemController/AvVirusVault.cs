/*
 * Declares the virus vault record data contract passed to IAvgTest.AVUpdateVirusVault: identity
 * and sync fields, then one detected threat with its names, type, severity, state, detection time
 * and handling fields.
 */
using System;
using System.Runtime.Serialization;

namespace MWRemotingDBInterface.MWExpertSystemController {
    [DataContract]
    public class AvVirusVault {

        [DataMember] public Guid DeviceGuid;
        [DataMember] public byte[] OMRowVersion;
        [DataMember] public DateTime DateCreated;
        [DataMember] public DateTime DateModified;
        [DataMember] public Guid SyncGuid;
        /// <summary>
        /// id and device_id are not nullable, so an unset value arrives as 0, while the nullable
        /// threat fields can arrive as null.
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
