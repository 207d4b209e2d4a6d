/*
 * Declares the antivirus command data contracts that the WCF test operations take. No code here
 * reads one of their members.
 */
using System.Runtime.Serialization;

namespace LPI.Communication.Commands
{
    [DataContract]
    public class AVActionCommand
    {
    }

    [DataContract]
    public class AVServiceVirusVaultCommand
    {
    }

    [DataContract]
    public class AVServiceStateCommand
    {
    }
}
