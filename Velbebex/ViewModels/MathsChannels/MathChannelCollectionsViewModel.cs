/*
 * Keeps two lists of maths channel rows, library and loaded, and one selected row that the scale,
 * offset, edit and delete commands act on. A channel is active while it is in the shared shown
 * collection. Create and Edit open a single tabbed editor on a channel. Its finish action either
 * adds the new channel as a loaded row or copies the draft back into the edited channel. Scale and
 * offset writes are clamped to fixed ranges and are dropped when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// The maths channels: those in the library and those loaded, which the editor creates. A
    /// checked channel is shown in the properties sheet. The chosen one can be edited, deleted,
    /// and scaled and offset within its ranges.
    /// </summary>
    public class MathChannelCollectionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Step sizes for the arrow commands, applied to the current value through the range's
        /// Step.
        /// </summary>
        private const double ScaleStep = 0.1;
        private const double OffsetStep = 0.1;

        private readonly ISynchronizedCollection<MathsChannelOptionsViewModel> shown;
        private readonly Func<IEnumerable<string>> inputChannelNames;
        private readonly Action showPanel;
        private MathLibraryChannelViewModel selected;
        private TabbedLightboxViewModel editor;
        private IDisposable editorClosing;
        /// <summary>
        /// Index for the next channel made here; it only grows, so deleting a channel does not free
        /// its index.
        /// </summary>
        private int nextChannelIndex;

        public MathChannelCollectionsViewModel(ISynchronizedCollection<MathsChannelOptionsViewModel> shown, Func<IEnumerable<string>> inputChannelNames, Action showPanel)
        {
            this.shown = shown;
            this.inputChannelNames = inputChannelNames;
            this.showPanel = showPanel;
            // The arrows are enabled only while a row is selected. Select raises CanExecuteChanged
            // so the buttons follow the selection.
            ScaleDownCommand = new ActionCommand(() => Scale = ScaleRange.Step(Scale, -ScaleStep), () => ScaleAndOffsetEnabled);
            ScaleUpCommand = new ActionCommand(() => Scale = ScaleRange.Step(Scale, ScaleStep), () => ScaleAndOffsetEnabled);
            OffsetDownCommand = new ActionCommand(() => Offset = OffsetRange.Step(Offset, -OffsetStep), () => ScaleAndOffsetEnabled);
            OffsetUpCommand = new ActionCommand(() => Offset = OffsetRange.Step(Offset, OffsetStep), () => ScaleAndOffsetEnabled);
            CreateNewMathChannelCommand = new ActionCommand(Create);
            // Edit and Delete also require a selected row.
            EditMathChannelCommand = new ActionCommand(() => Edit(selected), () => selected != null);
            DeleteMathChannelCommand = new ActionCommand(Delete, () => selected != null);
        }

        public ISynchronizedCollection<MathLibraryChannelViewModel> LibraryMathChannels { get; } = new SynchronizedCollection<MathLibraryChannelViewModel>();

        public ISynchronizedCollection<MathLibraryChannelViewModel> LoadedMathChannels { get; } = new SynchronizedCollection<MathLibraryChannelViewModel>();

        public bool ScaleAndOffsetEnabled => selected != null;

        public Range<EngineeringNumber> ScaleRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(0.1, EngineeringUnit.Empty), new EngineeringNumber(10, EngineeringUnit.Empty));

        public EngineeringNumber Scale
        {
            // Reads null when no row is selected.
            get => selected?.Channel.Scale;
            // The value is clamped into ScaleRange, 0.1 to 10, so 25 is stored as 10.
            set => SetOnSelected(() => selected.Channel.Scale = ScaleRange.Clamp(value.Value));
        }

        public Range<EngineeringNumber> OffsetRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(-10, EngineeringUnit.Empty), new EngineeringNumber(10, EngineeringUnit.Empty));

        public EngineeringNumber Offset
        {
            get => selected?.Channel.Offset;
            set => SetOnSelected(() => selected.Channel.Offset = OffsetRange.Clamp(value.Value));
        }

        public ICommand ScaleDownCommand { get; }

        public ICommand ScaleUpCommand { get; }

        public ICommand OffsetDownCommand { get; }

        public ICommand OffsetUpCommand { get; }

        public ICommand CreateNewMathChannelCommand { get; }

        public ICommand EditMathChannelCommand { get; }

        public ICommand DeleteMathChannelCommand { get; }

        /// <summary>
        /// The editor open, or null.
        /// </summary>
        public TabbedLightboxViewModel Editor
        {
            get => editor;
            private set => SetProperty(ref editor, value);
        }

        /// <summary>
        /// A channel counts as active while it is in the shown collection.
        /// </summary>
        internal bool IsActive(MathsChannelOptionsViewModel channel) => shown.Contains(channel);

        internal void SetActive(MathsChannelOptionsViewModel channel, bool active)
        {
            // Contains is checked first so a channel set active twice is still shown once.
            if (!active)
                shown.Remove(channel);
            else if (!shown.Contains(channel))
                shown.Add(channel);
        }

        internal void Select(MathLibraryChannelViewModel row)
        {
            // The old row is unmarked before the new one is marked, so at most one row carries
            // Selected. Passing null clears the selection.
            if (selected != null)
                selected.Selected = false;
            selected = row;
            if (row != null)
                row.Selected = true;
            // Scale and Offset are raised again because their getters read through the selected
            // row.
            RaisePropertyChanged(nameof(ScaleAndOffsetEnabled));
            RaisePropertyChanged(nameof(Scale));
            RaisePropertyChanged(nameof(Offset));
            this.RaiseCommandsCanExecuteChanged();
        }

        internal void Edit(MathLibraryChannelViewModel row)
        {
            Select(row);
            // Edits go to a draft with index -1 and no panel action. The real channel changes only
            // when finish copies the draft back.
            var draft = new MathsChannelOptionsViewModel(-1, null);
            draft.CopyFrom(row.Channel);
            // The edited channel is passed so the name check lets it keep its own name.
            Open(draft, row.Channel, () => row.Channel.CopyFrom(draft));
        }

        /// <summary>
        /// Puts a copy of the loaded channel in the library.
        /// </summary>
        internal void SaveToLibrary(MathLibraryChannelViewModel row)
        {
            // The copy gets a fresh index and the panel action, then a name no channel has: "Sum"
            // becomes "Sum 2", or "Sum 3" if that is taken too.
            var copy = NewChannel();
            copy.CopyFrom(row.Channel);
            copy.Name = UniqueName(row.Channel.Name);
            LibraryMathChannels.Add(new MathLibraryChannelViewModel(copy, false, this));
        }

        private void Create()
        {
            var channel = NewChannel();
            new MathsChannelRangeViewModel(channel).ResetToBestGuess();
            // Nothing is added until finish runs. Then the channel becomes a loaded row, is made
            // active and is selected.
            Open(channel, null, () =>
            {
                var row = new MathLibraryChannelViewModel(channel, true, this);
                LoadedMathChannels.Add(row);
                row.Active = true;
                Select(row);
            });
        }

        private void Delete()
        {
            // The row is captured before Select(null) clears the selection.
            var row = selected;
            Select(null);
            // A row sits in one of the two lists; if it is not in the loaded list, it is taken
            // from the library.
            if (!LoadedMathChannels.Remove(row))
                LibraryMathChannels.Remove(row);
            // The channel leaves the shown collection before the row and the channel are disposed.
            shown.Remove(row.Channel);
            row.Dispose();
            row.Channel.Dispose();
        }

        private void Open(MathsChannelOptionsViewModel draft, MathsChannelOptionsViewModel edited, Action finish)
        {
            // Any editor already open is closed and disposed first, so at most one exists.
            CloseEditor();
            // The details tab accepts a name that no channel in either list has, except the one
            // being edited (null for a new channel). Input channel names are read now, when the
            // editor opens.
            var tabs = new ValidatingTabViewModelBase[]
            {
                new MathsChannelFormulaViewModel(draft, inputChannelNames()),
                new MathsChannelDetailsViewModel(draft, name => AllChannels().All(c => c == edited || c.Name != name)),
            };
            Editor = new TabbedLightboxViewModel(tabs, finish);
            // When the editor reports IsClosed, CloseEditor tears it down. The subscription is
            // kept so CloseEditor can dispose it.
            editorClosing = Editor.AttachMethodUp(() => Editor.IsClosed, closed => CloseEditor());
            // The modal is shown only when a dialog service is registered; without one, Editor is
            // still set.
            if (VelbebexIoC.Default.IsRegistered<IDialogService>())
                VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(Editor);
        }

        private void CloseEditor()
        {
            if (Editor == null)
                return;
            // The closing subscription, the tabs and then the editor are disposed.
            editorClosing.Dispose();
            foreach (var tab in Editor.ViewModels)
                tab.Dispose();
            Editor.Dispose();
            // Clearing Editor raises its change and makes later calls return early.
            Editor = null;
        }

        private MathsChannelOptionsViewModel NewChannel() => new MathsChannelOptionsViewModel(nextChannelIndex++, showPanel);

        /// <summary>
        /// Library rows first, then loaded rows; used for the name checks.
        /// </summary>
        private IEnumerable<MathsChannelOptionsViewModel> AllChannels() => LibraryMathChannels.Concat(LoadedMathChannels).Select(row => row.Channel);

        private string UniqueName(string name)
        {
            var unique = name;
            // Numbers start at 2 and rise until no channel in either list has the name.
            for (var number = 2; AllChannels().Any(c => c.Name == unique); number++)
                unique = name + " " + number;
            return unique;
        }

        private void SetOnSelected(Action set, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Writes with no selection are dropped. CallerMemberName supplies Scale or Offset as
            // the property to raise.
            if (selected == null)
                return;
            set();
            RaisePropertyChanged(propertyName);
        }
    }
}
