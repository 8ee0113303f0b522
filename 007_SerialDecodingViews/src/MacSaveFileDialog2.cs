using AppKit;
using Foundation;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs.File;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SerialDecodingViews
{
    /// <summary>
    /// The file dialog controller for macOS
    /// </summary>
    public class MacSaveFileDialog2 : IFileDialog
    {
        #region Private data
        /// <summary>
        /// Backing field for background support existing dialog box instance.
        /// </summary>
        private NSSavePanel _dialog;

        /// <summary>
        /// The dropdown that displays within the file dialog
        /// </summary>
        private readonly NSComboBox _filters;

        /// <summary>
        /// Expected file extensions for each filter
        /// </summary>
        private Dictionary<NSString, string[]> _filterMap;

        /// <summary>
        /// Several of the fields below only back their properties and are not passed to the panel.
        /// </summary>
        private string _filter;
        private FileDialogViewModelBase _VM;
        private bool _addExtension;
        private bool _checkFileExists;
        private bool _checkPathExists;
        private string _defaultExt;
        private bool _dereferenceLinks;
        private int _filterIndex;
        private bool _restoreDirectory;
        private string _title;
        private bool _validateNames;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="vm">The view model for the file dialog</param>
        public MacSaveFileDialog2(FileDialogViewModelBase vm)
        {
            //The file dialog supports both a filter menu, and manual entering of file extensions.

            _filterMap = new Dictionary<NSString, string[]>();
            _VM = vm;
            //Basic configuration of dialog
            _dialog = new NSSavePanel
            {

            };

            // The accessory view puts a "File Type:" label and the filter dropdown under the save
            // panel.
            NSView accessory = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            var textField = new NSTextField
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Right,
                StringValue = "File Type:",
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            _filters = new NSComboBox
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            // This handler is removed in Dispose, which stops the dropdown from keeping this
            // dialog alive.
            _filters.SelectionChanged += Filters_SelectionChanged;


            //Configure the accessory view
            _dialog.AccessoryView = accessory;
            accessory.AddSubview(textField);
            accessory.AddSubview(_filters);
            // The label sits 10 points inside the top, left and bottom edges. The dropdown takes
            // the rest of the width, leaving a 10 point gap on each side, and matches the label's
            // height.
            accessory.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(textField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, accessory, NSLayoutAttribute.Top, 1f, 10f),
                NSLayoutConstraint.Create(textField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, accessory, NSLayoutAttribute.Left, 1f, 10f),
                NSLayoutConstraint.Create(textField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, accessory, NSLayoutAttribute.Bottom, 1f, -10f),
                NSLayoutConstraint.Create(_filters, NSLayoutAttribute.Left, NSLayoutRelation.Equal, textField, NSLayoutAttribute.Right, 1f, 10f),
                NSLayoutConstraint.Create(_filters, NSLayoutAttribute.Right, NSLayoutRelation.Equal, accessory, NSLayoutAttribute.Right, 1f, -10f),
                NSLayoutConstraint.Create(_filters, NSLayoutAttribute.Height, NSLayoutRelation.Equal, textField, NSLayoutAttribute.Height, 1f, 0f)
            });
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets whether filename extensions can be added to file names that don't have a filter extension.
        /// </summary>
        public bool AddExtension
        {
            get => _addExtension;
            set => _addExtension = value;
        }
        /// <summary>
        /// Gets/Sets whether the user must use an existing filename
        /// </summary>
        public bool CheckFileExists
        {
            get => _checkFileExists;
            set => _checkFileExists = value;
        }
        /// <summary>
        /// Gets/Sets whether the user must use an existing directory
        /// </summary>
        public bool CheckPathExists
        {
            get => _checkPathExists;
            set => _checkPathExists = value;
        }
        /// <summary>
        /// Gets/Sets the default filename extension
        /// </summary>
        public string DefaultExt
        {
            get => _defaultExt;
            set => _defaultExt = value;
        }
        /// <summary>
        /// Gets/Sets whether to resolve links before writing to a file
        /// </summary>
        public bool DereferenceLinks
        {
            get => _dereferenceLinks;
            set => _dereferenceLinks = value;
        }

        /// <summary>
        /// Gets/Sets the filename and path for the file selected in the filter
        /// </summary>
        public string FileName
        {
            // Url is only set after the user confirms the panel, so reading this before then has
            // nothing to return.
            get => _dialog.Url.Path;
            // Setting the name only fills the name field. The folder comes from InitialDirectory.
            set => _dialog.NameFieldStringValue = value;
        }

        /// <summary>
        /// Gets/Sets the filter
        /// </summary>
        public string Filter
        {
            get => _filter;
            set {
                //Store the fitler
                _filter = value;
                // Every assignment rebuilds the dropdown and the extension map from scratch.
                BuildFilter();
            }
        }

        /// <summary>
        /// Gets/Sets the filter index
        /// </summary>
        public int FilterIndex
        {
            get => _filterIndex;
            set => _filterIndex = value;
        }

        /// <summary>
        /// Gets/Sets the initial directory
        /// </summary>
        public string InitialDirectory
        {
            get => _dialog.DirectoryUrl.Path;
            // The true argument marks the path as a directory when the URL is built.
            set => _dialog.DirectoryUrl = new NSUrl(value,true);
        }

        /// <summary>
        /// Gets/Sets whether the dialog restores the file location when opened
        /// </summary>
        public bool RestoreDirectory
        {
            get => _restoreDirectory;
            set => _restoreDirectory = value;
        }
        
        /// <summary>
        /// Gets/Sets the window title
        /// </summary>
        public string Title
        {
            get => _title;
            set => _title = value;
        }

        /// <summary>
        /// Gets/Sets whether to use valid Windows file names
        /// </summary>
        public bool ValidateNames
        {
            get => _validateNames;
            set => _validateNames = value;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Shows the dialog
        /// </summary>
        public DialogResults ShowDialog()
        {
            TaskCompletionSource<bool> tokenSource = null;
            switch (Convert.ToInt32(_dialog.RunModal()))
            {
                case (int)NSModalResponse.Cancel:
                    return DialogResults.Cancel;
                case (int)NSModalResponse.OK:
                    // The path is passed to the view model before its command runs, because the
                    // command reads it from there.
                    _VM.FilePath = FileName;
                    tokenSource = new TaskCompletionSource<bool>();
                    _VM.Execute.Execute(tokenSource);
                    // As in the folder dialog, the wait is capped at half a second, and an
                    // unfinished command is completed with false.
                    tokenSource?.Task.Wait(TimeSpan.FromSeconds(0.5));
                    if (tokenSource != null && !tokenSource.Task.IsCompleted)
                    {
                        tokenSource?.TrySetResult(false);
                    }
                    return DialogResults.OK;
                default:
                    return DialogResults.None;
            }
        }

        /// <summary>
        /// Shows the dialog
        /// </summary>
        /// <param name="owner"></param>
        public DialogResults ShowDialog(object owner)
        {
            return ShowDialog();
        }
        #endregion

        #region Private methods
        private void Filters_SelectionChanged(object sender, EventArgs e)
        {
            //Sets the available file types to the selection made in the dropdown. Updates the dialog to use the appropriate types
            NSString value = this._filters.SelectedValue as NSString;
            // Typed text, or an entry that is not in the map, leaves the allowed types as they
            // were.
            if (value == null || !this._filterMap.ContainsKey(value)) return;
            // This limits the panel to the chosen filter's extensions, so the saved name gets one
            // of them.
            this._dialog.AllowedFileTypes = this._filterMap[value];
        }

        public void Dispose()
        {
            //Unsubscribes from the filter dropdown
            _filters.SelectionChanged -= Filters_SelectionChanged;
        }

        /// <summary>
        /// The filter string alternates description and pattern, as in "Text|*.txt;*.log|All|*.*".
        /// Pairs are read two at a time, so a string with an odd number of parts throws at
        /// filters[i + 1].
        /// </summary>
        private void BuildFilter()
        {
            //Builds the filter up from string the OpenFileDialog

            //The filter has the format of concatenated Description1 | Example Extension1, Description2 | Example Extension1|Example Extension2 ....

            //Split the filter into the sections we need
            string[] filters = this._filter.Split('|');

            //Regex to identify filters
            string pattern = "\\.[a-zA-z0-9]+";

            //If there's already a set of filters, remove them
            if (_filterMap.Count > 0) _filterMap.Clear();
            // The dropdown is emptied together with the map so the two stay in step.
            this._filters.RemoveAll();

            //Build the filter up from the input file extensions
            for (int i = 0; i < filters.Length; i += 2)
            {
                string thisFilter = filters[i + 1];
                
                List<string> exts = new List<string>();
                foreach (System.Text.RegularExpressions.Match match in Regex.Matches(thisFilter,pattern))
                {
                    exts.Add(match.Value);
                }
                // A repeated description throws, because dictionary keys must be unique. Each
                // extension is de-duplicated and then has its dot removed, so ".txt;.txt" becomes
                // { "txt" }.
                this._filterMap.Add(new NSString(filters[i]), exts.Distinct().Select(x => x.Substring(1)).ToArray());
            }

            //Add any descriptors in the list
            foreach (var ext in this._filterMap.Keys)
            {
                // Dropdown entries are added in the map's key order, which is not promised to
                // match the order in the filter string.
                this._filters.Add(ext);
            }

            //Select the first filter
            this._filters.SelectItem(0);
        }

        #endregion
    }
}
