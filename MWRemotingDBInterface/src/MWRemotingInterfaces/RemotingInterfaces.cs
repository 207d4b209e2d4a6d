/*
 * Declares the remote contracts shared between the monitoring processes: a scan server reports
 * each probed address through a client callback, a counters service answers nested lookups,
 * listeners take database and configuration change notices, and audit records and errors are
 * forwarded. The scan methods return nothing, so results arrive only as IPUpdated calls on the
 * IClientNwkScan passed in. OMNetworkServiceError travels by value; RemoteOMLogger builds one from
 * a log entry and sends it through IHandleRemoteError.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using LPI.Common;
using LPI.Common.Configuration;
using LPI.AssetManagement;

namespace MWRemotingInterfaces
{   
    /// <summary>
    /// Summary description for IClientNwkScan.
    /// </summary>
    public interface IClientNwkScan
    {
        void IPUpdated(string ip,string status,string DnsName,string SnmpName
            ,LPI.AssetManagement.OSType OsType,bool WmiEnabled,bool SnmpEnabled);
    }

    /// <summary>
    /// Summary description for IServerNwkScan.
    /// </summary>
    public interface IServerNwkScan
    {
        void BeginScanAllIPs(IClientNwkScan iClient);
        void ScanAllIPs(IClientNwkScan iClient);
    }

    /// <summary>
    /// Holds the seven values IPUpdated passes, in the same order, one field each.
    /// </summary>
    public struct ScanInfo
    {
        public string ip;
        public string status;
        public string DnsName;
        public string SnmpName;
        /// <summary>
        /// Stored as int, so a cast is needed each way when moving the value between this struct
        /// and IPUpdated.
        /// </summary>
        public int OsType;      //LPI.AssetManagement.OSType
        public bool WmiEnabled;
        public bool SnmpEnabled;

    }
    
    /// <summary>
    /// Interface to get counters information
    /// </summary>
    public interface IPerfCountersInfo
    {
        /// <summary>
        /// The lookups narrow in steps: a category from the first call feeds the instance query,
        /// both feed the counter query, and all three pick out one counter's help text; each call
        /// names the machine by IP address.
        /// </summary>
        System.Collections.ArrayList GetCategoriesNames(string IPAddress);
        System.Collections.ArrayList GetInstancesNames(string categoryName, string IPAddress);
        System.Collections.ArrayList GetCountersNames(string categoryName, string InstanceName, string IPAddress);
        string GetCounterHelp(string catName, string InstanceName, 
            string CounterName, string IPAddress);
    }


    /// <summary>
    /// Summary description for IDBChangeListener.
    /// </summary>
    public interface IDBChangeListener
    {
        /// <summary>
        /// With params a caller may list table names or pass an array; calling with none gives an
        /// empty array, not null.
        /// </summary>
        void DBChanged(params string[] ChangedTableNames);
    }
    
    /// <summary>
    /// Summary IConfigurationChanged.
    /// </summary>
    public interface IConfigurationChanged
    {
        void ConfigurationChanged(params string [] KeyNames);
   		void NwkServiceConfigChanged();
    }


    public interface IAuditSessionForwarder
    {
        void ForwardAuditRecord(AuditSessionRecord record);
    }

    #region remote error handling

    public interface IHandleRemoteError
    {
        void HandleRemoteError(OMNetworkServiceError entry);

    }

    /// <summary>
    /// Serializable so remoting copies it by value to the handler, with every field serialized
    /// along with it; as a struct it is also copied on assignment, so setting a property on a copy
    /// leaves the original unchanged.
    /// </summary>
    [Serializable]
    public struct OMNetworkServiceError
    {
        public MWLogEntryParameter[] Parameters;

        private DateTime timeOfEntry;

        public DateTime TimeOfEntry
        {
            get { return timeOfEntry; }
            set { timeOfEntry = value; }
        }
        private MWErrorCode errorCode;
        public MWErrorCode ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }
        private string process;
        public string Process
        {
            get { return process; }
            set { process = value; }
        }
        private string details;
        public string Details
        {
            get { return details; }
            set { details = value; }
        }
        private MWApplication application;

        public MWApplication Application
        {
            get { return application; }
            set { application = value; }
        }
    }


    #endregion

    
}
