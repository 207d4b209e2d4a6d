/*
 * The request and response messages exchanged over the pipe, one pair per route. Every response
 * carries a code and a status text.
 */
using System;
using System.Collections.Generic;

namespace Unity.Licensing.Ipc.Messages
{
    /// <summary>
    /// The base of every response. Program also sends it on its own, filled from an ApiException's
    /// code and message.
    /// </summary>
    public class Response
    {
        public int ResponseCode { get; set; }

        public string ResponseStatus { get; set; }
    }

    /// <summary>
    /// Served at /Handshake; its values go into the shared pipe context through Update.
    /// </summary>
    public class HandshakeRequest
    {
        public string ProtocolVersion { get; set; }

        public string UserAgent { get; set; }
    }

    public class HandshakeResponse : Response
    {
        public string ProtocolVersion { get; set; }

        /// <summary>
        /// Sent as text, while PipeContext keeps its ids as Guid values.
        /// </summary>
        public string SessionId { get; set; }

        public Dictionary<string, string> Context { get; set; }

        public string AssemblyProductVersion { get; set; }
    }

    public class EntitlementsRequest
    {
        public List<string> Entitlements { get; set; }
    }

    public class EntitlementsResponse : Response
    {
        public Dictionary<string, string> Entitlements { get; set; }
    }

    /// <summary>
    /// Unlike the backend's request of the same name, this one has no ProductAgent.
    /// </summary>
    public class GetSeatsRequest
    {
        public string orgId { get; set; }
    }

    public class GetSeatsResponse : Response
    {
        public List<Seat> Seats { get; set; }
    }

    /// <summary>
    /// The backend's Seat plus whether the seat is active on this machine.
    /// </summary>
    public class Seat
    {
        public string OrganizationId { get; set; }

        public string OrganizationName { get; set; }

        public string SubscriptionName { get; set; }

        public string SeatId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int ActivationsLeft { get; set; }

        public bool IsActivatedOnThisMachine { get; set; }
    }

    public class ManualLicenseActivationRequest
    {
        /// <summary>
        /// The folder in which the licence request file is written.
        /// </summary>
        public string FolderPath { get; set; }

        public string UnityVersion { get; set; }
    }

    public class ManualLicenseActivationResponse : Response
    {
        public string FilePath { get; set; }
    }

    public class ReturnEntitlementGroupRequest
    {
        /// <summary>
        /// Starts empty rather than null when the body leaves it out.
        /// </summary>
        public List<string> EntitlementGroupIds { get; set; } = new List<string>();
    }

    public class ReturnEntitlementGroupResponse : Response
    {
        public List<ReturnEntitlementGroupResult> ReturnEntitlementGroupResults { get; set; }
    }

    /// <summary>
    /// One result per returned group, with its own status code apart from the response's code.
    /// </summary>
    public class ReturnEntitlementGroupResult
    {
        public string EntitlementGroupId { get; set; }

        public int StatusCode { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// No fields, so an empty JSON object is enough as the body of /ReturnLicense.
    /// </summary>
    public class ReturnLicenseRequest
    {
    }

    public class ReturnLicenseResponse : Response
    {
    }

    public class ULFActivationRequest
    {
        /// <summary>
        /// The serial to activate with.
        /// </summary>
        public string Serial { get; set; }
    }

    public class ULFActivationResponse : Response
    {
    }

    /// <summary>
    /// Same name as the backend's UpdateLicenseRequest in Unity.Licensing.Genesis.Models; the
    /// namespaces keep them apart, and Program imports this one.
    /// </summary>
    public class UpdateLicenseRequest
    {
    }

    public class UpdateLicenseResponse : Response
    {
    }
}
