/*
 * Declares the WCF data contract a heartbeat request returns, holding a received ID and a
 * processed ID.
 */
using System.Runtime.Serialization;

namespace MWRemotingDBInterface.MWExpertSystemController {
    [DataContract]
    public class SiteStatus {

        [DataMember] public int receivedID;
        [DataMember] public int processedID;

        public SiteStatus() {
        }
    }
}
