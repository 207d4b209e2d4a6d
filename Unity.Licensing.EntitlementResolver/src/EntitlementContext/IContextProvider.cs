/*
 * A source of context values (key to value) describing the machine, the user or the client, as
 * matched against the context that entitlement groups require.
 */
using System.Collections.Generic;

namespace Unity.Licensing.EntitlementContext
{
    public interface IContextProvider
    {
        IEnumerable<string> Keys { get; }

        string GetValue(string key);

        bool TryGetValue(string key, out string value);

        /// <summary>
        /// A copy of every key and value, as a Dictionary&lt;string, string&gt;.
        /// </summary>
        IDictionary<string, string> Dump();
    }
}
