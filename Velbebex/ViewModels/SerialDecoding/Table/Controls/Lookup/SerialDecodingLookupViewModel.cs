using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup
{
    /// <summary>
    /// Data to text: a template gives a text for each data byte, and the table shows the text in
    /// place of the byte while the template is on. A template file has one line a byte: the byte
    /// in hex, a comma, the text. Templates are loaded from and created at the files their dialogs
    /// are given.
    /// </summary>
    public class SerialDecodingLookupViewModel : ViewModelBase
    {
        private readonly SerialDecodingTableViewModel table;
        private readonly IDisposable toggleChanges;
        private Dictionary<byte, string> texts = new Dictionary<byte, string>();

        public SerialDecodingLookupViewModel(SerialDecodingTableViewModel table)
        {
            this.table = table;
            LoadTemplate = new ActionCommand(() => VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new OpenTemplateFileDialogViewModel(LoadTemplateFrom)));
            CreateTemplate = new ActionCommand(() => VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new SaveDialogViewModel(CreateTemplateAt)));
            toggleChanges = LookupItemToggle.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(SerialDecodingLookupItemViewModel.Enabled))
                    table.Refresh();
            });
        }

        public SerialDecodingLookupItemViewModel LookupItemToggle { get; } = new SerialDecodingLookupItemViewModel();

        public ICommand LoadTemplate { get; }

        public ICommand CreateTemplate { get; }

        /// <summary>
        /// The text for a byte, or null while no template is on or the template has none for it.
        /// </summary>
        public string Lookup(byte data) => LookupItemToggle.Enabled && texts.TryGetValue(data, out var text) ? text : null;

        /// <summary>
        /// Loads a template and turns it on. A line that is not a hex byte, a comma and a text
        /// makes the file fail to load, leaving the template as it was.
        /// </summary>
        public bool LoadTemplateFrom(string path)
        {
            var loaded = new Dictionary<byte, string>();
            foreach (var line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0))
            {
                var comma = line.IndexOf(',');
                if (comma < 0 || !byte.TryParse(line.Substring(0, comma).Trim().Replace("0x", string.Empty), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var data))
                    return false;
                loaded[data] = line.Substring(comma + 1).Trim();
            }
            texts = loaded;
            LookupItemToggle.Name = Path.GetFileNameWithoutExtension(path);
            LookupItemToggle.IsTemplateLoaded = true;
            LookupItemToggle.Enabled = true;
            table.Refresh();
            return true;
        }

        /// <summary>
        /// Writes a template with a line for each byte the table holds, with the texts known so
        /// far, for the user to fill in.
        /// </summary>
        public bool CreateTemplateAt(string path)
        {
            File.WriteAllLines(path, table.Data.Distinct().OrderBy(b => b)
                .Select(b => "0x" + b.ToString("X2") + "," + (texts.TryGetValue(b, out var text) ? text : string.Empty)));
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toggleChanges.Dispose();
                LookupItemToggle.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
