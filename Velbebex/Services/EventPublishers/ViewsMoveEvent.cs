using Velbebex.Common.Types.Drawing;

namespace Velbebex.Services.EventPublishers
{
    /// <summary>
    /// Published while a member's tab is dragged by the pointer: the screen point, the tab and the
    /// window it is in.
    /// </summary>
    public class ViewsMoveEvent
    {
        public ViewsMoveEvent(int x, int y, object movedObject, object movedWindow)
        {
            Location = new Point(x, y);
            MovedObject = movedObject;
            MovedWindow = movedWindow;
        }

        public Point Location { get; }

        public object MovedObject { get; }

        public object MovedWindow { get; }
    }
}
