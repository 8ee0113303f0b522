namespace Velbebex.ViewModels.Dialogs.ProbeMismatch
{
    /// <summary>
    /// How a channel's probe compares with the probe expected of it.
    /// </summary>
    public enum ProbeMatchItemState
    {
        Match,
        Mismatch,
        RangeMismatch,
        Incompatible,
        Undefined,
        NotAvailable,
    }
}
