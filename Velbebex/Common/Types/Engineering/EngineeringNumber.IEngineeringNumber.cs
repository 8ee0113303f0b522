namespace Velbebex.Common.Types.Engineering
{
    public partial class EngineeringNumber : IEngineeringNumber
    {
    }
}
