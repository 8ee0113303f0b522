using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Interfaces.Triggers;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Triggers;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The trigger's summary on the toolbar: mode, type, source, direction, thresholds and
    /// pre-trigger; its arrows step the first threshold, and a click opens the trigger panel.
    /// </summary>
    public class TriggerOptionsToolbarViewModel : PanelToolbarViewModelBase
    {
        private readonly TriggerModel model;
        private readonly TriggerOptionsPanelViewModel panel;

        public TriggerOptionsToolbarViewModel(TriggerModel model, OptionsPanelViewModel optionsPanel)
            : this(model, optionsPanel, new TriggerOptionsPanelViewModel(model))
        {
        }

        private TriggerOptionsToolbarViewModel(TriggerModel model, OptionsPanelViewModel optionsPanel, TriggerOptionsPanelViewModel panel)
            : base(optionsPanel, panel)
        {
            this.model = model;
            this.panel = panel;
            model.Changed += OnModelChanged;
        }

        public TriggerMode Mode => model.Mode;

        public TriggerType Type => model.Type;

        public string Source => model.Source;

        public ReactiveTriggerThresholdDirection Direction => model.Direction;

        public EngineeringNumber Threshold1 => panel.TriggerThreshold1VM.Threshold1;

        public EngineeringNumber Threshold2 => panel.TriggerThreshold2VM.Threshold2;

        /// <summary>
        /// The part of the capture before the trigger, as a percentage.
        /// </summary>
        public EngineeringNumber Offset => panel.TriggerPreTriggerVM.PreTrigger;

        /// <summary>
        /// The colour the source is drawn in; the stand-in device gives its inputs no colours,
        /// so every source shows white.
        /// </summary>
        public Color Color => Color.FromArgb(255, 255, 255, 255);

        public bool HasThreshold2 => model.HasThreshold2;

        public bool IsTriggerOn => model.IsOn;

        /// <summary>
        /// Whether the thresholds can be stepped from the toolbar.
        /// </summary>
        public bool Available => model.IsOn;

        public ICommand NextThreshold => panel.TriggerThreshold1VM.NextThreshold;

        public ICommand PreviousThreshold => panel.TriggerThreshold1VM.PreviousThreshold;

        private void OnModelChanged(string setting)
        {
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
