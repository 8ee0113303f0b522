// Stand-in for the macOS framework type AppKit.NSCompositingOperation, headless.
namespace AppKit
{
    public enum NSCompositingOperation : ulong
    {
        SourceOver = 2,
    }
}
