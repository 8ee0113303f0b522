/*
 * Declares a delegate type that takes ViewportMemberEventArgs and returns nothing.
 */
namespace SerialDecodingViews
{
	internal delegate void GlyphChangedHandler(ViewportMemberEventArgs args);
}
