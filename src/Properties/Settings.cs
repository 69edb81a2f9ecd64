namespace LRDisplay.Properties {
    
    /// <summary>
    /// Under Mono, Save writes a setting that still holds its default as an empty value, so each
    /// such setting is assigned to itself before a save and is then written as it stands.
    /// </summary>
    internal sealed partial class Settings {
        
        public Settings() {
            this.SettingsSaving += this.SettingsSavingEventHandler;
        }
        
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) {
            foreach (global::System.Configuration.SettingsProperty property in this.Properties) {
                object value = this[property.Name];
                if (this.PropertyValues[property.Name].UsingDefaultValue) {
                    this[property.Name] = value;
                }
            }
        }
    }
}
