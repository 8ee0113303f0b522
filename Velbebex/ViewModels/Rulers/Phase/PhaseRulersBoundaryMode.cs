namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>
    /// The span the phase rulers divide: a full turn from zero, a turn centred on zero, or the
    /// custom lower and upper bounds.
    /// </summary>
    public enum PhaseRulersBoundaryMode
    {
        ZeroTo360,
        Minus180To180,
        Custom,
    }
}
