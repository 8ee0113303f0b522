/*
 * Carries, unchangeably, a header view and the dock position it moved to, exposed as Panel and
 * Position for event handlers.
 */
namespace SerialDecodingViews;

using System;
using Velbebex.Common.Types.Views;

internal sealed class DockChangedEventArgs : EventArgs
{
    private readonly DockPosition _position;
    private readonly MemberHeaderView _sender;

    public DockChangedEventArgs(MemberHeaderView sender, DockPosition position)
    {
        _sender = sender;
        _position = position;
    }

    public DockPosition Position => _position;

    public MemberHeaderView Panel => _sender;
}
