/*
 * Joins several context providers into one: keys are the union of the children's keys, and a
 * value comes from the first child, in the order added, that holds the key.
 */
using System.Collections.Generic;
using System.Linq;

namespace Unity.Licensing.EntitlementContext
{
    public class CompositeContextProvider : IContextProvider
    {
        public List<IContextProvider> ChildProviders { get; } = new List<IContextProvider>();

        public IEnumerable<string> Keys => ChildProviders.SelectMany(x => x.Keys).Distinct().ToList();

        public string GetValue(string key) => TryGetValue(key, out var value) ? value : null;

        public bool TryGetValue(string key, out string value)
        {
            foreach (var provider in ChildProviders)
            {
                if (provider.TryGetValue(key, out value))
                {
                    return true;
                }
            }

            value = null;
            return false;
        }

        public IDictionary<string, string> Dump() => Keys.ToDictionary(key => key, GetValue);
    }
}
