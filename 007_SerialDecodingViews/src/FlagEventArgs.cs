/*
 * Event data with one read-write flag that handlers can set.
 */
namespace SerialDecodingViews;

using System;

public class FlagEventArgs : EventArgs
{
    private bool _isSet;

    public bool IsSet
    {
        get => _isSet;
        set => _isSet = value;
    }
}
