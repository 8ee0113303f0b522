namespace Velbebex.Interfaces.DalDefinitions.Probes
{
    /// <summary>
    /// A probe's power: enough, too little, or none.
    /// </summary>
    public enum ProbePowerState
    {
        Powered,
        Insufficient,
        Disconnected
    }
}
