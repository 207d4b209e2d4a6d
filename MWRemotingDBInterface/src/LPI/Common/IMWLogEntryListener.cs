/*
 * Declares the listener a log entry is written to; RemoteOMLogger is one.
 */
namespace LPI.Common
{
    public interface IMWLogEntryListener
    {
        void Write(MWLogEntry entry);
    }
}
