// Stand-in for the macOS framework type AppKit.NSCellImagePosition, headless.
namespace AppKit
{
    public enum NSCellImagePosition : ulong
    {
        NoImage,
        ImageOnly,
        ImageLeft,
        ImageRight,
        ImageBelow,
        ImageAbove,
        ImageLeading = 7,
        ImageTrailing,
    }
}
