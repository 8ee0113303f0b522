using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// A measurement that can be added; adding it puts it in the grid.
    /// </summary>
    public class MeasurementAddViewModel : ViewModelBase
    {
        public MeasurementAddViewModel(MeasurementKind kind, System.Action<MeasurementKind> add)
        {
            Kind = kind;
            AddMeasurementCommand = new ActionCommand(() => add(kind));
        }

        public MeasurementKind Kind { get; }

        public string Name => Kind.ToString();

        public int MeasurementSortOrder => (int)Kind;

        public ICommand AddMeasurementCommand { get; }
    }
}
