/*
 * Describes one tweak: an id, a category, the OS codes and build range it applies to, reboot,
 * admin and policy-warning flags, a recommendation, platform, product and license requirements,
 * and the list of registry settings it changes. The constructor fills all of these, but not
 * TweakEnabled, Title, Text or SupportedOnThisMachine, which start as false or null until other
 * code sets them.
 */
using System.Collections.Generic;

namespace DoNotSpy10.model
{
    class RegistryTweak
    {
        public int Id { get; set; }
        public Category Category { get; set; }
        public SupportedSystem[] OperatingSystem { get; set; }
        public bool RequiresReboot { get; set; }
        public bool ShowsGpoWarning { get; set; }
        public Recommendation Recommendation { get; set; }
        public List<RegistrySetting> RegistrySettings { get; set; }
        public bool TweakEnabled { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public bool RequiresAdminRights { get; set; }
        public int SupportedBuildAfter { get; set; }
        public int SupportedBuildBefore { get; set; }
        public bool SupportedOnThisMachine { get; set; }
        public RegistryPlatform RegistryPlatform { get; set; }
        public SupportedProduct SupportedProduct { get; set; }
        public SupportedUserLicense SupportedUserLicense { get; set; }


        /// <summary>
        /// The settings list and the OS array are stored as given, not copied, so later changes
        /// made through the caller's references show up in this tweak.
        /// </summary>
        public RegistryTweak(int id, Category category, SupportedSystem[] operatingSystems, bool requiresReboot, bool showsGpoWarning, Recommendation recommendation, List<RegistrySetting> registrySettings, bool requiresAdminRights, int supportedBuildAfter, int supportedBuildBefore, RegistryPlatform registryPlatform, SupportedProduct supportedProduct, SupportedUserLicense supportedUserLicense)
        {
            Id = id;
            Category = category;
            OperatingSystem = operatingSystems;
            RequiresReboot = requiresReboot;
            ShowsGpoWarning = showsGpoWarning;
            Recommendation = recommendation;
            RegistrySettings = registrySettings;
            RequiresAdminRights = requiresAdminRights;
            SupportedBuildAfter = supportedBuildAfter;
            SupportedBuildBefore = supportedBuildBefore;
            RegistryPlatform = registryPlatform;
            SupportedProduct = supportedProduct;
            SupportedUserLicense = supportedUserLicense;
        }
    }
}
