using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>
    /// The save window: the folder (chosen by typing or with the folder dialog), the file name,
    /// the file type and which waveforms to save. Save is enabled when the folder exists, the
    /// name is a valid file name and the range is valid; it saves through the given action to
    /// the folder, name and type's extension, then closes (IsClosed), as Cancel does. There is no
    /// upload here, nor vehicle details.
    /// </summary>
    public class SaveFileProcessViewModel : ViewModelBase
    {
        private readonly Func<string, bool> save;
        private string folderName;
        private string fileName = string.Empty;
        private string selectedRange = SavePreference.Current.ToString();
        private string range = string.Empty;
        private bool isClosed;

        public SaveFileProcessViewModel(string folderName, int bufferCount, Func<string, bool> save)
        {
            this.save = save;
            this.folderName = folderName ?? string.Empty;
            BufferCount = bufferCount;
            Save = new ActionCommand(() =>
            {
                if (save(FilePath))
                    IsClosed = true;
            }, () => IsSaveEnabled);
            Cancel = new ActionCommand(() => IsClosed = true);
            FolderFinder = new ActionCommand(() => VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new FolderBrowserDialogViewModel(folder =>
            {
                FolderName = folder;
                return IsFolderValid;
            })));
            SaveAndUpload = new ActionCommand(null);
        }

        public int BufferCount { get; }

        public string FolderName
        {
            get => folderName;
            set => Change(ref folderName, value ?? string.Empty, new[] { nameof(IsFolderValid) });
        }

        public bool IsFolderValid => Directory.Exists(folderName);

        public string FileName
        {
            get => fileName;
            set => Change(ref fileName, value ?? string.Empty, new[] { nameof(IsFileValid) });
        }

        public bool IsFileValid => fileName.Trim().Length > 0 && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

        public FileTypeAutoCompleteListBoxViewModel FileTypeVm { get; } = new FileTypeAutoCompleteListBoxViewModel();

        public ObservableCollection<string> RangeChoices { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(SavePreference)));

        public string SelectedRange
        {
            get => selectedRange;
            set
            {
                if (Enum.TryParse(value, out SavePreference _))
                    Change(ref selectedRange, value, new[] { nameof(IsBufferRangeInputEnabled), nameof(IsRangeValid) });
            }
        }

        /// <summary>
        /// The waveforms to save when the choice is Range: "N" or "N-M", counted from 1.
        /// </summary>
        public string Range
        {
            get => range;
            set => Change(ref range, value ?? string.Empty, new[] { nameof(IsRangeValid) });
        }

        public bool IsRangeValid => !IsBufferRangeInputEnabled || ParseRange(range) != null;

        public bool IsBufferRangeSelectorVisible => BufferCount > 1;

        public bool IsBufferRangeInputEnabled => selectedRange == SavePreference.Range.ToString();

        public bool IsFileInputEnabled => true;

        public bool IsSaveEnabled => IsFolderValid && IsFileValid && IsRangeValid;

        public bool SaveAndUploadButtonEnabled => false;

        /// <summary>
        /// How many waveforms the choice saves; more than one is saved one file each.
        /// </summary>
        public int FileCount
        {
            get
            {
                if (selectedRange == SavePreference.All.ToString())
                    return BufferCount;
                var bounds = IsBufferRangeInputEnabled ? ParseRange(range) : null;
                return bounds == null ? 1 : bounds.Value.Last - bounds.Value.First + 1;
            }
        }

        public bool IsManyFiles => FileCount > 1;

        public EngineeringNumber FileSize => new EngineeringNumber(0, EngineeringUnit.Bytes);

        public bool IsAutomotive => false;

        public TestAndMeasurementDialogComponentViewModel TestAndMeasurementDialogComponentViewModel { get; } = new TestAndMeasurementDialogComponentViewModel();

        public ViewModelBase VehicleDetailsPropertiesViewModelVm => null;

        public ViewModelBase AutoControlVm => null;

        public string FilePath => Path.Combine(folderName, fileName.Trim() + "." + FileTypeVm.SelectedItem?.Name.ToLowerInvariant());

        public bool IsClosed
        {
            get => isClosed;
            private set => SetProperty(ref isClosed, value);
        }

        public ICommand Save { get; }

        public ICommand Cancel { get; }

        public ICommand FolderFinder { get; }

        public ICommand SaveAndUpload { get; }

        private (int First, int Last)? ParseRange(string text)
        {
            var parts = text.Split('-');
            if (parts.Length > 2 || !int.TryParse(parts[0].Trim(), out var first))
                return null;
            var last = first;
            if (parts.Length == 2 && !int.TryParse(parts[1].Trim(), out last))
                return null;
            return first >= 1 && last >= first && last <= BufferCount ? (first, last) : ((int, int)?)null;
        }

        private void Change(ref string field, string value, string[] dependents, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref field, value, propertyName))
                return;
            foreach (var name in dependents.Concat(new[] { nameof(FileCount), nameof(IsManyFiles), nameof(IsSaveEnabled) }))
                RaisePropertyChanged(name);
            ((ActionCommand)Save).RaiseCanExecuteChanged();
        }
    }
}
