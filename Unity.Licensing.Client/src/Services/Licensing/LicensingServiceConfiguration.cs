/*
 * Reads the licensing service settings from an IServicesConfiguration and builds the client
 * context configuration from the same source. Each property returns null when the configuration
 * object is null or its key is missing, and IsValid depends only on the base URL.
 */
using System;
using Unity.Licensing.Client.Configuration;
using Unity.Licensing.Platform;

namespace Unity.Licensing.Client.Services.Licensing
{
    public class LicensingServiceConfiguration
    {
        internal const string LicensingServiceBaseUrlConfigKey = "licensingServiceBaseUrl";
        internal const string ToolsetConfigKey = "toolset";
        internal const string UseLsd = "useLsd";
        internal const string InvalidErrorMessage = "Invalid servicesConfiguration for licensing. Make sure the licensingServiceBaseUrl servicesConfiguration is a valid URL";

        private readonly IServicesConfiguration m_ServicesConfiguration;

        public LicensingServiceConfiguration(IServicesConfiguration servicesConfiguration)
        {
            m_ServicesConfiguration = servicesConfiguration;
            ClientContextConfiguration = new ClientContextConfiguration(servicesConfiguration);
        }

        /// <summary>
        /// The configured string is returned as a Uri only if CommonUtils.TryGetValidServiceUrl
        /// accepts it; an unusable value gives null, which also makes IsValid false.
        /// </summary>
        public Uri LicensingServiceBaseUrl
        {
            get
            {
                if (m_ServicesConfiguration == null)
                {
                    return null;
                }

                if (m_ServicesConfiguration.TryGetConfiguration(LicensingServiceBaseUrlConfigKey, out string baseUrlString) &&
                    CommonUtils.TryGetValidServiceUrl(baseUrlString, out var uri))
                {
                    return uri;
                }

                return null;
            }
        }

        public string Toolset
        {
            get
            {
                if (m_ServicesConfiguration == null)
                {
                    return null;
                }

                if (!m_ServicesConfiguration.TryGetConfiguration(ToolsetConfigKey, out string toolset))
                {
                    return null;
                }

                return toolset;
            }
        }

        public ClientContextConfiguration ClientContextConfiguration { get; }

        /// <summary>
        /// Only the base URL is checked, so a missing toolset does not make the configuration
        /// invalid.
        /// </summary>
        public bool IsValid => LicensingServiceBaseUrl != null;
    }
}
