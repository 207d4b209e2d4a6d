/*
 * Declares a log entry: the application and process it came from, its error code, details and
 * time, and a list of named parameters.
 */
using System;
using System.Collections.Generic;

namespace LPI.Common
{
    public class MWLogEntry
    {
        private List<MWLogEntryParameter> parameters = new List<MWLogEntryParameter>();

        public MWApplication Application { get; set; }
        public MWErrorCode ErrorCode { get; set; }
        public string Process { get; set; }
        public string Details { get; set; }
        public DateTime TimeOfEntry { get; set; }

        public List<MWLogEntryParameter> GetParameters()
        {
            return parameters;
        }
    }
}
