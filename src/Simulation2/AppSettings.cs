namespace Simulation2 {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
	internal sealed class AppSettings : global::System.Configuration.ApplicationSettingsBase {
		public static AppSettings GetInstance() {
			return global::Simulation2.AppSettings.defaultInstance;
		}
		
		private static AppSettings defaultInstance = ((AppSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AppSettings())));
	}
}
