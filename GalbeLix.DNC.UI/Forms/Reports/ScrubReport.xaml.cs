/*
 * Shows the scrub log from the saved data folder in a grid, which can be exported to a CSV file or
 * deleted after a confirmation. Export casts the grid's items source back to a DataView to reach
 * its table, so LoadLog must keep setting a DataView. Failures in either action go to HockeyClient
 * and are shown, export failures as warnings and delete failures as severe errors.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;

using GalbeLix.Data.FileDatabases.CSV;
using GalbeLix.DNC.UI.Logging;

using Microsoft.HockeyApp;
using Microsoft.Win32;

namespace GalbeLix.DNC.UI.Forms.Reports
{
    /// <summary>
    /// The scrub log, as ImportReport shows the import log.
    /// </summary>
    public partial class ScrubReport
    {
        public ScrubReport()
        {
            InitializeComponent();
            LoadLog();
        }

        private void LoadLog()
        {
            // Waiting on Result works because the path is read on a pool thread. The ok flag is
            // not checked, so the logger gets whatever path was read.
            var logger = new Logger(AppSettings.Default.GetDatabasePathAsync().Result.path);
            ReportDataGrid.ItemsSource = logger.LoadScrubLog().DefaultView;
        }

        private void ExportButtonClicked(object sender, RoutedEventArgs e)
        {
            var saveExportDialog = new SaveFileDialog
            {
                Filter = "*.csv|*.csv",
                AddExtension = true,
                OverwritePrompt = true,
            };

            if (saveExportDialog.ShowDialog() == true)
            {
                try
                {
                    new CsvWriter(((DataView) ReportDataGrid.ItemsSource).Table, ',', saveExportDialog.FileName).Write();
                    MessageBox.Show(this, "Your report has been saved.", "Report Saved", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception generalException)
                {
                    HockeyClient.Current.TrackException(generalException);
                    new Error(generalException.Message, ErrorType.Warning).Display();
                }
            }
        }

        private async void DeleteButtonClicked(object sender, RoutedEventArgs e)
        {
            // The default button is No, and any answer but Yes keeps the log.
            if (MessageBox.Show("It is strongly advised that you Export your log data before deleting.  Deleted logs cannot be restored.  Click the Yes button if you would like to delete the current log records.", "Confirm Log Deletion", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

            try
            {
                var logger = new Logger((await AppSettings.Default.GetDatabasePathAsync()).path);
                // The delete runs on the pool. The await resumes on the UI thread, so LoadLog can
                // then set the grid again.
                await Task.Run(() => logger.DeleteLog("SCRUB_LOG"));
                LoadLog();
            }
            catch (Exception generalException)
            {
                HockeyClient.Current.TrackException(generalException);
                new Error(generalException.Message, ErrorType.Severe).Display();
            }
        }
    }
}
