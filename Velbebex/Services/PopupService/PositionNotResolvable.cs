using System;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// No placement of the popup's settings keeps it on the screen.
    /// </summary>
    public class PositionNotResolvable : Exception
    {
        public PositionNotResolvable(string message)
            : base(message)
        {
        }
    }
}
