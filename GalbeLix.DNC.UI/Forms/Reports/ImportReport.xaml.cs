/*
 * Shows the import log in a grid, chosen by the checkbox that raised the change, exports the
 * grid's table to CSV and deletes the import log after confirmation. Each action builds a Logger
 * on the database path from the settings, and deletion reloads the grid through the same checkbox
 * handler.
 */
using System;
using System.Data;
using System.Windows;

using GalbeLix.Data.FileDatabases.CSV;
using GalbeLix.DNC.UI.Logging;

using Microsoft.HockeyApp;
using Microsoft.Win32;
using System.Threading.Tasks;

namespace GalbeLix.DNC.UI.Forms.Reports
{
    public partial class ImportReport
    {
        public ImportReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps the sender to a log type: the government box gives GOVT, the custom box CUSTOM, and
        /// any other sender, including the null passed after a deletion, leaves it null.
        /// </summary>
        private void ReportTypeCheckboxChanged(object sender, RoutedEventArgs e)
        {
            string logTypeToLoad = null;

            if (sender == GovernmentCheckBox)
            {
                logTypeToLoad = "GOVT";
            }
            else if (sender  ==  CustomCheckBox)
            {
                logTypeToLoad = "CUSTOM";
            }

            // Result blocks the UI thread until the async path lookup completes.
            var logger = new Logger(AppSettings.Default.GetDatabasePathAsync().Result.path);
            var log = logger.LoadImportLog(logTypeToLoad);

            // The grid binds to the table's default view, which export later casts back to reach
            // the table.
            ReportDataGrid.ItemsSource = log.DefaultView;
        }

        private void ExportButtonClicked(object sender, RoutedEventArgs e)
        {
            var saveExportDialog = new SaveFileDialog
            {
                Filter = "*.csv|*.csv",
                AddExtension = true,
                OverwritePrompt = true,
            };
                
            var result = saveExportDialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
                try
                {
                    // If no log has been loaded the cast gives null, and the resulting exception
                    // is shown as a warning.
                    var writer = new CsvWriter((ReportDataGrid.ItemsSource as DataView).Table, ',', saveExportDialog.FileName);
                    writer.Write();

                    MessageBox.Show(this, "Your report has been saved.","Report Saved",MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception generalException)
                {
                    HockeyClient.Current.TrackException(generalException);
                    var error = new Error(generalException.Message, ErrorType.Warning);
                    error.Display();
                }
            }
        }

        private async void DeleteButtonClicked(object sender, RoutedEventArgs e)
        {
            // No is the default result, so pressing Enter keeps the log.
            var yesNo = MessageBox.Show("It is strongly advised that you Export your log data before deleting.  Deleted logs cannot be restored.  Click the Yes button if you would like to delete the current log records.", "Confirm Log Deletion", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

            if (yesNo == MessageBoxResult.Yes)
            {
                try
                {
                    var pathResults = await AppSettings.Default.GetDatabasePathAsync();
                    if (! pathResults.ok)
                    {
                        var error = new Error("Database path was expected", ErrorType.Severe);
                        error.Display();
                        return;
                    }

                    var logger = new Logger(pathResults.path);
                    // Deletion runs on a worker thread; the IMPORT_LOG name is used whichever
                    // report type is shown.
                    await Task.Run(() => logger.DeleteLog("IMPORT_LOG"));

                    // Reloads the grid; with a null sender the log type passed to the logger is
                    // null.
                    ReportTypeCheckboxChanged(null, null);
                }
                catch (Exception generalException)
                {
                    HockeyClient.Current.TrackException(generalException);
                    var error = new Error(generalException.Message, ErrorType.Severe);
                    error.Display();
                }
            }
        }

        private void ExitClicked(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog, as the
            // main window does.
            DialogResult = true;
            Close();
        }
    }
}
