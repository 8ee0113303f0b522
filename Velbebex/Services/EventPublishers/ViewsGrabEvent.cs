using Velbebex.Common.Types.Drawing;

namespace Velbebex.Services.EventPublishers
{
    /// <summary>
    /// Published while a member's tab is pressed by the pointer: the screen point, the tab and the
    /// window it is in.
    /// </summary>
    public class ViewsGrabEvent
    {
        public ViewsGrabEvent(int x, int y, object grabbedObject, object grabbedWindow)
        {
            Location = new Point(x, y);
            GrabbedObject = grabbedObject;
            GrabbedWindow = grabbedWindow;
        }

        public Point Location { get; }

        public object GrabbedObject { get; }

        public object GrabbedWindow { get; }
    }
}
