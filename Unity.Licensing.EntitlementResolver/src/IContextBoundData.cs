/*
 * Describes data bound to an identifier, to the context key-value pairs it requires, and to an
 * optional validity window.
 */
using System;
using System.Collections.Generic;

namespace Unity.Licensing.EntitlementResolver
{
    public interface IContextBoundData
    {
        string Identifier { get; }

        IEnumerable<KeyValuePair<string, string>> RequiredContext { get; }

        DateTime? ValidFrom { get; }

        DateTime? ValidTo { get; }
    }
}
