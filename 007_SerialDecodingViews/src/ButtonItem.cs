namespace SerialDecodingViews
{
	/// <summary>
	/// A button of a group, one of which is selected.
	/// </summary>
	public interface ButtonItem
	{
		bool IsSelected { get; }
	}
}
