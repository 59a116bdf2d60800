/*
 * Describes one registry value that a tweak writes: the key path, the value name, the data for the
 * enabled and for the disabled state, the value kind and the target hive. The enabled and disabled
 * data are typed as object so that each can match whatever ValueType names.
 */
using System;

namespace DoNotSpy10.model
{
    class RegistrySetting
    {
        public string RegistryKey { get; set; }
        public string RegistryValue { get; set; }
        public object ValueDataEnabled { get; set; }
        public object ValueDataDisabled { get; set; }
        public bool SettingEnabled { get; set; }
        public RegistryValueType ValueType { get; set; }
        public OverridingRegistryHive OverridingHive { get; set; }

        /// <summary>
        /// SettingEnabled is not set here and starts as false.
        /// </summary>
        public RegistrySetting(string registryKey, string registryValue, object valueDataEnabled, object valueDataDisabled, RegistryValueType valueType, OverridingRegistryHive overridingHive)
        {
            RegistryKey = registryKey;
            RegistryValue = registryValue;
            ValueDataEnabled = valueDataEnabled;
            ValueDataDisabled = valueDataDisabled;
            ValueType = valueType;
            OverridingHive = overridingHive;
        }
    }
}
