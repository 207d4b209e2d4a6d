/*
 * The service settings, read by key as text; ClientContextConfiguration holds the client-side
 * settings of the same source.
 */
namespace Unity.Licensing.Client.Configuration
{
    public interface IServicesConfiguration
    {
        bool TryGetConfiguration(string key, out string value);
    }

    public class ClientContextConfiguration
    {
        internal const string UseLsdConfigKey = "useLsd";

        public ClientContextConfiguration(IServicesConfiguration servicesConfiguration)
        {
            if (servicesConfiguration != null &&
                servicesConfiguration.TryGetConfiguration(UseLsdConfigKey, out var useLsd) &&
                bool.TryParse(useLsd, out var value))
            {
                UseLsd = value;
            }
        }

        public bool UseLsd { get; }
    }
}
