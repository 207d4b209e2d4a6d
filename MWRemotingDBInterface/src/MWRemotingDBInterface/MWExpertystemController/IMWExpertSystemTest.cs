/*
 * Defines a WCF test service contract through which a caller checks whether a site is online,
 * toggles its heartbeat, reliable transfer and command modes, switches asset and network scans,
 * requests a heartbeat and drives antivirus operations.
 */
using System;
using System.ServiceModel;
using MWRemotingDBInterface.MWExpertSystemController;
using LPI.Communication.Commands;

namespace MWRemotingDBInterface.MWExpertystemController {
    /// <summary>
    /// Because this interface sits in MWExpertystemController, SiteStatus and AvVirusVault resolve
    /// to the classes declared in that namespace rather than the same-named ones imported from
    /// MWExpertSystemController, since C# prefers types of the enclosing namespace over using
    /// directives.
    /// </summary>
    [ServiceContract]
    public interface IMWExpertSystemTest {


        [OperationContract]
        bool IsOnline();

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

        [OperationContract]
        bool AVUpdateVirusVault(AvVirusVault virusVault);

        [OperationContract]
        bool AVUpdateAntivirusPolicy(int deviceID, int policyID, string policyConfig, Guid policyGuid);

        [OperationContract]
        bool AVInstallAntivirus(int deviceID, int policyID);

        [OperationContract]
        bool AVUninstallAntivirus(int deviceID);

        [OperationContract]
        bool AVAssignPolicy(int deviceID, int policyID);

        /// <summary>
        /// Takes the version to move to, unlike the parameterless operation of the same name in
        /// IAvgTest, so the two contracts differ here.
        /// </summary>
        [OperationContract]
        bool AVUpdateAntivirusPackage(System.Version lastestVersion);

        [OperationContract]
        bool AVAntivirus(bool enable);

        [OperationContract]
        bool AVAuth(int deviceID, ulong tableMask);

        [OperationContract]
        bool AVActionTest(AVActionCommand cmddata);

        [OperationContract]
        bool AvVirusVaultTest(AVServiceVirusVaultCommand cmdData);

        [OperationContract]
        bool AVServiceStateTest(AVServiceStateCommand action);
    }
}
