/*
 * Creates the single Settings instance returned by Settings.Default, wrapped by
 * ApplicationSettingsBase.Synchronized.
 */
using System.Configuration;

namespace DirectoryAutoBackUp.Properties {
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
    }
}
