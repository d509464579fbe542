/*
 * Loads the first rows of a contact file into a grid and offers its column names, after a leading
 * None, as the area code and phone number choices. The constructor only stores the owner, row
 * limit and controls, and OpenFile does all the work. OpenFile records the file type and, for
 * Excel or Access, the sheet, table and password picked in a wizard, so they can be read after it
 * returns. Any failure, including a cancelled wizard, sets IsInErrorState and shows a severe error
 * instead of throwing.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalbeLix.Data.FileDatabases.Access;
using GalbeLix.Data.FileDatabases.CSV;
using GalbeLix.Data.FileDatabases.Excel;
using GalbeLix.DNC.UI.Controls;
using GalbeLix.DNC.UI.Forms;
using Microsoft.HockeyApp;

namespace GalbeLix.DNC.UI
{
    /// <summary>
    /// Opens a contact file for a scrub or an import: loads its first rows into the grid and offers
    /// its columns in the contact settings.
    /// </summary>
    public class InputFileHelper
    {
        private readonly Window _owner;
        /// <summary>
        /// The most data rows loaded for the preview, passed to each loader.
        /// </summary>
        private readonly int _top;
        private readonly DataGrid _grid;
        private readonly ContactSettings _contactSettings;
        private readonly ProcessingIndicator _processingIndicator;

        public InputFileHelper(Window owner, string filePath, int top, DataGrid grid, ContactSettings contactSettings, ProcessingIndicator processingIndicator)
        {
            _owner = owner;
            FilePath = filePath;
            _top = top;
            _grid = grid;
            _contactSettings = contactSettings;
            _processingIndicator = processingIndicator;
        }

        public string FilePath { get; }
        public FileType FileType { get; private set; }
        public string Sheet { get; private set; }
        public string Password { get; private set; }
        public string Table { get; private set; }
        /// <summary>
        /// Set only by Fail and never cleared, so a helper that failed once stays in the error
        /// state.
        /// </summary>
        public bool IsInErrorState { get; private set; }

        /// <summary>
        /// Picks the loader by the file's extension: an Excel sheet is picked in XlsWizard, an
        /// Access table and its password in MdbWizard; any other file is read as CSV.
        /// </summary>
        public void OpenFile()
        {
            // The busy indicator is driven through its DataContext. The finally block resets it on
            // every path, including the early returns after a failed wizard.
            _processingIndicator.DataContext = true;
            try
            {
                DataTable table;
                switch (Path.GetExtension(FilePath).ToLower())
                {
                    case ".xls":
                    case ".xlsx":
                        FileType = FileType.Excel;
                        var xlsLoader = new XlsLoader();
                        var sheets = xlsLoader.GetExcelSheetNames(FilePath, XlsLoader.OfficeProvider.Office12);
                        var xlsWizard = new XlsWizard(sheets);
                        // Both a wizard closed without OK and an OK with no sheet picked (index
                        // -1) end here.
                        if (!ShowWizard(xlsWizard) || xlsWizard.SelectedIndex < 0)
                        {
                            Fail("No worksheet was selected.");
                            return;
                        }
                        // SelectedIndex points into the same list handed to the wizard, so the
                        // name is one the loader itself reported.
                        Sheet = sheets[xlsWizard.SelectedIndex];
                        xlsLoader.Load(FilePath, Sheet, _top, XlsLoader.OfficeProvider.Office12);
                        table = xlsLoader.ResultTable;
                        break;
                    case ".mdb":
                    case ".accdb":
                        FileType = FileType.Access;
                        var mdbWizard = new MdbWizard(FilePath);
                        if (!ShowWizard(mdbWizard))
                        {
                            Fail("No table was selected.");
                            return;
                        }
                        // The password and table are read from the wizard's controls after the
                        // dialog has closed.
                        Password = mdbWizard.PasswordTextBox.Password;
                        Table = (string) mdbWizard.TableCombobox.SelectedItem;
                        var mdbLoader = new MdbLoader();
                        mdbLoader.Load(FilePath, Password, Table, _top);
                        table = mdbLoader.ResultTable;
                        break;
                    default:
                        FileType = FileType.Csv;
                        // Every other extension, .txt included, is read as CSV with a comma
                        // delimiter.
                        table = new CsvLoader(FilePath, _top, ',').ResultTable;
                        break;
                }

                _grid.ItemsSource = table.DefaultView;
                // For example, columns Name and Phone give None, Name, Phone. Both selections
                // start at index 0, which is None.
                var columns = new[] { "None" }.Concat(table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)).ToList();
                _contactSettings.AreaCodeColumn.ItemsSource = columns;
                _contactSettings.PhoneNumberColumn.ItemsSource = columns;
                _contactSettings.AreaCodeColumn.SelectedIndex = 0;
                _contactSettings.PhoneNumberColumn.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // Loader exceptions are reported and turned into the error state, so they do not
                // reach the caller.
                HockeyClient.Current.TrackException(ex);
                Fail(ex.Message);
            }
            finally
            {
                _processingIndicator.DataContext = false;
            }
        }

        /// <summary>
        /// A window that has not been shown yet, such as CustomImporter while it is built, cannot
        /// own the wizard.
        /// </summary>
        private bool ShowWizard(Window wizard)
        {
            // When the owner is not loaded, the wizard is shown without an owner.
            if (_owner.IsLoaded) wizard.Owner = _owner;
            return wizard.ShowDialog() == true;
        }

        private void Fail(string message)
        {
            IsInErrorState = true;
            new Error(message, ErrorType.Severe).Display();
        }
    }
}
