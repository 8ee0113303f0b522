using Velbebex.Common.Types.Drawing;

namespace Velbebex.Services.EventPublishers
{
    /// <summary>
    /// Published when a member's tab is let go: the screen point and the tab, which docks where it
    /// was dropped.
    /// </summary>
    public class ViewsDropEvent
    {
        public ViewsDropEvent(int x, int y, object toBeDocked)
        {
            Location = new Point(x, y);
            ToBeDocked = toBeDocked;
        }

        public Point Location { get; }

        public object ToBeDocked { get; }
    }
}
