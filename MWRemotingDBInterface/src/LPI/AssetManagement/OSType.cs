/*
 * Declares the operating system kind that IClientNwkScan.IPUpdated reports. No code here names
 * one of its values.
 */
namespace LPI.AssetManagement
{
    public enum OSType
    {
    }
}
