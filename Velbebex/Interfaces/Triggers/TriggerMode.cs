namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// When the engine starts a new capture: never waits (None), waits a while then captures
    /// anyway (Auto), waits for each trigger (Repeat), or stops after one triggered capture (Single).
    /// </summary>
    public enum TriggerMode
    {
        None,
        Auto,
        Repeat,
        Single,
    }
}
