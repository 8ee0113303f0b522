namespace SerialDecodingViews {
	public partial class ThemedButton {
		/// <summary>
		/// A button titled and pictured by the resources the two keys name.
		/// </summary>
		public ThemedButton (string titleKey, string imageKey) : this ()
		{
			this.TitleKey = titleKey;
			this.ImageKey = imageKey;
		}
	}
}
