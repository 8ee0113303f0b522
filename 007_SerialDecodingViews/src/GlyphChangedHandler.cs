using Velbebex.Common.Types.Views;

namespace SerialDecodingViews
{
	internal delegate void GlyphChangedHandler(GlyphShape glyph);
}
