// Stand-in for the macOS framework type AppKit.NSWindowLevel, headless.
namespace AppKit
{
    public enum NSWindowLevel : long
    {
        Normal = 0,
        Floating = 3,
        ModalPanel = 8,
        PopUpMenu = 101,
    }
}
