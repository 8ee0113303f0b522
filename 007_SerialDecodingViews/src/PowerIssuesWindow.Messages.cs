using System;
using Velbebex.Interfaces.DalDefinitions.Probes;

namespace SerialDecodingViews
{
    public partial class PowerIssuesWindow
    {
        /// <summary>
        /// The message key of the power state, named after it; a value that is not a power state
        /// gives the empty resource.
        /// </summary>
        static string MessageStringFromPowerState(object[] values)
        {
            if (values == null || values.Length != 1)
                throw new ArgumentException("Resource string not provided. ");
            return values[0] is ProbePowerState powerState ? "CommonTerms.ProbePower" + powerState : "CommonTerms.Empty";
        }
    }
}
