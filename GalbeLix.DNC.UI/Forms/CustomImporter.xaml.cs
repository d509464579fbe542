/*
 * Reads a CSV, Excel or Access source into a table, builds a list of ten-digit phone numbers from
 * the columns picked in the settings panel, and hands that list to a CompanyImporter on the
 * default engine. The constructor gives InputFileHelper the window's grid, settings panel and
 * indicator, then calls OpenFile. The import button does its loading and filtering on a worker
 * task and reads the settings on the UI thread through Dispatcher.Invoke. It then runs the import
 * on a second worker task. When that finishes, the UI thread logs the engine's status data, shows
 * the elapsed time and closes the window with DialogResult true.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using GalbeLix.Data.FileDatabases.Access;
using GalbeLix.Data.FileDatabases.CSV;
using GalbeLix.Data.FileDatabases.Excel;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;
using GalbeLix.DNC.UI.Logging;
using Microsoft.HockeyApp;

namespace GalbeLix.DNC.UI.Forms
{
    /// <summary>
    /// Interaction logic for CustomImporter.xaml
    /// </summary>
    public partial class CustomImporter
    {
        public CustomImporter(string filePath)
        {
            // While IsProcessing is true, any attempt to close the window is cancelled. This
            // includes the Close issued after an import, so IsProcessing has to be cleared before
            // that call.
            Closing += (o, e) =>
            {
                if (IsProcessing) 
                    e.Cancel = true;
            };
            InitializeComponent();
            // This has to come after InitializeComponent, because the named controls it is handed
            // are only assigned there.
            InputFileHelper = new InputFileHelper(this, filePath, 10, ImportGrid, ContactSettings,ProcessingIndicator);
            DataGridGroupBox.Header = filePath;
            InputFileHelper.OpenFile();
        }

        private InputFileHelper InputFileHelper { get; }
        public bool InErrorState => InputFileHelper.IsInErrorState;

        private bool IsProcessing
        {
            // A string DataContext such as "True" is parsed. Any other value is unboxed as bool,
            // so any value that is neither a bool nor a parseable string makes this getter throw.
            get => ProcessingIndicator.DataContext is string context ? Boolean.Parse(context) : (bool)ProcessingIndicator.DataContext;
            set
            {
                ProcessingIndicator.DataContext = value;
                // Import and Exit are disabled together for as long as work is running.
                Import.IsEnabled = Exit.IsEnabled = !value;
            }
        }
        private void CancelButtonClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void ImportButtonClicked(object sender, RoutedEventArgs e)
        {
            IsProcessing = true;
            var sw = Stopwatch.StartNew();
            var records = new System.Collections.Generic.List<string>();
            var stopRunning = false;
            DataTable allResultsTable = null;
            // The locals above are written on the worker thread. They are read only after this
            // await returns.
            await Task.Run(() =>
            {
                string phoneNumber;
                try
                {
                    // These checks are independent. If FileType matches none of them,
                    // allResultsTable stays null.
                    if (InputFileHelper.FileType == FileType.Csv)
                    {
                        var loader = new CsvLoader(InputFileHelper.FilePath, ',');
                        allResultsTable = loader.ResultTable;
                    }

                    if (InputFileHelper.FileType == FileType.Excel)
                    {
                        var myLoader = new XlsLoader();
                        myLoader.Load(InputFileHelper.FilePath, InputFileHelper.Sheet, XlsLoader.OfficeProvider.Office12);
                        allResultsTable = myLoader.ResultTable;
                    }

                    if (InputFileHelper.FileType == FileType.Access)
                    {
                        var myLoader = new MdbLoader();
                        myLoader.Load(InputFileHelper.FilePath, InputFileHelper.Password, InputFileHelper.Table);
                        allResultsTable = myLoader.ResultTable;
                    }
                }
                catch (Exception ex)
                {
                    // A load failure is tracked and shown. stopRunning then makes the handler
                    // reset IsProcessing and return without importing.
                    HockeyClient.Current.TrackException(ex);
                    Error myError = new Error(ex.Message, ErrorType.Severe);
                    myError.Display();
                    stopRunning = true;
                    return;
                }

                var defaultAreaCode = "";
                string areaCodeName = "";
                string phoneNumberName = "";
                // The controls can only be read on the UI thread. Invoke blocks the worker until
                // the three strings are set.
                Dispatcher.Invoke(() =>
                {
                    if (ContactSettings.DefaultAreaCodeTextBox.Text.Trim().Length > 0)
                    {
                        defaultAreaCode = ContactSettings.DefaultAreaCodeTextBox.Text.Trim();
                    }

                    areaCodeName = ContactSettings.AreaCodeColumn.SelectedItem.ToString();
                    phoneNumberName = ContactSettings.PhoneNumberColumn.SelectedItem.ToString();

                    // The comparison ignores case, so "None" in any case counts as no phone
                    // column.
                    if (phoneNumberName.ToLower() == "none")
                    {
                        Error myError = new Error("A phone number column must be selected.",
                            ErrorType.Warning);
                        stopRunning = true;
                        myError.Display();
                    }
                });

                phoneNumber = "";
                if (!stopRunning)
                {
                    // Each row concatenates the raw area-code cell (unless its column is "none")
                    // with the phone cell. A DBNull cell adds an empty string. The result is kept
                    // only if its stripped form passes Validate and is exactly ten characters
                    // long.
                    foreach (DataRow dr in allResultsTable.Rows)
                    {
                        phoneNumber = "";
                        if (areaCodeName.ToLower() != "none")
                        {
                            phoneNumber += dr[areaCodeName];
                        }

                        phoneNumber += dr[phoneNumberName];
                        if (PhoneNumber.Validate(PhoneNumber.PhoneNumberCharacterStrip(phoneNumber)))
                        {
                            phoneNumber = PhoneNumber.PhoneNumberCharacterStrip(phoneNumber);
                            if (phoneNumber.Length == 10)
                            {
                                records.Add(phoneNumber);
                            }
                        }
                        else
                        {
                            // When the first check fails, the default area code is prefixed and
                            // the number checked once more. If the default is empty, this repeats
                            // the same check on the same string.
                            phoneNumber = defaultAreaCode + phoneNumber;
                            if (PhoneNumber.Validate(PhoneNumber.PhoneNumberCharacterStrip(phoneNumber)))
                            {
                                phoneNumber = PhoneNumber.PhoneNumberCharacterStrip(phoneNumber);
                                if (phoneNumber.Length == 10)
                                {
                                    records.Add(phoneNumber);
                                }
                            }
                        }
                    }
                }
            });

            // This is set by a load failure or a missing phone column.
            if (stopRunning)
            {
                IsProcessing = false;
                return;
            }

            var importer = new CompanyImporter(PelvoLinDncEngine.Default);
            importer.PhoneNumberList = records;
            try
            {
                // The continuation is an async lambda that runs on the UI thread. Unwrap makes the
                // outer await wait for the whole lambda, so the finally below runs after logging
                // and the status dialog.
                await Task.Run(importer.Import).ContinueWith(async t =>
                {
                    // On a fault or cancel, awaiting the task rethrows it to the catch below, which
                    // tracks and shows it; nothing is logged and the window stays open.
                    await t;

                    sw.Stop();
                    var dbPath = await AppSettings.Default.GetDatabasePathAsync();
                    if (!dbPath.ok)
                    {
                        new Error("The database path could not be found", ErrorType.Severe).Display();
                        // The return only leaves the continuation. The finally at the end still
                        // clears IsProcessing, and the window stays open.
                        IsProcessing = false;
                        return;
                    }

                    var logger = new Logger(dbPath.path);
                    try
                    {
                        // The log is tagged "CUSTOM". A logging failure is only a warning, and the
                        // finally below still shows the status and closes the window.
                        logger.LogImport("CUSTOM", PelvoLinDncEngine.Default.GetStatusData());
                    }
                    catch (Exception ex)
                    {
                        new Error(ex.Message, ErrorType.Warning).Display();
                    }
                    finally
                    {
                        // The continuation already runs on the UI thread, so Invoke runs this
                        // inline. IsProcessing is cleared before Close so the Closing handler does
                        // not cancel it. ShowDialog blocks until the status dialog is dismissed,
                        // and the status data is cleared only after that.
                        Dispatcher.Invoke(() =>
                        {
                            IsProcessing = false;
                            new ImportStatus(sw.Elapsed).ShowDialog();
                            PelvoLinDncEngine.Default.ClearStatusData();
                            DialogResult = true;
                            Close();
                        });
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
            }
            catch (Exception ex)
            {
                // This catches importer faults rethrown by await t, and anything the continuation
                // throws outside its inner try.
                HockeyClient.Current.TrackException(ex);
                Error myError = new Error("An error has occurred.\n" + ex.Message, ErrorType.Severe);
                myError.Display();
            }
            finally
            {
                // This runs on every path after the import starts, including the early return when
                // the database path is missing.
                IsProcessing = false;
            }
        }

    }
}
