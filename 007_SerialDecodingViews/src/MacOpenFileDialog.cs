namespace SerialDecodingViews
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using AppKit;
    using Foundation;
    using Velbebex.Interfaces.UI;
    using Velbebex.GarraRio.Gui;
    using Velbebex.ViewModels.Dialogs.File;

    /// <summary>
    /// Defines a common dialog box that prompts the user to specify a file to open. 
    /// </summary>
    public class MacOpenFileDialog : IOpenFileDialog, IDisposable
    {
        /// <summary>
        /// Private view model (required for setting FilePath property)
        /// </summary>
        private readonly FileDialogViewModelBase _viewModel;

        /// <summary>
        /// Native OS/X open panel instance
        /// </summary>
        private NSOpenPanel _panel;

        /// <summary>
        /// The developer supplied accessory view.
        /// </summary>
        private readonly NSComboBox _comboBox;

        /// <summary>
        /// Filter specified for this instance.
        /// </summary>
        private string _filter;

        /// <summary>
        /// File type key/value pairs. Key is shown to user as description. Value is the type extension(s) to be shown.
        /// </summary>
        private Dictionary<NSString, string[]> _filters = new Dictionary<NSString, string[]>();

        /// <summary>
        /// Indicates whether multiple file selection is allowed.
        /// </summary>
        private bool _isMultiSelect;

        /// <summary>
        /// Indicates whether the read-only check box is selected.
        /// This field does not apply to the OsX platform.
        /// </summary>
        private bool _showReadOnly;

        /// <summary>
        /// Indicates whether the dialog box automatically adds an extension to a filename if the user omits the extension. 
        /// </summary>
        private bool _addExtension;

        /// <summary>
        /// Indicates whether the dialog box displays a warning if the user specifies a file name that does not exist. 
        /// </summary>
        private bool _checkFileExists;

        /// <summary>
        /// Indicates whether the dialog box displays a warning if the user specifies a path that does not exist. 
        /// </summary>
        private bool _checkPathExists;

        /// <summary>
        /// Default extension. The extension will be appended to file names without an extension.
        /// </summary>
        private string _defaultExt;

        /// <summary>
        /// Indicates whether the dialog box returns the location of the file referenced by the shortcut 
        /// or whether it returns the location of the shortcut (.lnk). 
        /// </summary>
        private bool _dereferenceLinks;

        /// <summary>
        /// Index number into the Filter list. Setting this field will select that filter in the saved 
        /// dialog box. This number starts at 1 (one).
        /// </summary>
        private int _filterIndex;

        /// <summary>
        /// Indicates whether the dialog box restores the current directory before closing. 
        /// </summary>
        private bool _restoreDirectory;

        /// <summary>
        /// Dialog title
        /// </summary>
        private string _title;

        /// <summary>
        /// Indicates whether the dialog box accepts only valid filenames.
        /// </summary>
        private bool _validateNames;

        /// <summary>
        /// Initializes a new instance of the MacOpenFileDialog class.
        /// </summary>
        public MacOpenFileDialog(FileDialogViewModelBase viewModel)
        {
            // The view model is kept so a confirmed selection can be written back to it and its
            // Execute command run from ShowDialog.
            _viewModel = viewModel;

            _panel = new NSOpenPanel();

            // The accessory view and its children opt out of autoresizing masks so that only the
            // constraints added below position them.
            NSView vw = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            NSTextField tf = new NSTextField
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                StringValue = "File Types To Show:",
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            _comboBox = new NSComboBox { TranslatesAutoresizingMaskIntoConstraints = false };

            // Wired before any Filter is assigned, so the SelectItem(0) in the Filter setter
            // already updates the panel's allowed file types; Dispose detaches it.
            _comboBox.SelectionChanged += ComboBox_SelectionChanged;

            vw.AddSubview(tf);

            vw.AddSubview(_comboBox);

            // The label is pinned to the top, left and bottom of the accessory view and the combo
            // box sits to its right, with both given equal widths.
            vw.AddConstraints(
                NSLayoutConstraint.Create(tf, NSLayoutAttribute.Top, NSLayoutRelation.Equal, vw, NSLayoutAttribute.Top, 1f, (nfloat)ConstantTable.c(26)),
                NSLayoutConstraint.Create(tf, NSLayoutAttribute.Left, NSLayoutRelation.Equal, vw, NSLayoutAttribute.Left, 1f, (nfloat)ConstantTable.c(26)),
                NSLayoutConstraint.Create(tf, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, vw, NSLayoutAttribute.Bottom, 1f, (nfloat)ConstantTable.c(87)),
                NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, tf, NSLayoutAttribute.Right, 1f, (nfloat)ConstantTable.c(26)),
                NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, vw, NSLayoutAttribute.Right, 1f, (nfloat)ConstantTable.c(87)),
                NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, tf, NSLayoutAttribute.Width, 1f, 0f)
            );

            // Leave empty for last-visited-directory.
            _panel.DirectoryUrl = new NSUrl("");

            // Runs after the accessory view is built but before it is attached, so the options set
            // there can reach the combo box through the Filter setter.
            FileDialogs.SetOpenOptions(this, null);

            // The panel shows the label and combo box only once this view is assigned as its
            // accessory view.
            _panel.AccessoryView = vw;
        }

        #region IFileDialog members

        /// <summary>
        /// Enables the user to select multiple files.
        /// </summary>
        public bool Multiselect
        {
            get
            {
                return _isMultiSelect;
            }

            set
            {
                _isMultiSelect = value;
            }
        }

        /// <summary>
        /// Indicates whether the read-only check box is selected.
        /// This field does not apply to the OsX platform.
        /// </summary>
        public bool ShowReadOnly
        {
            get
            {
                return _showReadOnly;
            }

            set
            {
                _showReadOnly = value;
            }
        }

        /// <summary>
        /// Opens the selected file with read-only permission.
        /// </summary>
        /// <returns>
        /// The read-only file selected by the user.
        /// </returns>
        public Stream OpenFile()
        {
            // Opens for reading only; throws if nothing was selected or the file no longer exists.
            return new FileStream(FileName, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box automatically adds an extension to a filename if the user omits the extension. 
        /// </summary>
        public bool AddExtension 
        {
            get
            {
                return _addExtension;
            }

            set
            {
                _addExtension = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box displays a warning 
        /// if the user specifies a file name that does not exist. 
        /// </summary>
        public bool CheckFileExists
        {
            get
            {
                return _checkFileExists;
            }

            set
            {
                _checkFileExists = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box 
        /// displays a warning if the user specifies a path that does not exist. 
        /// </summary>
        public bool CheckPathExists
        {
            get
            {
                return _checkPathExists;
            }

            set
            {
                _checkPathExists = value;
            }
        }

        /// <summary>
        /// Gets or sets the default file name extension. The extension will be appended to file names 
        /// without an extension.
        /// </summary>
        public string DefaultExt
        {
            get
            {
                return _defaultExt;
            }

            set
            {
                _defaultExt = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box returns the location of the file referenced 
        /// by the shortcut or whether it returns the location of the shortcut (.lnk). 
        /// </summary>
        public bool DereferenceLinks
        {
            get
            {
                return _dereferenceLinks;
            }

            set
            {
                _dereferenceLinks = value;
            }
        }

        /// <summary>
        /// Gets or sets the file name selected in the file dialog box.
        /// The file name selected by the user.
        /// </summary>
        public string FileName 
        {
            get
            {
                // Reads straight from the panel, so the value reflects the last selection, or none
                // before the panel has run.
                return _panel.Filename;
            }

            // Assignments are ignored; the name always comes from the panel.
            set
            {
                // Silence is golden.
            }
        }

        /// <summary>
        /// Gets or sets the filter to apply to the currently displayed file types.
        /// e.g. "All Files (*.*)|*.*"
        /// "MS Word 2010 document (*.docx)|*.docx"
        /// </summary>
        public string Filter
        {
            get
            {
                return _filter;
            }

            set
            {
                // The whole filter string is kept as given, while the parsing below rebuilds the
                // drop-down entries.
                _filter = value;
                // Only extensions made of letters or digits after a dot are picked up, so a "*.*"
                // entry contributes no extension.
                const string regExpr = @"\.[a-zA-z0-9]+";

                // The string must alternate description and pattern, giving an even number of
                // parts; an odd count makes the read of parts[++index] go past the end.
                string[] parts = value.Split(new[] { '|' });

                _filters.Clear();

                // Each pass consumes two parts, a description and then its pattern, through the
                // increment inside the loop body.
                for (int index = 0; index < parts.Length; ++index)
                {
                    List<string> exts = new List<string>();

                    // For "Text (*.txt;*.log)|*.txt;*.log" this step yields ".txt" and ".log".
                    foreach (Match match in Regex.Matches(parts[++index], regExpr))
                    {
                        exts.Add(match.Value);
                    }

                    // Extensions lose their leading dot, because the panel's allowed types are
                    // given without it, so ".txt" becomes "txt". A repeated description throws,
                    // since dictionary keys must be unique.
                    _filters.Add(new NSString(parts[index - 1]), exts.Distinct().Select(e => e.Substring(1)).ToArray());
                }

                // Old entries are removed so that setting the filter again replaces the list
                // instead of adding to it.
                _comboBox.RemoveAll();

                foreach (var k in _filters.Keys)
                {
                    _comboBox.Add(k);
                }

                // Selecting the first entry raises SelectionChanged, which applies that entry's
                // extensions to the panel.
                _comboBox.SelectItem(0);
            }
        }

        /// <summary>
        /// Gets or sets the index number into the Filter list. Setting this field 
        /// will select that filter in the displayed dialog box. This number starts at 1.
        /// </summary>
        public int FilterIndex
        {
            get
            {
                return _filterIndex;
            }

            set
            {
                _filterIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial directory displayed by the dialog box.
        /// </summary>
        public string InitialDirectory
        {
            get
            {
                return _panel.DirectoryUrl.Path;
            }

            set
            {
                // The second argument marks the path as a directory.
                _panel.DirectoryUrl = new NSUrl(value, true);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box restores the current directory 
        /// before closing. 
        /// </summary>
        public bool RestoreDirectory
        {
            get
            {
                return _restoreDirectory;
            }

            set
            {
                _restoreDirectory = value;
            }
        }

        /// <summary>
        /// Gets or sets the file dialog box title.
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box accepts 
        /// only valid file names. 
        /// </summary>
        public bool ValidateNames
        {
            get
            {
                return _validateNames;
            }

            set
            {
                _validateNames = value;
            }
        }

        /// <summary>
        /// Runs a common dialog box with a default owner. 
        /// </summary>
        /// <returns>
        /// One of the DialogResults values.
        /// </returns>
        public DialogResults ShowDialog()
        {
            // Common options are applied just before the panel runs, so property values set after
            // construction are taken into account.
            FileDialogs.SetCommonOptions(this, InitialDirectory);

            // Copied here because Multiselect only stores a field and the panel reads its own
            // setting.
            _panel.AllowsMultipleSelection = Multiselect;

            // A result of 0 means the user cancelled and 1 means the user confirmed; any other
            // value is reported as Other.
            var result = _panel.RunModal();
            FileName = _panel.Filename;

            if (result == 0)
            {
                return DialogResults.Cancel;
            }

            if (result == 1)
            {
                // FilePath holds the single primary file, while FileNames holds every selected
                // path for multi-selection.
                _viewModel.FilePath = FileName;
                _viewModel.FileNames = _panel.Urls.Select(u => u.Path).ToArray();

                // The command completes this source when it finishes, and the dialog blocks for up
                // to 60 seconds waiting on it.
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                _viewModel.Execute.Execute(tcs);
                tcs.Task.Wait(TimeSpan.FromSeconds(60));

                // When the wait times out, the source is given a false result, so the command
                // cannot complete it later.
                if (!tcs.Task.IsCompleted)
                {
                    tcs.TrySetResult(false);
                }

                return DialogResults.OK;
            }

            return DialogResults.Other;
        }

        /// <summary>
        /// Runs a common dialog box with a specified owner. 
        /// </summary>
        /// <param name="owner">
        /// The owner of the dialog box; not used on this platform.
        /// </param>
        /// <returns>
        /// One of the DialogResults values.
        /// </returns>
        public DialogResults ShowDialog(object owner)
        {
            return ShowDialog();
        }

        #endregion

        /// <summary>
        /// Converts an extension/file type filter into a string suitable for displaying the filter 
        /// criteria to the user.
        /// </summary>
        /// <param name="filter">
        /// The string to be converted.
        /// </param>
        /// <returns>
        /// A string array of extensions formatted for display.
        /// </returns>
        public static string[] ParseFilterExtensions(string filter)
        {
            // As with Filter, the string must be made of description and pattern pairs, and only
            // the pattern parts are read.
            string[] parts = filter.Split(new[] { '|' });
            var exts = new List<string>();

            for (int index = 0; index < parts.Length; ++index)
            {
                // Patterns are separated by semicolons; for "*.txt; *.log" the loop below yields
                // "txt" and "log".
                var types = parts[++index].Split(new[] { ';' });

                for (int i = 0; i < types.Length; ++i)
                {
                    // Removing every space, asterisk and dot turns "*.*" into an empty string,
                    // which is then skipped.
                    var ext = types[i].Replace(" ", string.Empty).Replace("*", string.Empty).Replace(".", string.Empty);

                    if (string.IsNullOrWhiteSpace(ext))
                    {
                        continue;
                    }

                    exts.Add(ext);
                }
            }

            return exts.Distinct().ToArray();
        }

        /// <summary>
        /// Event handler called when the accessory view's combo box changes value.
        /// Update the allowable extensions for this panel.
        /// </summary>
        /// <param name="sender">Event information.</param>
        /// <param name="e">Event parameters.</param>
        private void ComboBox_SelectionChanged(object sender, EventArgs e)
        {
            // Descriptions were added as NSString keys, so the selected value is looked up in the
            // same form.
            NSString key = _comboBox.SelectedValue as NSString;

            // Returning here leaves the panel's allowed types unchanged when there is no selection
            // or an unknown value.
            if (key == null || !_filters.ContainsKey(key))
            {
                return;
            }

            _panel.AllowedFileTypes = _filters[key];
        }

        /// <summary>
        /// Detaches the combo box selection handler.
        /// </summary>
        public void Dispose()
        {
            // The native panel and the combo box are not released here; only the event handler is
            // detached.
            _comboBox.SelectionChanged -= ComboBox_SelectionChanged;
        }
    }
}
