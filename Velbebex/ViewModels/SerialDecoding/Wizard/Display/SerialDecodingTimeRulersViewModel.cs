/*
 * Shows the decoder's between-time-rulers flag as on and off states set by commands, and holds a
 * choice among the engine's views.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>
    /// Whether the decoder decodes only between the time rulers, and of which view.
    /// </summary>
    public class SerialDecodingTimeRulersViewModel : ViewModelBase
    {
        private readonly SerialDecoder decoder;
        private string currentView;

        public SerialDecodingTimeRulersViewModel(SerialDecoder decoder, SerialDecodingEngine engine)
        {
            this.decoder = decoder;
            // The views are copied from the engine once, when this is built.
            Views = new ObservableCollection<string>(engine.Views);
            // Starts on the first view, or on null when the engine has none.
            currentView = Views.FirstOrDefault();
            SetOn = new ActionCommand(() => Set(true));
            SetOff = new ActionCommand(() => Set(false));
        }

        public bool IsOn => decoder.BetweenTimeRulers;

        public bool IsOff => !decoder.BetweenTimeRulers;

        public ICommand SetOn { get; }

        public ICommand SetOff { get; }

        public ObservableCollection<string> Views { get; }

        public string CurrentView
        {
            get => currentView;
            set
            {
                // A value not among the views, null included, is ignored; the chosen view is kept
                // only here and is not written to the decoder.
                if (Views.Contains(value))
                    SetProperty(ref currentView, value);
            }
        }

        private void Set(bool on)
        {
            // An unchanged flag returns early; otherwise both opposite properties are raised.
            if (decoder.BetweenTimeRulers == on)
                return;
            decoder.BetweenTimeRulers = on;
            RaisePropertyChanged(nameof(IsOn));
            RaisePropertyChanged(nameof(IsOff));
        }
    }
}
