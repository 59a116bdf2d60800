/*
 * Reads whether System Restore is on from the registry, and calls srclient.dll to switch it on and
 * to set restore points. Creating a restore point takes two SRSetRestorePointW calls. The first
 * begins a system change and returns a sequence number in StateManagerStatus. The second ends that
 * change and has to carry the same number.
 */
using System;
using System.Runtime.InteropServices;
using DoNotSpy10.service;

namespace DoNotSpy10.@global
{
    /// <summary>
    /// System Restore through the registry and srclient.dll: its state, switching it on, and
    /// creating a restore point.
    /// </summary>
    class SysRestore
    {
        private const int BeginSystemChange = 100;
        private const int EndSystemChange = 101;
        private const int ModifySettings = 12;

        /// <summary>
        /// The field order, the Unicode strings and Pack = 1 set the byte layout handed to
        /// SRSetRestorePointW. Description is marshalled as a fixed 256-character buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        private struct RestorePointInfo
        {
            public int EventType;
            public int RestorePointType;
            public long SequenceNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Description;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct StateManagerStatus
        {
            public int Status;
            public long SequenceNumber;
        }

        [DllImport("srclient.dll", EntryPoint = "EnableSR", CharSet = CharSet.Unicode)]
        private static extern int EnableSR(string drive);

        [DllImport("srclient.dll", EntryPoint = "SRSetRestorePointW", CharSet = CharSet.Unicode)]
        private static extern bool SRSetRestorePointW(ref RestorePointInfo restorePointInfo, out StateManagerStatus status);

        public static bool SystemRestoreIsEnabled()
        {
            var interval = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\SystemRestore", "RPSessionInterval", null);
            // Only an int value equal to 1 counts as enabled. A missing value, a value of another
            // type or any other number gives false.
            return interval is int && (int)interval == 1;
        }

        /// <summary>
        /// Returns the code of EnableSR for the system drive; 0 means done.
        /// </summary>
        public static int EnableSystemRestore()
        {
            // Turns the drive into a root path, for example "C:" becomes "C:\".
            return EnableSR(Environment.GetEnvironmentVariable("SystemDrive") + "\\");
        }

        /// <summary>
        /// Begins and ends a system change; true when both steps succeeded.
        /// </summary>
        public static bool CreateRestorePoint(string description)
        {
            try
            {
                // SequenceNumber stays 0 for the begin call; the native side fills in status.
                var info = new RestorePointInfo { EventType = BeginSystemChange, RestorePointType = ModifySettings, Description = description };
                StateManagerStatus status;
                if (!SRSetRestorePointW(ref info, out status))
                {
                    return false;
                }
                info.EventType = EndSystemChange;
                // The end call must name the change that the begin call opened, so it takes the
                // number from the first status.
                info.SequenceNumber = status.SequenceNumber;
                return SRSetRestorePointW(ref info, out status);
            }
            catch (Exception ex)
            {
                // Exceptions from the native calls, such as a missing DLL, are logged and turned
                // into false.
                LogService.LogError(ex);
                return false;
            }
        }
    }
}
