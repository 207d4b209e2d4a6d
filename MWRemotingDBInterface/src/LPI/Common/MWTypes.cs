/*
 * Declares the error code and application of a log entry, and the audit record that
 * IAuditSessionForwarder passes on. No code here names a value of either enum.
 */
using System;

namespace LPI.Common
{
    public enum MWErrorCode
    {
    }

    public enum MWApplication
    {
    }

    [Serializable]
    public class AuditSessionRecord
    {
    }
}
