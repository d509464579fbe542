/*
 * Window that loads a contact file into a grid, runs a do-not-call scrub over it on a background
 * task, shows the returned rows in place of the input, logs the counts and then shows them in a
 * statistics dialog. The grid's table is the shared data: the scrub reads it and replaces it, and
 * Save writes whatever it holds then. Processing state lives in the indicator's DataContext and
 * blocks closing while set. ScrubCompleted enables Save only after a scrub has finished, and
 * copying and saving are refused without a full license.
 */
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalbeLix.Data.FileDatabases.CSV;
using GalbeLix.DNC.UI.Logging;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;
using Microsoft.HockeyApp;
using Microsoft.Win32;

namespace GalbeLix.DNC.UI.Forms
{
    /// <summary>
    /// Interaction logic for Scrub.xaml
    /// </summary>
    public partial class Scrub : Window
    {
        /// <summary>
        /// Set after the first refused copy, so the registration dialog appears once per window
        /// even though copy mode is also switched off then.
        /// </summary>
        private bool _clipboardMessageShown;

        public Scrub(string filePath)
        {

            InitializeComponent();

            // Closing is cancelled while a scrub runs, so the window cannot close while the
            // background task still writes to its grid and fields.
            Closing += (o, e) =>
            {
                if (IsProcessing)
                {
                    e.Cancel = true;
                }
            };

            InputFileHelper = new InputFileHelper(
                this,
                filePath, 
                int.MaxValue, 
                ContactDataGrid, 
                ContactSettings, 
                ProcessingIndicator);

            DataGridGroupBox.Header = filePath;
        }

        private InputFileHelper InputFileHelper { get; }

        private bool ScrubCompleted { get; set; }

        private bool IsProcessing
        {
            get
            {
                // The indicator's DataContext can hold either a bool or its text form such as
                // "True", so both are read here.
                if (ProcessingIndicator.DataContext is string text)
                {
                    return bool.Parse(text);
                }

                return (bool) ProcessingIndicator.DataContext;
            }
            set => ProcessingIndicator.DataContext = value;
        }

        /// <summary>
        /// ItemsSource is cast to a DataView. After a scrub it holds the result view, so later
        /// reads return the scrubbed table.
        /// </summary>
        private DataTable TableData => ((DataView) ContactDataGrid.ItemsSource).Table;

