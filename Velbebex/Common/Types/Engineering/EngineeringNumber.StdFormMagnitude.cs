using System;

namespace Velbebex.Common.Types.Engineering
{
    public partial class EngineeringNumber
    {
        /// <summary>
        /// The coefficient of the value in standard form (the 1.5 of 1.5 × 10³); zero for zero.
        /// </summary>
        public double StdFormMagnitude
        {
            get
            {
                if (Value == 0 || double.IsNaN(Value) || double.IsInfinity(Value))
                    return Value;
                return Value / Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(Value))));
            }
        }
    }
}
