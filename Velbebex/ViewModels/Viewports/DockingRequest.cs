using System;
using Velbebex.Common.Types.Views;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// A member dropped on a viewport: which member, and where in the viewport it docks.
    /// </summary>
    public class DockingRequest
    {
        public DockingRequest(Guid memberId, DockPosition position)
        {
            MemberId = memberId;
            Position = position;
        }

        public Guid MemberId { get; }

        public DockPosition Position { get; }
    }
}
