/*
 * Defines a WCF test contract with only the site-communication controls: three mode switches,
 * asset and network scan toggles and a heartbeat request. Its operations match those of
 * IMWExpertSystemTest apart from IsOnline and the antivirus calls.
 */
using System.ServiceModel;
using MWRemotingDBInterface.MWExpertSystemController;
using LPI.Communication.Commands;

namespace MWRemotingDBInterface.MWExpertSystemController {
    [ServiceContract]
    public interface ISiteNotCommunicatingTest {
        [OperationContract]
        bool SetHeartBeatMode(bool mode);

        [OperationContract]
        bool SetReliableDataXferMode(bool mode);

        [OperationContract]
        bool SetOMCommandMode(bool mode);

        [OperationContract]
        bool DisableAssetScan();

        [OperationContract]
        bool EnableAssetScan();

        [OperationContract]
        bool DisableNetworkScan();

        [OperationContract]
        bool EnableNetworkScan();

        [OperationContract]
        SiteStatus SendHeartBeat();
    }
}
