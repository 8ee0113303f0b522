using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>
    /// The side panel of the save window: a picture of the capture (blank: the stand-in device
    /// captures nothing) and notes saved with it.
    /// </summary>
    public class TestAndMeasurementDialogComponentViewModel : ViewModelBase
    {
        private string notes = string.Empty;

        public IImage Image { get; } = new BlankImage(1, 1);

        public string Notes
        {
            get => notes;
            set => SetProperty(ref notes, value ?? string.Empty);
        }
    }
}
