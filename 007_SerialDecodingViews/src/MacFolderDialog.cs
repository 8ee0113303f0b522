/*
 * Shows a modal macOS folder picker as soon as the object is built, starting in the directory
 * named by the HOME environment variable. When the user confirms, the chosen path goes to the view
 * model, whose Execute command is run with a TaskCompletionSource. The dialog then waits briefly
 * for that command before returning OK. FolderName keeps the last chosen path, and ReleasePanel
 * disposes the panel.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Dialogs.File;

namespace SerialDecodingViews
{
    /// <summary>
    /// Folder Dialog for MacOSX
    /// </summary>
    public class MacFolderDialog : IFolderDialog
    {
        #region Constants
        private const string CER_DEFAULT_DOCUMENT_FOLDER = "HOME";
        private const string CER_FOLDERDIALOG_SEELCTED = "CommonTerms.SelectedFolderPath";
        private const string CER_URI = "file://";
        #endregion

        #region Private data
        private FolderDialogViewModelBase _VM;
        private NSOpenPanel _dialog;
        private string _folder;
        #endregion

        #region Constructor
        /// <summary>
        /// Default class constructor
        /// </summary>
        /// <param name="vm"></param>
        public MacFolderDialog(FolderDialogViewModelBase vm)
        {
            var loc = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
            // If HOME is unset, GetEnvironmentVariable returns null, so FolderName and the panel's
            // starting Directory begin as null.
            FolderName = Environment.GetEnvironmentVariable(CER_DEFAULT_DOCUMENT_FOLDER);
            _VM = vm;
            _dialog = new NSOpenPanel
            {
                AllowsMultipleSelection = false,
                CanChooseDirectories = true,
                CanChooseFiles = false,
                CanCreateDirectories = true,
                Directory = FolderName,
                Message = loc.GetString(CER_FOLDERDIALOG_SEELCTED)
            };
            // Construction blocks until the user closes the panel, and the result of this call is
            // discarded.
            ShowDialog();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets/Sets the folder name for the dialog
        /// </summary>
        public string FolderName
        {
            get => _folder;
            set => _folder = value;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Shows the dialog
        /// </summary>
        public DialogResults ShowDialog()
        {
            TaskCompletionSource<bool> tokenSource = null;
            // RunModal returns a native integer, so it is converted to int before being compared
            // with the NSModalResponse values; any other response maps to None.
            switch (Convert.ToInt32(_dialog.RunModal()))
            {
                case (int)NSModalResponse.Cancel:
                    return DialogResults.Cancel;
                case (int)NSModalResponse.OK:
                    // Multiple selection is disabled, so only the first URL is read.
                    string folder = _dialog.Urls.FirstOrDefault().Path;

                    tokenSource = new TaskCompletionSource<bool>();
                    _VM.FolderName = folder;
                    _VM.Execute.Execute(tokenSource);
                    FolderName = folder;

                    // Waits at most half a second for the command to complete the source. If it is
                    // still pending, TrySetResult(false) finishes it without throwing, even when
                    // the command sets it at the same moment.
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
        /// Shows a dialog
        /// </summary>
        /// <param name="owner">Owner object</param>
        public DialogResults ShowDialog(object owner)
        {
            return ShowDialog();
        }

        /// <summary>
        /// Releases the panel
        /// </summary>
        public void ReleasePanel()
        {
            _dialog.Dispose();
        }

        #endregion
    }
}
