/*
 * A WPF window for maintaining the company do-not-call list held by the engine's default instance.
 * It adds single numbers, imports files through a custom importer dialog, deletes whole area-code
 * lists and exports every stored number to CSV. The grid shows only the area codes of the company
 * list, and FillList rebuilds it after each change that succeeds. Failures are sent to HockeyApp
 * and shown through Error dialogs. Deletes run on pool threads, so the grid refresh that follows
 * them is marshalled through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalbeLix.Data.FileDatabases.CSV;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;
using Microsoft.HockeyApp;
using Microsoft.Win32;

namespace GalbeLix.DNC.UI.Forms
{
    /// <summary>
    /// Interaction logic for CompanyMaintenance.xaml
    /// </summary>
    public partial class CompanyMaintenance : Window
    {
        public CompanyMaintenance()
        {
            // InitializeComponent must run before FillList, because FillList assigns to
            // CustomListsGrid. The window therefore opens already showing the current area codes.
            InitializeComponent();
            FillList();
        }

        private void ExitClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void AddPhoneNumberClicked(object sender, RoutedEventArgs e)
        {
            var phoneNumber = PhoneNumberInput.Text;

            // Stripping happens before validation, so the string that is validated is the same one
            // that gets stored.
            phoneNumber = PhoneNumber.PhoneNumberCharacterStrip(phoneNumber);

            if(PhoneNumber.Validate(phoneNumber))
            {
                try
                {
                    // Each new entry is dated today. A missing storage directory gets its own
                    // friendlier message, and any other failure shows its raw exception message.
                    PelvoLinDncEngine.Default.Add(ListType.Company, phoneNumber, DateTime.Today);
                    FillList();
                    PhoneNumberAddStatusTextBlock.Text = "Phone number successfully added.";
                    // The input is cleared only on success, so a rejected number stays in the box
                    // for correction.
                    PhoneNumberInput.Text = "";
                }
                catch(DirectoryNotFoundException dirNotFoundEx)
                {
                    HockeyClient.Current.TrackException(dirNotFoundEx);
                    var error = new Error("The system could not find or create the data storage path. Please ensure that the drive is connected.",ErrorType.Severe);
                    error.Display();
                }
                catch(Exception ex)
                {
                    HockeyClient.Current.TrackException(ex);
                    var error = new Error(ex.Message, ErrorType.Severe);
                    error.Display();
                }
            }
            else
            {
                // Failing validation is only a warning, and nothing is sent to the engine.
                var error = new Error("Invalid phone number.", ErrorType.Warning);
                error.Display();
            }
        }

        private void FillList()
        {
            // Invoke runs at once when called on the UI thread and marshals the call when it comes
            // from the delete continuation's pool thread.
            Dispatcher.Invoke(() =>
            {
                // Each area-code key becomes an anonymous object with an AreaCode property. The
                // grid binds to that property, and DeleteListClicked reads it back through
                // dynamic.
                var customLists = PelvoLinDncEngine.Default.GetDncAreaCodeLists(ListType.Company)
                        .Select(x => x.Key)
                        .OrderBy(x => x)
                        .Select(x => new { AreaCode = x });

                CustomListsGrid.ItemsSource = customLists;
            });
        }

        private void ImportCompanyListClicked(object sender, RoutedEventArgs e)
        {
            // Only one file can be picked, since the importer takes a single path.
            var ofd = new OpenFileDialog {Filter = AppSettings.SupportedInportFileFormats, CheckPathExists = true, Multiselect = false, FileName = ""};

            if(ofd.ShowDialog(this) == true)
            {
                var importDialog = new CustomImporter(ofd.FileName) {Owner = this};

                // If the importer reports an error state after it is built, its dialog is never
                // shown and the grid is left untouched.
                if(importDialog.InErrorState)
                {
                    return;
                }

                try
                {
                    // The grid is refreshed only when the importer closes with a true result.
                    if(importDialog.ShowDialog() == true)
                    {
                        FillList();
                    }
                }
                catch(Exception ex)
                {
                    HockeyClient.Current.TrackException(ex);
                    new Error(ex.Message, ErrorType.Severe).Display();
                }
            }
        }

        private void DeleteListClicked(object sender, RoutedEventArgs e)
        {
            // Get confirmation from the user
            if(MessageBox.Show(this, "Please confirm that you want to delete the list(s) by clicking 'Yes'", "Confirmation Required", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                try
                {
                    // Rows are anonymous types from FillList, so they are cast to dynamic and
                    // AreaCode is resolved at runtime.
                    var selectedItems = CustomListsGrid.SelectedItems?.Cast<dynamic>();
                    if (selectedItems != null)
                    {
                        var tasks = new List<Task>(selectedItems.Count());

                        foreach (var selectedItem in selectedItems)
                        {
                            // Each selected list is deleted in its own task, so the lists are
                            // deleted concurrently. Since C# 5 the foreach variable is fresh on
                            // each iteration, so every lambda captures its own row.
                            tasks.Add(Task.Run(() => { PelvoLinDncEngine.Default.DeleteList(ListType.Company, selectedItem.AreaCode); }));
                        }

                        // The refresh runs on a pool thread once every delete has finished, which
                        // is why FillList goes through the dispatcher. A failed delete is reported
                        // there too, as the catch below cannot see it.
                        Task.WhenAll(tasks).ContinueWith(t =>
                        {
                            if (t.IsFaulted)
                            {
                                HockeyClient.Current.TrackException(t.Exception);
                                // WhenAll wraps failures in an AggregateException, and
                                // InnerException gives only the first one, so only that message is
                                // shown.
                                new Error(t.Exception.InnerException.Message, ErrorType.Severe).Display();
                            }
                            // The refresh runs even after a fault, so the grid shows whatever
                            // lists remain.
                            FillList();
                        });
                    }
                }
                catch(Exception ex)
                {
                    HockeyClient.Current.TrackException(ex);
                    var error = new Error(ex.Message, ErrorType.Severe);
                    error.Display();
                }
            }
        }

        private void ResetAllListsClicked(object sender, RoutedEventArgs e)
        {
            // Selecting everything and reusing the delete path means a reset still asks for
            // confirmation.
            CustomListsGrid.SelectAllCells();
            DeleteListClicked(sender, e);
        }

        private void SelectAllMenuItemClicked(object sender, RoutedEventArgs e)
        {
            CustomListsGrid.SelectAllCells();
        }

        private void CustomListsGridSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Enable the delete menu option only if a cell is selected
            ((MenuItem) CustomListsGrid.ContextMenu.Items[1]).IsEnabled = CustomListsGrid.SelectedCells.Count > 0;
        }

        private void CustomListsGridOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // DeleteListClicked never reads its arguments, so nulls are passed, and the Delete
                // key still goes through the confirmation prompt.
                DeleteListClicked(null, null);
            }
        }

        private async void ExportCustomListsClicked(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog
            {
                CheckPathExists = true,
                Filter = "(*.csv) Comma Seperated Values|*.csv",
                DefaultExt = ".csv",
                FileName = "custom-dnc-export.csv",
                ValidateNames = true,
                OverwritePrompt = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };

            if (dialog.ShowDialog() == true)
            {
                // The whole company list is read here, before the try block, so errors while
                // collecting numbers are not caught by the catch below.
                var customLists = PelvoLinDncEngine.Default.GetDncAreaCodeLists(ListType.Company);

                // A one-column table is built fully in memory before anything is written to disk.
                var exportDt = new System.Data.DataTable();
                exportDt.Columns.Add("Phone Number");

                foreach (var areaCode in customLists.Keys)
                {
                    // Each stored number is prefixed with its area-code key. For example, key 212
                    // and number 5550100 export as 2125550100.
                    PelvoLinDncEngine.Default.GetDncNumbers(areaCode, ListType.Company)
                        .Select(n => areaCode + n).ToList().ForEach(n =>
                        {
                            var row = exportDt.NewRow();
                            row["Phone Number"] = n;
                            exportDt.Rows.Add(row);
                        });
                }

                try
                {
                    var writer = new CsvWriter(exportDt, ',', dialog.FileName);

                    // Awaiting the write keeps the window responsive. Because the handler is async
                    // void, exceptions are handled only by the catch below.
                    await writer.WriteAsync();
                }
                catch (Exception ex)
                {
                    HockeyClient.Current.TrackException(ex);
                    new Error(ex.Message, ErrorType.Severe).Display();
                }
            }
        }
    }
}
