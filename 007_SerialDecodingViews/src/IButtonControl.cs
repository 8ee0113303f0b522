using System;

namespace SerialDecodingViews
{
	/// <summary>
	/// A control whose clicks a command binding listens to.
	/// </summary>
	public interface IButtonControl
	{
		event EventHandler Clicked;
	}
}
