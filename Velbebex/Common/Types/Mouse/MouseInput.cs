using Velbebex.Common.Types.Drawing;

namespace Velbebex.Common.Types.Mouse
{
    /// <summary>
    /// A mouse input at a point of a view: its buttons and, for the wheel, the scroll amount.
    /// </summary>
    public class MouseInput
    {
        public MouseInput(Point location, MouseButtons buttons, int delta)
        {
            Location = location;
            Buttons = buttons;
            Delta = delta;
        }

        public Point Location { get; }

        public MouseButtons Buttons { get; }

        public int Delta { get; }

        public bool Is(MouseButtons buttons) => (Buttons & buttons) == buttons;
    }
}
