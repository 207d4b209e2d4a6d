/*
 * The messages exchanged with the licensing backend.
 */
using System;
using System.Collections.Generic;

namespace Unity.Licensing.Genesis.Models
{
    /// <summary>
    /// The group id list starts empty rather than null.
    /// </summary>
    public class ActivationManagementRequest
    {
        public string Action { get; set; }

        public List<string> EntitlementGroupIds { get; set; } = new List<string>();
    }

    public class ActivationManagementResponse
    {
        public List<string> EntitlementGroupIds { get; set; } = new List<string>();
    }

    /// <summary>
    /// Null unless the caller sets it.
    /// </summary>
    public class UpdateLicenseRequest
    {
        public Dictionary<string, string> Context { get; set; }
    }

    public class GetSeatsRequest
    {
        /// <summary>
        /// Lower-case at the start, unlike the other properties; ProductAgent is the one field the
        /// pipe message of the same name lacks.
        /// </summary>
        public string orgId { get; set; }

        public string ProductAgent { get; set; }
    }

    public class GetSeatsResponse
    {
        public List<Seat> Seats { get; set; } = new List<Seat>();
    }

    public class Seat
    {
        public string OrganizationId { get; set; }

        public string OrganizationName { get; set; }

        public string SubscriptionName { get; set; }

        public string SeatId { get; set; }

        /// <summary>
        /// Both dates are nullable, so a seat may have no start or no end.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int ActivationsLeft { get; set; }
    }

    /// <summary>
    /// Built through the two factories: a personal request leaves SerialNumber null, a pro request
    /// carries the serial.
    /// </summary>
    public class LegacyLicenseTransactionRequest
    {
        public const string PersonalLicenseType = "Personal";
        public const string ProLicenseType = "Pro";

        public string LicenseType { get; set; }

        public string SerialNumber { get; set; }

        public static LegacyLicenseTransactionRequest ForPersonalLicense()
        {
            return new LegacyLicenseTransactionRequest { LicenseType = PersonalLicenseType };
        }

        public static LegacyLicenseTransactionRequest ForProLicense(string serialNumber)
        {
            return new LegacyLicenseTransactionRequest { LicenseType = ProLicenseType, SerialNumber = serialNumber };
        }
    }

    public class LegacyLicenseTransaction
    {
        /// <summary>
        /// The rx id of the licence transaction.
        /// </summary>
        public string Rx { get; set; }
    }

    public class LegacyLicenseTransactionResponse
    {
        public LegacyLicenseTransaction Transaction { get; set; }
    }

    /// <summary>
    /// Per IGenesisClient, this Rx is the rx id that GetLegacyLicense then takes to fetch the
    /// licence.
    /// </summary>
    public class LegacyLicenseDataResponse
    {
        public string Rx { get; set; }
    }
}
