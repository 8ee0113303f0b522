/*
 * Loads a link file into the string lookup table of a TableViewModel's settings. The parameterless
 * LoadLinkFile shows an open dialog filtered by every registered ITableReader and hands the chosen
 * path to LoadLinkFile(string), which picks a reader by file extension. ReadStringLookUpTable runs
 * that reader through LinkFileReader and copies each returned column into a new StringLookUpTable,
 * reporting problems in message boxes. On success the table replaces the one in TableSettings and
 * the path is kept in LinkFileName; on failure the table is set to null.
 */
using Velbebex.Interfaces;
using Velbebex.Interfaces.UI;
using Velbebex.Resources.Interfaces;
using Velbebex.WaveformEvents.Model;
using Velbebex.WaveformEvents.Model.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velbebex.WaveformEvents.ViewModel
{
    public class LinkFileViewModel<TWaveformEvent> where TWaveformEvent : IWaveformEvent
    {
        #region Private Properties

        /// <summary>
        /// Resolved from the container when the instance is built and used for every title and
        /// message shown here.
        /// </summary>
        private readonly IAppResourceProvider ResourceProvider = SimpleIoC.Current.Resolve<IAppResourceProvider>();
        private readonly TableViewModel<TWaveformEvent> _viewModel;
        private string _linkFileName;

        #endregion

        #region Public Properties

        /// <summary>
        /// False both when TableSettings is null and when it holds no lookup table.
        /// </summary>
        public bool LinkClearEnabled => _viewModel.TableSettings?.StringLookUpTable != null;

        /// <summary>
        /// Set only after a successful load; a failed load leaves the previous name in place.
        /// </summary>
        public string LinkFileName
        {
            get { return _linkFileName; }
            private set { _linkFileName = value; }
        }

        #endregion

        #region Constructors

        public LinkFileViewModel(TableViewModel<TWaveformEvent> viewModel)
        {
            _viewModel = viewModel;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the loaded path, or an empty string when the dialog is cancelled or loading
        /// fails.
        /// </summary>
        public string LoadLinkFile()
        {
            string fileToOpen = null;

            var openFileDialog = SimpleIoC.Current.Resolve<IViewLocator>().GetOpenFileDialog();

            var tableReaders = SimpleIoC.Current.ResolveAll<ITableReader>().ToArray();
            openFileDialog.FilterIndex = 1;
            // Each reader adds one entry of its name followed by its FileFilter, and the entries
            // are joined with "|".
            openFileDialog.Filter = tableReaders.Select(r => r.Name + " (" + r.FileFilter).Aggregate((x, y) => x + "|" + y);

            if (openFileDialog.ShowDialog() == true)
            {
                fileToOpen = openFileDialog.FileName;
                if (LoadLinkFile(fileToOpen))
                {
                    return fileToOpen;
                }
            }
            return string.Empty;
        }

        public bool LoadLinkFile(string fileName)
        {
            // An empty name or a missing file falls through to the not-found message box.
            if (!string.IsNullOrEmpty(fileName))
            {
                if (File.Exists(fileName))
                {
                    string fileExtension = Path.GetExtension(fileName);

                    if (!string.IsNullOrEmpty(fileExtension))
                    {
                        // Lowercased so the match is case-insensitive, e.g. "Data.CSV" gives
                        // ".csv".
                        fileExtension = fileExtension.ToLowerInvariant();

                        // The first reader whose lowercased FileFilter contains the extension
                        // wins, so reader order settles any overlap.
                        var tableReader = SimpleIoC.Current.ResolveAll<ITableReader>().ToArray().FirstOrDefault(r => r.FileFilter.ToLowerInvariant().Contains(fileExtension));

                        if (tableReader != null)
                        {
                            var stringLookUpTable = ReadStringLookUpTable(fileName, tableReader);

                            if (stringLookUpTable != null)
                            {
                                LinkFileName = fileName;

                                _viewModel.TableSettings = _viewModel.TableSettings.WithStringLookUpTable(stringLookUpTable);

                                return true;
                            }
                        }
                    }

                    // Reached for a file with no extension, no matching reader or a failed read;
                    // no not-found box is shown here, since a failed read has already shown its
                    // own error.
                    _viewModel.TableSettings = _viewModel.TableSettings.WithStringLookUpTable(null);

                    return false;
                }
            }

            var errorTitle = ResourceProvider.GetString("VELBEBEX_WFE_LINK_FILE_NOT_FOUND", true);
            var errorMessage = ResourceProvider.GetString("VELBEBEX_WFE_LINK_FILE_NOT_FOUND_MESSAGE", true);
            SimpleIoC.Current.Resolve<IViewLocator>().ShowErrorMessageBox(errorTitle, errorMessage);

            _viewModel.TableSettings = _viewModel.TableSettings.WithStringLookUpTable(null);

            return false;
        }
        #endregion

        #region Private Methods

        private StringLookUpTable ReadStringLookUpTable(string filePath, ITableReader tableReader)
        {
            StringLookUpTable stringLookUpTable = null;

            try
            {
                // DisplayFileContent is passed in as a callback for LinkFileReader.
                var tableData = LinkFileReader.ReadTable(tableReader.ReadRows(filePath), DisplayFileContent);

                stringLookUpTable = new StringLookUpTable();

                foreach (var tableColumn in tableData)
                {
                    stringLookUpTable.SetColumn(tableColumn.Item1, tableColumn.Item2);
                }
            }
            catch (IOException ex)
            {
                var title = ResourceProvider.GetString("VELBEBEX_WFE_ERROR_OPEN_FILE", true);
                SimpleIoC.Current.Resolve<IViewLocator>().ShowErrorMessageBox(title, ex.Message);

                // An IOException shows its own message, while any other exception shows a generic
                // format message; both yield null, so the caller clears the table.
                return null;
            }
            catch (Exception)
            {
                var title = ResourceProvider.GetString("VELBEBEX_WFE_ERROR_OPEN_FILE", true);
                var message = ResourceProvider.GetString("VELBEBEX_WFE_ERROR_OPEN_FILE_FORMAT", true);
                SimpleIoC.Current.Resolve<IViewLocator>().ShowErrorMessageBox(title, message);
                return null;
            }

            // An empty table only triggers an info box and is still returned, so the caller treats
            // it as a successful load.
            if (stringLookUpTable.ColumnCount <= 0)
            {
                var title = ResourceProvider.GetString("VELBEBEX_WFE_NO_COLUMN_ERROR_OPEN_FILE", true);
                var message = ResourceProvider.GetString("VELBEBEX_WFE_NO_COLUMN_ERROR_OPEN_FILE_MESSAGE", true);
                SimpleIoC.Current.Resolve<IViewLocator>().ShowInfoMessageBox(title, message);
            }

            return stringLookUpTable;
        }

        private void DisplayFileContent(List<string> fileContent)
        {
            // An empty list shows nothing.
            if (fileContent.Count < 1)
            {
                return;
            }

            // Keeps at most the first three lines; for five lines the box shows lines one to three
            // followed by " ...".
            var fileContentSnippet = fileContent.Take(3).Aggregate((x, y) => x + Environment.NewLine + y);

            string title = ResourceProvider.GetString("VELBEBEX_WFE_SINGLE_LINE_METADATA", true);
            // The line count is formatted into the resource text, followed by a blank line and the
            // snippet.
            string message = $"{string.Format(ResourceProvider.GetString("VELBEBEX_WFE_MULTIPLE_LINE_METADATA", true), fileContent.Count)}{Environment.NewLine}{Environment.NewLine}{fileContentSnippet}";

            if (fileContent.Count > 3)
            {
                message += Environment.NewLine + @" ...";
            }

            SimpleIoC.Current.Resolve<IViewLocator>().ShowInfoMessageBox(title, message);
        }
        #endregion
    }
}
