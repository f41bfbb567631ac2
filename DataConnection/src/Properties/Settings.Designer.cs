namespace DataConnection.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;

    /// <summary>
    /// Application settings of this library.
    /// </summary>
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

        public Settings()
        {
        }

        public static Settings Default
        {
            get { return defaultInstance; }
        }
    }
}
