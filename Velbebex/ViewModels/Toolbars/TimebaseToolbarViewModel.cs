/*
 * Summarises the timebase on the toolbar and steps its time per division by writing the engine's
 * TimePerDivisionIndex directly, bounded by the model's Choices. As a panel toolbar rather than a
 * timebase view model, it subscribes to the model's Changed itself. That event fires for engine
 * changes and for a switch between scope and spectrum views, and each time it invalidates the
 * properties and re-queries Next and Previous. The base class disposes the panel passed in along
 * with this toolbar.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Interfaces.Timebase;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Timebase;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The timebase on the toolbar: the time per division, stepped by its arrows, with the
    /// samples, sample rate and spectrum bins it gives; a click opens the timebase panel.
    /// </summary>
    public class TimebaseToolbarViewModel : PanelToolbarViewModelBase
    {
        private readonly TimebaseModel model;

        public TimebaseToolbarViewModel(TimebaseModel model, OptionsPanelViewModel optionsPanel, TimebaseOptionsPanelViewModel panel)
            : base(optionsPanel, panel)
        {
            this.model = model;
            // With 10 choices, Next is enabled for indices 0 to 8 and Previous for 1 to 9. The
            // index therefore stays inside Choices, and TimePerDivision can always look it up.
            Next = new ActionCommand(() => model.Engine.TimePerDivisionIndex++, () => model.Engine.TimePerDivisionIndex < model.Choices.Count - 1);
            Previous = new ActionCommand(() => model.Engine.TimePerDivisionIndex--, () => model.Engine.TimePerDivisionIndex > 0);
            model.Changed += OnModelChanged;
        }

        public EngineeringNumber Current => model.TimePerDivision;

        public EngineeringNumber DisplayValue => model.TimePerDivision;

        public int SampleQuantity => model.Engine.ActualSamples;

        public EngineeringNumber SampleRate => TimebaseModel.Number(model.Engine.SampleRate);

        public SampleMode SampleMode => model.SampleMode;

        /// <summary>
        /// HasFlag tests bits, so this is true for any mode value that includes the Ets bit.
        /// </summary>
        public bool IsUsingEts => SampleMode.HasFlag(SampleMode.Ets);

        public uint BinsNumber => model.Engine.SpectrumBins;

        public bool ScopeIsSelected => model.ScopeIsSelected;

        public ICommand Next { get; }

        public ICommand Previous { get; }

        /// <summary>
        /// Without this handler, the bound values and the arrows' enabled state would stay as first
        /// read.
        /// </summary>
        private void OnModelChanged()
        {
            Invalidate();
            this.RaiseCommandsCanExecuteChanged();
        }

        /// <summary>
        /// Removes its own handler first. The base then drops the options-panel subscription and
        /// disposes the panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
