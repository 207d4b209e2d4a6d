/*
 * Defines a WCF test contract for the antivirus side alone: updating a service summary and virus
 * vault, setting and assigning policies, installing or removing antivirus on a device, updating
 * the package, enabling antivirus, and authorization, action, vault and service-state command
 * tests.
 */
using System;
using System.ServiceModel;
using MWRemotingDBInterface.MWExpertSystemController;
using LPI.Communication.Commands;

namespace MWRemotingDBInterface.MWExpertSystemController {
    [ServiceContract]
    public interface IAvgTest {
        /// <summary>
        /// Appears only in this contract, not in IMWExpertSystemTest.
        /// </summary>
        [OperationContract]
        bool AVUpdateServiceSummary(ServiceSummary serviceSummary);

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
        /// Takes no version, unlike the IMWExpertSystemTest operation of the same name.
        /// </summary>
        [OperationContract]
        bool AVUpdateAntivirusPackage();
        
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
