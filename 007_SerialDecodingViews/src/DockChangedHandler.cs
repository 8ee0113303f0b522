namespace SerialDecodingViews;

/// <summary>
/// Handles a header view's request to dock at a position.
/// </summary>
internal delegate void DockChangedHandler(DockChangedEventArgs args);
