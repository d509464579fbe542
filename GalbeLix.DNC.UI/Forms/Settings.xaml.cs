/*
 * Settings window for choosing the folder that holds the Do Not Call data. The constructor reads
 * the saved path and, if none is available, shows the default path and disables Cancel. OK creates
 * the folder if it is missing, saves the path and closes the window only when no step failed. Each
 * failure is tracked with HockeyApp and shown in an Error message.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.HockeyApp;
using Ookii.Dialogs.Wpf;

namespace GalbeLix.DNC.UI.Forms
{
    public partial class Settings : Window
    {
        public Settings()
        {

            InitializeComponent();

            // Blocks until the stored path is read; when ok is false the default path is shown
            // instead.
            var getPathResult = AppSettings.Default.GetDatabasePathAsync().Result;
            if(getPathResult.ok)
            {
                DncFilePathTextBox.Text = getPathResult.path;
            }
            else
            {
                DncFilePathTextBox.Text = AppSettings.DefaultPathSetting;
                CancelButtonButton.IsEnabled = false;
            }

        }

        private void CancelButtonClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RestoreDefaultSettingsClicked(object sender, RoutedEventArgs e)
        {
            // Only changes the text box; nothing is saved until OK is clicked.
            DncFilePathTextBox.Text = AppSettings.DefaultPathSetting;
        }

        private void FolderBrowserClicked(object sender, RoutedEventArgs e)
        {
            var browser = new VistaFolderBrowserDialog()
            {
                ShowNewFolderButton = true,
                Description = "Select a folder to store the Do Not Call data",
                UseDescriptionForTitle = true,
            };
       
            // ShowDialog returns a nullable bool, and only true means a folder was chosen;
            // otherwise the text is kept.
            if (browser.ShowDialog(this) == true)
            {
                DncFilePathTextBox.Text = browser.SelectedPath;
            }
        }

        private async void OkButtonClickedAsync(object sender, RoutedEventArgs e)
        {
            // Any failure below clears this flag, so the window stays open for the user to correct
            // the path.
            var close = true;

            try
            {
                if (!new DirectoryInfo(DncFilePathTextBox.Text).Exists)
                {
                    try
                    {
                        Directory.CreateDirectory(DncFilePathTextBox.Text);
                    }
                    catch (Exception ex)
                    {
                        HockeyClient.Current.TrackException(ex);
                        var er = new Error($"Error creating path {DncFilePathTextBox.Text}", ErrorType.Severe);
                        er.Display();
                        // Saving is still attempted after the folder could not be created.
                        close = false;
                    }
                }

                try
                {
                    await AppSettings.Default.SaveSettingsAsync(DncFilePathTextBox.Text);
                }
                catch (Exception ex)
                {
                    HockeyClient.Current.TrackException(ex);
                    var er = new Error("Error saving setting", ErrorType.Severe);
                    er.Display();
                    close = false;
                }

            }
            catch (Exception ex)
            {
                // Catches failures outside the inner handlers, such as an invalid path given to
                // DirectoryInfo, and shows them as warnings.
                HockeyClient.Current.TrackException(ex);
                var er = new Error(ex.Message, ErrorType.Warning);
                er.Display();
                close = false;
            }

            if (close)
            {
                Close();
            }

        }
    }
}
