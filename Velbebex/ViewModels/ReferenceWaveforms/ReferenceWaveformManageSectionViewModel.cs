/*
 * Keeps ReferenceWaveformChoices in step with the shared list: the CollectionChanged handler
 * removes and disposes choices whose references have left, and adds a choice for each new
 * reference. A subscription to the list's Selected property marks the matching choice and raises
 * IsManageEnabled, which both commands use as their CanExecute check. The save dialog calls Save
 * with the chosen path, which writes the selected waveform there. Remove deletes the selection
 * through the list. Dispose detaches the handler and the subscription, and disposes the properties
 * view model.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// The manage section: a choice for each reference waveform, the chosen one's properties, and
    /// saving or removing it. Managing is open while one is chosen.
    /// </summary>
    public class ReferenceWaveformManageSectionViewModel : ViewModelBase
    {
        private readonly ReferenceWaveformListViewModel references;
        private readonly IDisposable selectionChanges;

        public ReferenceWaveformManageSectionViewModel(ReferenceWaveformListViewModel references)
        {
            this.references = references;
            ReferenceWaveformPropertiesVm = new ReferenceWaveformPropertiesViewModel(references);
            // The save dialog is handed Save as its callback, so the path it collects arrives
            // there.
            SaveCommand = new ActionCommand(() => VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new SaveDialogViewModel(Save)), () => IsManageEnabled);
            RemoveCommand = new ActionCommand(references.RemoveSelected, () => IsManageEnabled);
            ((INotifyCollectionChanged)references.Items).CollectionChanged += OnReferencesChanged;
            selectionChanges = references.WhenPropertyChanged.Subscribe(name =>
            {
                if (name != nameof(ReferenceWaveformListViewModel.Selected))
                    return;
                // Every item added to this collection by this class is a
                // ReferenceWaveformChoiceViewModel, which this loop relies on.
                foreach (ReferenceWaveformChoiceViewModel choice in ReferenceWaveformChoices)
                    choice.IsSelected = choice.Reference == references.Selected;
                RaisePropertyChanged(nameof(IsManageEnabled));
            });
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> ReferenceWaveformChoices { get; } = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();

        public ReferenceWaveformPropertiesViewModel ReferenceWaveformPropertiesVm { get; }

        public bool IsManageEnabled => references.Selected != null;

        public ICommand SaveCommand { get; }

        public ICommand RemoveCommand { get; }

        /// <summary>
        /// Saves the chosen reference waveform to the file.
        /// </summary>
        public bool Save(string path)
        {
            // Returns false and writes nothing when nothing is chosen or the path is null or
            // empty.
            if (references.Selected == null || string.IsNullOrEmpty(path))
                return false;
            references.Selected.Waveform.Save(path);
            return true;
        }

        private void OnReferencesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // ToList copies the matches first, so the collection is not changed while it is
                // being enumerated.
                foreach (var choice in ReferenceWaveformChoices.Cast<ReferenceWaveformChoiceViewModel>().Where(c => e.OldItems.Contains(c.Reference)).ToList())
                {
                    ReferenceWaveformChoices.Remove(choice);
                    choice.Dispose();
                }
            }
            if (e.NewItems != null)
            {
                foreach (ReferenceWaveformOptionsViewModel reference in e.NewItems)
                    ReferenceWaveformChoices.Add(new ReferenceWaveformChoiceViewModel(reference, references) { IsSelected = reference == references.Selected });
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((INotifyCollectionChanged)references.Items).CollectionChanged -= OnReferencesChanged;
                selectionChanges.Dispose();
                ReferenceWaveformPropertiesVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
