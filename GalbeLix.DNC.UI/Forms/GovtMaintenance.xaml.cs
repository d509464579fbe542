/*
 * Lists the FTC do-not-call area-code lists held by the default engine together with their ages,
 * and highlights those older than the engine's MaxListAge. The user can import list files or
 * delete selected lists. An import runs each chosen file through DncListUtitilities.ImportList
 * concurrently and refreshes the grid after each success. It then logs the engine's status data
 * under "GOVT", updates ApplicationStatus's list age and shows a non-modal ImportStatus window. A
 * delete starts one task per selected area code and refreshes the grid and list age once all of
 * them have ended. FillGridView is the one refresh path for both the UI thread and background
 * continuations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;
using GalbeLix.DNC.UI.Logging;
using Microsoft.HockeyApp;

namespace GalbeLix.DNC.UI.Forms
{
    /// <summary>
    /// Interaction logic for GovtMaintenance.xaml
    /// </summary>
    public partial class GovtMaintenance
    {
        public GovtMaintenance()
        {
            InitializeComponent();
            var badBrush = new SolidColorBrush(Colors.LightPink);
            // The comparison is strict. With a MaxListAge of 30, an age of 30 stays uncoloured and
            // 31 turns pink. One brush is shared by all rows.
            GovtListsGrid.LoadingRow += (o, e) =>
            {
                if (((GridViewData)(e.Row.Item)).Age > PelvoLinDncEngine.Default.MaxListAge)
                {
                    e.Row.Background = badBrush;
                } 
            };

            FillGridView();
        }

        private void FillGridView()
        {
            // Invoke lets background continuations call this method. On the UI thread it runs
            // inline.
            Dispatcher.Invoke(() =>
            {
                // Each pair's key is an area code and its value an age. The Select is lazy, so the
                // grid enumerates it and reads MaxListAge when it binds. The warning uses the same
                // strict test as the row colour.
                GovtListsGrid.ItemsSource = PelvoLinDncEngine.Default.GetDncAreaCodeLists(ListType.Ftc)
                    .Select(x => new GridViewData
                    {
                        AreaCode = x.Key,
                        Age = x.Value,
                        Warning = x.Value > PelvoLinDncEngine.Default.MaxListAge ? $"Older than {PelvoLinDncEngine.Default.MaxListAge} days" : ""
                    });
            });
        }

        private void ExitButtonClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ImportGovtListsClicked(object sender, RoutedEventArgs e)
        {
            var ofd = new Microsoft.Win32.OpenFileDialog
            {
                CheckFileExists = true,
                Title = "Select the government DNC file(s)",
                FileName = "",
                Multiselect = true,
                CheckPathExists = true
            };
            // FileOk fires inside ShowDialog. This handler only starts background work, so the
            // dialog returns while the import is still running.
            ofd.FileOk += (o, evnt) =>
            {
                var sw = Stopwatch.StartNew();
                ProcessingIndicatorLabel.DataContext = true;
                // The checkbox is read here on the UI thread, because the worker below cannot
                // touch controls.
                var deleteSourceFiles = DeleteSourceAfterImportCheckBox.IsChecked ?? false;
                Task.Run(() =>
                {
                    // Every file is started at once. The array holds the continuations, not the
                    // imports.
                    var tasks = new Task[ofd.FileNames.Length];
                    for (var i = 0; i < ofd.FileNames.Length; i++)
                    {
                        tasks[i] = DncListUtitilities.ImportList(false, ofd.FileNames[i], deleteSourceFiles)
                            .ContinueWith(t =>
                            {
                                // Each import's failure is handled inside its own continuation,
                                // which then completes normally. Because of this, a failed file
                                // does not fault WhenAll, and logging still runs. An
                                // ArgumentException is shown but not tracked.
                                if (t.IsFaulted)
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        var ex = t.Exception.GetBaseException();
                                        if (ex.GetType() != typeof(ArgumentException))
                                            HockeyClient.Current.TrackException(
                                                new Exception($"Failed importing Govt DNC List. {ex.Message}"));
                                        var error = new Error(ex.Message, ErrorType.Severe);
                                        error.Display();
                                    });
                                    return;
                                }
                                Dispatcher.Invoke(FillGridView);
                            });
                    }

                    try
                    {
                        // Wait blocks the worker until logging finishes, which is why the path is
                        // taken with .Result. Anything thrown inside the continuation reaches the
                        // catch below wrapped in an AggregateException.
                        Task.WhenAll(tasks).ContinueWith(t =>
                        {
                            var dbPath = AppSettings.Default.GetDatabasePathAsync().Result;
                            // When the path is missing, logging and the list-age update are
                            // skipped, but the status window still appears.
                            if (!dbPath.ok)
                            {
                                new Error("The database path could not be found", ErrorType.Severe).Display();
                                return;
                            }

                            var logger = new Logger(dbPath.path);
                            try
                            {
                                logger.LogImport("GOVT", PelvoLinDncEngine.Default.GetStatusData());
                            }
                            catch (Exception ex)
                            {
                                HockeyClient.Current.TrackException(ex);
                                var error = new Error(ex.Message, ErrorType.Warning);
                                error.Display();
                            }
                            // This runs after logging, even if logging failed.
                            ApplicationStatus.Default.UpdateListAge();
                        }).Wait();
                    }
                    catch (AggregateException ex)
                    {
                        HockeyClient.Current.TrackException(ex);
                        var error = new Error(
                            "An error occurred while importing Do Not Call List(s).\n\nReported Error(s):" +
                            ex.GetBaseException().Message, ErrorType.Severe);
                        Dispatcher.Invoke(() =>
                        {
                            error.Display();
                        });
                    }
                }).ContinueWith(t =>
                {
                    // This runs however the worker ended. It clears the indicator and shows the
                    // elapsed time in a non-modal window owned by the main window.
                    Dispatcher.Invoke(() =>
                    {
                        sw.Stop();
                        ProcessingIndicatorLabel.DataContext = false;
                        var statusInterface = new ImportStatus(sw.Elapsed)
                        {
                            Owner = Application.Current.MainWindow
                        };
                        statusInterface.Show();
                    });
                });
            };
            // Passing this makes the open dialog owned by the window.
            ofd.ShowDialog(this);
        }

        private void DeleteClicked(object sender, RoutedEventArgs e)
        {
            // No is the default button, so pressing Enter cancels.
            if (MessageBox.Show(this,
                    "Please confirm that you want to delete the list(s) by clicking 'Yes'", "Confirmation Required",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                try
                {
                    var selectedItems = GovtListsGrid.SelectedItems?.Cast<GridViewData>();
                    if (selectedItems != null)
                    {
                        var tasks = new List<Task>(selectedItems.Count());
                        foreach (var selectedItem in selectedItems)
                        {
                            // Each delete runs on its own task. The C# foreach variable is fresh
                            // on every iteration, so each lambda gets its own item.
                            tasks.Add(Task.Run(() =>
                            {
                                PelvoLinDncEngine.Default.DeleteList(ListType.Ftc, selectedItem.AreaCode);
                            }));
                        }

                        // This is not awaited. The grid and list age refresh once every delete has
                        // ended, whether or not any failed; a failure is reported there, as the
                        // catch below cannot see it.
                        Task.WhenAll(tasks)
                            .ContinueWith(t =>
                            {
                                if (t.IsFaulted)
                                {
                                    HockeyClient.Current.TrackException(t.Exception);
                                    // Only the first failure's message is shown. All failures are
                                    // tracked through the aggregate exception.
                                    new Error(t.Exception.InnerException.Message, ErrorType.Severe).Display();
                                }
                                FillGridView();
                                ApplicationStatus.Default.UpdateListAge();
                            });
                    }
                }
                catch (Exception ex)
                {
                    HockeyClient.Current.TrackException(ex);
                    var error = new Error(ex.Message, ErrorType.Severe);
                    error.Display();
                }
            }
        }

        private void DncDownloadClicked(object sender, RequestNavigateEventArgs e)
        {
            // The link target is passed to the shell, which opens it with the default handler for
            // that URI.
            Process.Start(e.Uri.ToString());
        }

        /// <summary>
        /// The context menu's second item is enabled only while at least one cell is selected. This
        /// depends on the item order set in XAML.
        /// </summary>
        private void GovtListsGridSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            ((MenuItem) GovtListsGrid.ContextMenu.Items[1]).IsEnabled = GovtListsGrid.SelectedCells.Count > 0;
        }

        private void SelectAllMenuItemClicked(object sender, RoutedEventArgs e)
        {
            GovtListsGrid.SelectAllCells();
        }

        private void GovtListsGridOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // The Delete key deletes the selection, still behind the confirmation prompt.
                DeleteClicked(null,null);
            }
        }

        /// <summary>
        /// This is a row model for the grid. Age is in days, matching the "days" in the warning
        /// text, and is compared against MaxListAge.
        /// </summary>
        private class GridViewData
        {
            public string AreaCode { get; set; }
            public int Age { get; set; }
            public string Warning { get; set; }
        }
    }
}
