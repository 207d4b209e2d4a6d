/*
 * Small helpers: checking a service URL and reading this assembly's product version.
 */
using System;
using System.Reflection;

namespace Unity.Licensing.Platform
{
    public static class CommonUtils
    {
        /// <summary>
        /// Accepts only an absolute http or https URL.
        /// </summary>
        public static bool TryGetValidServiceUrl(string url, out Uri uri)
        {
            if (!string.IsNullOrWhiteSpace(url) &&
                Uri.TryCreate(url, UriKind.Absolute, out var candidate) &&
                (candidate.Scheme == Uri.UriSchemeHttp || candidate.Scheme == Uri.UriSchemeHttps))
            {
                uri = candidate;
                return true;
            }

            uri = null;
            return false;
        }

        public static string GetCurrentAssemblyProductVersion()
        {
            var assembly = typeof(CommonUtils).Assembly;
            return assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                   ?? assembly.GetName().Version?.ToString();
        }
    }
}
