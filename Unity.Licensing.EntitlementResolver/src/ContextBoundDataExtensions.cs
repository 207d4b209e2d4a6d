/*
 * Rules on context-bound data: whether it is valid at an instant (inside its validity window, ends
 * included, an absent end leaving that side open) and whether a context holds every key and value
 * that it requires.
 */
using System;
using System.Linq;
using Unity.Licensing.EntitlementContext;

namespace Unity.Licensing.EntitlementResolver
{
    public static class ContextBoundDataExtensions
    {
        public static bool IsValidAt(this IContextBoundData data, DateTime instant)
        {
            var utc = instant.ToUniversalTime();
            if (data.ValidFrom.HasValue && utc < data.ValidFrom.Value.ToUniversalTime())
            {
                return false;
            }

            return !data.ValidTo.HasValue || utc <= data.ValidTo.Value.ToUniversalTime();
        }

        public static bool IsValidInContext(this IContextBoundData data, IContextProvider context)
        {
            if (data.RequiredContext == null)
            {
                return true;
            }

            return data.RequiredContext.All(required =>
                context != null &&
                context.TryGetValue(required.Key, out var value) &&
                string.Equals(value, required.Value, StringComparison.Ordinal));
        }
    }
}