        private void ExitButtonClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void ScrubButtonClicked(object sender, RoutedEventArgs e)
        {

            IsProcessing = true;

            // Timing starts before validation and ends once the scrub and grid update finish, so
            // the reported time leaves out logging.
            DateTime start = DateTime.Now;

            string defaultAreaCode = ContactSettings.DefaultAreaCodeTextBox.Text.Trim();
            // After trimming, an empty code is accepted and means no default; any other length but
            // three, such as "5551", is rejected.
            if (defaultAreaCode.Length > 0 && defaultAreaCode.Length != 3)
            {
                IsProcessing = false;
                Error error = new Error("The default area code is invalid.", ErrorType.Warning);
                error.Display();
                return;
            }

            string phoneNumberColumn = string.Empty;
            string areaCodeColumn = string.Empty;

            phoneNumberColumn = ContactSettings.PhoneNumberColumn.Items[ContactSettings.PhoneNumberColumn.SelectedIndex].ToString();

            // The "None" item in the phone column list means no column was chosen, and the scrub
            // needs one.
            if (phoneNumberColumn == "None")
            {
                IsProcessing = false;
                Error error = new Error("A Phone Number column must be selected", ErrorType.Warning);
                error.Display();
                return;
            }

            // Index 0 of the area code list is treated as no selection, leaving areaCodeColumn
            // empty.
            if (ContactSettings.AreaCodeColumn.SelectedIndex > 0)
            {
                areaCodeColumn = ContactSettings.AreaCodeColumn.Items[ContactSettings.AreaCodeColumn.SelectedIndex].ToString();
            }

            ScrubOptions options = ScrubOptions.KeepDncContacts;

            // The checks run in order and each overwrites the last, so if several boxes are
            // checked, grouping wins over removal, which wins over keeping.
            if (KeepDNCContactsCheckBox.IsChecked ?? false) options = ScrubOptions.KeepDncContacts;
            if (RemoveDNCContactsCheckBox.IsChecked ?? false) options = ScrubOptions.RemoveDncContacts;
            if (GroupContacts.IsChecked ?? false) options = ScrubOptions.GroupDncContacts;
            
            ScrubStats stats = new ScrubStats();
          
            try
            {
                // The scrub runs off the UI thread, so the grid's table is read here first. The
                // grid's ItemsSource can only be replaced through the Dispatcher.
                var tableData = TableData;
                await Task.Run(async () =>
                {
                    // The statistics come back through an out parameter. They are copied to stats
                    // inside the lambda and read after the await.
                    var results = PelvoLinDncEngine.Default.Scrub(tableData, defaultAreaCode, areaCodeColumn, phoneNumberColumn, options, out var s);
                    DataView data = results.DefaultView;

                    // The grid update is awaited so the new rows are shown before the task
                    // completes and the statistics appear.
                    await Dispatcher.InvokeAsync(() => ContactDataGrid.ItemsSource = data);

                    stats = s;
                });
            }
            catch (Exception ex)
            {
                IsProcessing = false;
                HockeyClient.Current.TrackException(ex);
                string message = ex.Message;
                // Only IOException gets the longer explanation in front of the exception's own
                // message; other errors show the message alone.
                if (ex is IOException)
                {
                    message =
                        $"An error occurred while attempting to read Do Not Call data.  If Do Not Cal data is stored on a file share, someone else may be attempting to update the Do Not Call list.  Try again in a few minutes.\n\nFurther details:" +
                        message;
                }

                Error error = new Error(message, ErrorType.Severe);
                error.Display();
                return;
            }

            DateTime end = DateTime.Now;
            TimeSpan totalTime = end.Subtract(start);

            // A logging failure, a missing data folder among them, is shown only as a warning. The
            // statistics still appear and Save is still enabled.
            try
            {
                Logger logger = new Logger((await AppSettings.Default.GetDatabasePathAsync()).path);
                logger.LogScrub(Path.GetFileName(InputFileHelper.FilePath), stats.Found, stats.NotFound, stats.NoList, stats.Errors, stats.InvalidPhoneNumbers);
            }
            catch (Exception ex)
            {
                HockeyClient.Current.TrackException(ex);
                Error error = new Error(ex.Message, ErrorType.Warning);
                error.Display();
            }

            Statistics statistics = new Statistics(totalTime, stats.Errors, stats.Found, stats.NotFound, stats.InvalidPhoneNumbers, stats.NoList)
            {
                Owner = this
            };

            // Both flags change before the modal statistics dialog opens, so the indicator clears
            // and Save can run while the dialog is up.
            IsProcessing = false;
            ScrubCompleted = true;
            
            statistics.ShowDialog();
        }

        private void ContactDataGridOnCopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            // Without a full license each copied row is emptied and copying is turned off for the
            // grid from then on.
            if (ApplicationStatus.Default.RegistrationStatus != LicenseType.Full)
            {
                e.ClipboardRowContent.Clear();
                ContactDataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;

                if (!_clipboardMessageShown)
                {
                    RegistrationRequest registrationRequest = new RegistrationRequest(RegistrationRequest.MessageToDisplay.AvailableInFullOnlyMessage)
                    {
                        Owner = this
                    };

                    registrationRequest.ShowDialog();
                }

                _clipboardMessageShown = true;
            }
        }

        /// <summary>
        /// Save is reachable only once SaveCommandCanExecute sees ScrubCompleted, so the table
        /// written is the scrub result.
        /// </summary>
        private async void SaveCommandExecute(object sender, RoutedEventArgs e)
        {
            if (ApplicationStatus.Default.RegistrationStatus != LicenseType.Full)
            {
                new RegistrationRequest(RegistrationRequest.MessageToDisplay.AvailableInFullOnlyMessage).ShowDialog();
                return;
            }

            var dialog = new SaveFileDialog()
            {
                Filter = "(*.csv) Comma Separated Values|*.csv",
                OverwritePrompt = true
            };

            if (dialog.ShowDialog() ?? false)
            {
                try
                {
                    // Any failure while writing the CSV is reported as severe and tracked, and the
                    // grid data stays as it was.
                    CsvWriter csvWriter = new CsvWriter(TableData, ',', dialog.FileName);
                    await csvWriter.WriteAsync();
                }
                catch (Exception ex)
                {
                    HockeyClient.Current.TrackException(ex);
                    Error error = new Error(ex.Message, ErrorType.Severe);
                    error.Display();
                }
            }
        }

        private void Scrub_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The file is opened only once the window has loaded, through the helper that was
            // given the grid, settings panel and indicator in the constructor.
            InputFileHelper.OpenFile();
        }

        private void SaveCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ScrubCompleted;
        }
    }
}
