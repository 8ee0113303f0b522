using System.Linq;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Clipboard;

namespace SerialDecodingViews
{
    /// <summary>
    /// The general pasteboard: the copy tools' graph image and text replace what it held.
    /// </summary>
    public class ClipboardService : IClipboardService
    {
        /// <summary>
        /// The main window's first graph shown, cached into a bitmap of its size.
        /// </summary>
        public void CopyGraphImage()
        {
            var graph = FindGraph((VelbebexIoC.Default.Resolve<IViewLocator>().MainView as NSWindow)?.ContentView);
            if (graph == null)
                return;
            var bitmap = graph.BitmapImageRepForCachingDisplayInRect(graph.Bounds);
            graph.CacheDisplay(graph.Bounds, bitmap);
            var image = new NSImage(bitmap.Size);
            image.AddRepresentation(bitmap);
            NSPasteboard.GeneralPasteboard.ClearContents();
            NSPasteboard.GeneralPasteboard.WriteObjects(new INSPasteboardWriting[] { image });
        }

        public void CopyText(string text)
        {
            NSPasteboard.GeneralPasteboard.ClearContents();
            NSPasteboard.GeneralPasteboard.SetStringForType(text, NSPasteboard.NSPasteboardTypeString);
        }

        private static GraphCanvasView FindGraph(NSView view)
        {
            if (view == null || view.Hidden)
                return null;
            return view as GraphCanvasView ?? view.Subviews.Select(FindGraph).FirstOrDefault(graph => graph != null);
        }
    }
}
