namespace SerialDecodingViews {
	public partial class ThemedButton {
		/// <summary>
		/// A button titled and pictured by the resources the keys name; without a title key it
		/// shows the default title's resource.
		/// </summary>
		public ThemedButton (string titleKey, string imageKey, string defaultTitleKey) : this (string.IsNullOrEmpty (titleKey) ? defaultTitleKey : titleKey, imageKey)
		{
		}
	}
}
