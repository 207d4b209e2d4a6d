/*
 * What the code needs to know about the platform it runs on, and the one platform step it takes:
 * on Windows a saved licence file is opened to the machine's users so that a non-admin user can
 * read and replace it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Unity.Licensing.Platform
{
    public interface IRuntimeInfo
    {
        bool IsWindows { get; }

        bool IsLinux { get; }

        bool IsMacOS { get; }
    }

    public class RuntimeInfo : IRuntimeInfo
    {
        public bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        public bool IsLinux => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

        public bool IsMacOS => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
    }

    public static class PlatformHelper
    {
        public static IRuntimeInfo RuntimeInfo { get; set; } = new RuntimeInfo();

        public static void EnsureNonAdminUserPermission(string path)
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            GrantUsersModify(path);
        }

        [SupportedOSPlatform("windows")]
        private static void GrantUsersModify(string path)
        {
            var file = new FileInfo(path);
            var security = file.GetAccessControl();
            var users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            security.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.Modify, AccessControlType.Allow));
            file.SetAccessControl(security);
        }
    }
}
