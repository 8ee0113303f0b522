namespace Velbebex.Common.Types.Engineering
{
    public partial class EngineeringNumber
    {
        /// <summary>
        /// True when the value is a finite number.
        /// </summary>
        public bool IsValid => !double.IsNaN(Value) && !double.IsInfinity(Value);
    }
}
