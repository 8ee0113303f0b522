/*
 * Event data that holds a single viewport member type, set once and readable only within this
 * assembly.
 */
namespace SerialDecodingViews;

using System;
using Velbebex.Interfaces.Viewports.Enums;

internal sealed class ViewportMemberEventArgs : EventArgs
{
    private readonly ViewportMemberType _memberType;

    internal ViewportMemberEventArgs(ViewportMemberType memberType)
    {
        _memberType = memberType;
    }

    internal ViewportMemberType MemberType => _memberType;
}
