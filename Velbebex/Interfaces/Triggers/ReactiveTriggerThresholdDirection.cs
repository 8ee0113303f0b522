namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// How the signal crosses the trigger threshold: edges for one threshold, entering or leaving
    /// for a window of two.
    /// </summary>
    public enum ReactiveTriggerThresholdDirection
    {
        Rising,
        Falling,
        RisingOrFalling,
        Enter,
        Exit,
        EnterOrExit,
    }
}
