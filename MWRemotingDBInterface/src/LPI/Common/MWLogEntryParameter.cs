/*
 * Declares one named value of a log entry; serializable, since it travels inside
 * OMNetworkServiceError.
 */
using System;

namespace LPI.Common
{
    [Serializable]
    public class MWLogEntryParameter
    {
        public MWLogEntryParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
