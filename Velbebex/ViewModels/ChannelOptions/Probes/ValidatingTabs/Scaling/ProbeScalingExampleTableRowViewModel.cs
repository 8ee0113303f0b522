using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>
    /// One example of the scaling equation: a voltage at the probe's tip and what it reads as.
    /// </summary>
    public class ProbeScalingExampleTableRowViewModel : ViewModelBase
    {
        private string outputValue;

        public ProbeScalingExampleTableRowViewModel(double input, string inputValue)
        {
            Input = input;
            InputValue = inputValue;
        }

        public double Input { get; }

        public string InputValue { get; }

        public string OutputValue
        {
            get => outputValue;
            set => SetProperty(ref outputValue, value);
        }
    }
}
