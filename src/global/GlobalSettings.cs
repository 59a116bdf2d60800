/*
 * Holds process-wide static configuration and a one-time snapshot of the host system.
 * GlobalSettings is a set of static fields: developer switches, a view-mode choice, names used for
 * the registry and licensing, a rearm limit, two translated message strings and two public RSA
 * keys. Sys builds one shared instance, SysInfo, when the type is first touched. Its constructor
 * reads architecture, release id and build number from the registry and maps the OS version to a
 * SupportedSystem code. IsInternetAvailable is a static wrapper over the WinINet connection check.
 */
using System;
using System.Runtime.InteropServices;
using DoNotSpy10.model;
using DoNotSpy10.service;

namespace DoNotSpy10.@global
{
    class GlobalSettings
    {
        public static bool DevAllowOtherOs = false;
        public static bool DevFakeBuildNumber = false;
        public static int DevFakeBuild = 18363;
        public static int ColumnsOfSingleSettingTweak = 20;
        /// <summary>
        /// Chooses which of the two view controls XmlSettingsService reads and updates; true
        /// selects the ListView branch in each of its methods.
        /// </summary>
        public static bool UseListViewInsteadOfTreeView = true;
        public static string ProductNameRegistry = "DoNotSpy10";
        public static string ProductNameLicense = "DoNotSpy10";
        public static int RearmLimit = 10;
        /// <summary>
        /// Translated once, when GlobalSettings is first used, so a later language change does not
        /// update these two strings.
        /// </summary>
        public static string MessageTextGraceExpired = LocalizationService.GetTranslation("Msg_Text_GraceExpired");
        public static string MessageTitleGraceExpired = LocalizationService.GetTranslation("Msg_Title_GraceExpired");

        /// <summary>
        /// Public RSA keys in the RSAKeyValue XML form accepted by RSA.FromXmlString; each holds
        /// only a modulus and an exponent, with no private part.
        /// </summary>
        public static string PublicRSAKeyNonProVersion =
            @"<RSAKeyValue><Modulus>4JHhSZGoJOwe8OVhQ1kFWd/RAtPwwcPg0wc3v0zGZfdOmJ8OOHwz7J99vil9nwxjb6F4c5GPQchoS8xUNDr/GQFgI4XANsoD4rI+qAyVcYso6bbr1ZAxsH3HtaSuuf1aNEebSTvhA3yrWYjErJt/lEHmXvfvomkm9jHuBxg45t0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public static string PublicRSAKeyProVersion =
            @"<RSAKeyValue><Modulus>uKlALNuh9+tIzUXVO9bTIqbptZjNqqdyVNHLhthLWlvN6SXKw4rxWaqhI+oO/JObv/r/gJvC8OuNYrMRA4TDUJ3FzIAZIHGHSdvI4WR04Sz8y4L2p2kvDSrekzFLszUvRhCbZET/mJD4LEnufuLHop623VtK++fL3A/3wrv/7M0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
    }

    class Sys
    {
        /// <summary>
        /// Created during type initialization, so the registry reads in the constructor run once
        /// per process, on the first access to Sys.
        /// </summary>
        public static Sys SysInfo = new Sys();
        /// <summary>
        /// A field rather than a property, so the constructor's member assignments change the
        /// stored struct itself; through a property they would not compile.
        /// </summary>
        public Inf Info;

        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        public struct Inf
        {
            public string Architecture { get; set; }
            public int Os { get; set; }
            public string ReleaseId { get; set; }
            public int Build { get; set; }
        }

        public Sys()
        {
            Info = new Inf();
            // Any failure is logged and leaves the Inf members not yet assigned at their defaults:
            // null for strings and zero for numbers.
            try
            {
                // Get Architecture.                
                Info.Architecture = Microsoft
                    .Win32
                    .Registry
                    .GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment", "PROCESSOR_ARCHITECTURE", "-1")
                    .ToString();

                // If the value name is absent GetValue returns the "-1" default; if the key itself
                // is absent it returns null, ToString throws, and the constructor ends in the
                // catch.
                Info.ReleaseId = Microsoft
                    .Win32
                    .Registry
                    .GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ReleaseId", "-1")
                    .ToString();

                int number = 0;
                // A failed parse leaves number at 0, while a missing value parses the "-1" default
                // to -1; a stored "18363" gives 18363.
                int.TryParse(Microsoft
                        .Win32
                        .Registry
                        .GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "CurrentBuildNumber", "-1")
                        .ToString(), out number);

                Info.Build = number;

                int majorVersion = System.Environment.OSVersion.Version.Major;
                int minorVersion = System.Environment.OSVersion.Version.Minor;

                // Maps major.minor to its SupportedSystem code; anything else gives Any.
                if (majorVersion == 5 && (minorVersion == 1 || minorVersion == 2))
                {
                    Info.Os = (int)SupportedSystem.WindowsXp;
                }
                else if (majorVersion == 6 && (minorVersion == 0))
                {
                    Info.Os = (int)SupportedSystem.WindowsVista;
                }
                else if (majorVersion == 6 && (minorVersion == 1))
                {
                    Info.Os = (int)SupportedSystem.Windows7;
                }
                else if (majorVersion == 6 && (minorVersion == 2))
                {
                    Info.Os = (int)SupportedSystem.Windows8;
                }
                else if (majorVersion == 6 && (minorVersion == 3))
                {
                    Info.Os = (int)SupportedSystem.Windows81;
                }
                else if (majorVersion == 10 && (minorVersion == 0))
                {
                    Info.Os = (int)SupportedSystem.Windows10;
                }
                else
                {
                    Info.Os = (int)SupportedSystem.Any;
                }
            }
            catch (Exception e)
            {
                LogService.LogError(e);
            }
        }

        public static bool IsInternetAvailable()
        {
            int description;
            // The out flags are discarded and the reserved argument must be 0; only the Boolean
            // result is returned.
            return InternetGetConnectedState(out description, 0);
        }
    }
}
