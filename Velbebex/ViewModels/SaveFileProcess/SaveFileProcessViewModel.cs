using System;
using System.Collections.Generic;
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
    /// name is a valid file name and the range is valid; it saves each waveform chosen through the
    /// given action, one file each, to the folder, name and type's extension, then closes
    /// (IsClosed), as Cancel does. There is no upload here, nor vehicle details.
    /// </summary>
    public class SaveFileProcessViewModel : ViewModelBase
    {
        private readonly int currentBuffer;
        private readonly Func<int, long> size;
        private string folderName;
        private string fileName = string.Empty;
        private string selectedRange = SavePreference.Current.ToString();
        private string range = string.Empty;
        private bool isClosed;

        /// <summary>
        /// The save window over bufferCount waveforms, of which currentBuffer (from 0) is shown;
        /// save writes the waveform of the index given (from 0) to the path given, and size gives the
        /// bytes it writes for it.
        /// </summary>
        public SaveFileProcessViewModel(string folderName, int bufferCount, int currentBuffer, Func<string, int, bool> save, Func<int, long> size)
        {
            this.currentBuffer = currentBuffer;
            this.size = size;
            this.folderName = folderName ?? string.Empty;
            BufferCount = bufferCount;
            Save = new ActionCommand(() =>
            {
                // More than one waveform: each file's name ends with its waveform's number, counted from 1.
                if (Chosen().All(i => save(IsManyFiles ? PathOf(fileName.Trim() + "_" + (i + 1)) : FilePath, i)))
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
                    Change(ref selectedRange, value, new[] { nameof(IsBufferRangeInputEnabled), nameof(IsRangeValid), nameof(FileSize) });
            }
        }

        /// <summary>
        /// The waveforms to save when the choice is Range: "N" or "N-M", counted from 1.
        /// </summary>
        public string Range
        {
            get => range;
            set => Change(ref range, value ?? string.Empty, new[] { nameof(IsRangeValid), nameof(FileSize) });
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
        public int FileCount => Chosen().Count();

        public bool IsManyFiles => FileCount > 1;

        /// <summary>
        /// The bytes saved for the waveforms the choice saves, all files together.
        /// </summary>
        public EngineeringNumber FileSize => new EngineeringNumber(Chosen().Sum(size), EngineeringUnit.Bytes);

        public bool IsAutomotive => false;

        public TestAndMeasurementDialogComponentViewModel TestAndMeasurementDialogComponentViewModel { get; } = new TestAndMeasurementDialogComponentViewModel();

        public ViewModelBase VehicleDetailsPropertiesViewModelVm => null;

        public ViewModelBase AutoControlVm => null;

        public string FilePath => PathOf(fileName.Trim());

        public bool IsClosed
        {
            get => isClosed;
            private set => SetProperty(ref isClosed, value);
        }

        public ICommand Save { get; }

        public ICommand Cancel { get; }

        public ICommand FolderFinder { get; }

        public ICommand SaveAndUpload { get; }

        private string PathOf(string name) => Path.Combine(folderName, name + "." + FileTypeVm.SelectedItem?.Name.ToLowerInvariant());

        /// <summary>
        /// The indexes (from 0) of the waveforms the choice saves: the current one, all, or those
        /// of the range typed.
        /// </summary>
        private IEnumerable<int> Chosen()
        {
            if (selectedRange == SavePreference.All.ToString())
                return Enumerable.Range(0, BufferCount);
            var bounds = IsBufferRangeInputEnabled ? ParseRange(range) : null;
            return bounds == null ? new[] { currentBuffer } : Enumerable.Range(bounds.Value.First - 1, bounds.Value.Last - bounds.Value.First + 1);
        }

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
