using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.WaveformNavigator;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The buffer shown and the number held; once the capture stops, the arrows step through the
    /// buffers, and a click opens the waveform navigator's panel.
    /// </summary>
    public class WaveformBufferToolbarViewModel : PanelToolbarViewModelBase
    {
        private readonly WaveformBufferModel buffers;

        public WaveformBufferToolbarViewModel(WaveformBufferModel buffers, OptionsPanelViewModel optionsPanel, WaveformNavigatorOptionsPanelViewModel panel)
            : base(optionsPanel, panel)
        {
            this.buffers = buffers;
            Next = new ActionCommand(() => buffers.SelectedIndex++, () => !buffers.Capture.IsRunning && buffers.SelectedIndex < buffers.Count - 1);
            Previous = new ActionCommand(() => buffers.SelectedIndex--, () => !buffers.Capture.IsRunning && buffers.SelectedIndex > 0);
            buffers.Changed += OnBuffersChanged;
        }

        /// <summary>
        /// The number of the buffer shown, counting from one; 0 with none.
        /// </summary>
        public int CurrentIndex => buffers.SelectedIndex + 1;

        public int NumberElements => buffers.Count;

        public ICommand Next { get; }

        public ICommand Previous { get; }

        private void OnBuffersChanged()
        {
            Invalidate();
            this.RaiseCommandsCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                buffers.Changed -= OnBuffersChanged;
            base.Dispose(disposing);
        }
    }
}
