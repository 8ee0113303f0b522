using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// A spectrum axis option: it can be changed only while the axis settings enable it.
    /// </summary>
    public abstract class SpectrumOptionViewModelBase : ViewModelBase
    {
        private bool isEnabled = true;

        public bool IsEnabled
        {
            get => isEnabled;
            internal set
            {
                if (SetProperty(ref isEnabled, value))
                    OnEnabledChanged();
            }
        }

        protected virtual void OnEnabledChanged()
        {
        }
    }
}
