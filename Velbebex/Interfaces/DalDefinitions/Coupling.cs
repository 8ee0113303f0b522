namespace Velbebex.Interfaces.DalDefinitions
{
    /// <summary>
    /// A channel's input coupling. The names of the choices are not known; each is named by its
    /// number, as the toolbar's text for it is (Toolbars.ChannelCouplingChoiceNText).
    /// </summary>
    public enum Coupling
    {
        Choice0,
        Choice1,
        Choice2,
        Choice3,
        Choice4,
        Choice5,
        Choice6,
    }
}
