/*
 * Main window code-behind for checking phone numbers against do-not-call lists and for reaching
 * the other tools. On load it resolves the database path, saving and using the default when none
 * resolves, opens the engine connection and refreshes the list age, while the title follows
 * registration status changes. A ten-digit number, typed or submitted, goes through Search, which
 * asks the shared engine for the area code's list age and the number's status, then paints the
 * status block and shows or hides the no-area-code explanation row. Menu handlers open owned modal
 * dialogs or external pages, the scrub button checks the licence and the chosen file, and the
 * update handlers check for, download and launch a newer installer.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;

using GalbeLix.DNC.UI.Forms.Reports;
using GalbeLix.DNC.UI.Logging;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;

using Microsoft.HockeyApp;
using Microsoft.Win32;

using Mantin.Controls.Wpf.Notification;

using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;

namespace GalbeLix.DNC.UI.Forms
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // The title is refreshed only when RegistrationStatus raises a change, so it stays as
            // initially set until the first such notification.
            ApplicationStatus.Default.PropertyChanged += (o,e) =>
            {
                if (e.PropertyName == "RegistrationStatus")
                {
                    switch (ApplicationStatus.Default.RegistrationStatus)
                    {
                        // Full licences get the plain title; every other licence value, not only
                        // Lite, gets the Lite title.
                        case LicenseType.Full:
                            Title = $"Do Not Call List Registry Check {AppSettings.Version}";
                            break;
                        default:
                            Title = $"Do Not Call List Registry Check Lite {AppSettings.Version}";
                            break;
                    }
                }
            };

            // The path is resolved before SetConnection, and UpdateListAge runs last, after the
            // engine has been pointed at the chosen path.
            Loaded += async (o,e) =>
                      {
                          var pathResults = await AppSettings.Default.GetDatabasePathAsync();

                          if (! pathResults.ok)
                          {
                              // When no stored path resolves, the default is saved so later
                              // lookups find it, and the same default is used for this session's
                              // connection.
                              await AppSettings.Default.SaveSettingsAsync(AppSettings.DefaultPathSetting);
                          }

                          Dncl.SetConnection(pathResults.ok ? pathResults.path : AppSettings.DefaultPathSetting);

                          ApplicationStatus.Default.UpdateListAge();
                      };
        }

        /// <summary>
        /// Brush restored to the status block whenever the input is no longer a full ten-digit
        /// number.
        /// </summary>
        private readonly SolidColorBrush _defaultStatusBrush = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Help balloon currently shown, if any; kept so hovering again does not create a second
        /// one while it is still loaded.
        /// </summary>
        private Balloon _balloon;
        /// <summary>
        /// Every lookup goes through the shared default engine, so the connection set at load
        /// applies to all searches.
        /// </summary>
        private IDncEngine Dncl => PelvoLinDncEngine.Default;

        private void ExitClicked(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Toggles always-on-top and mirrors the new state in the check mark; sender must be the
        /// MenuItem or the cast throws.
        /// </summary>
        private void OnTopClicked(object sender, RoutedEventArgs e)
        {
            Topmost = !Topmost;
            ((MenuItem) sender).IsChecked = Topmost;
        }

        /// <summary>
        /// The button mainly adds the warning for wrong lengths, since a valid ten-digit entry
        /// already triggered a search when the text changed.
        /// </summary>
        private void SingleSearchClicked(object sender, RoutedEventArgs e)
        {
            var phoneText = SinglePhoneNumberSearchInput.Text;
            
            phoneText = PhoneNumber.PhoneNumberCharacterStrip(phoneText);
            
            // Length is checked after stripping, so only the characters that remain count toward
            // the ten.
            if (phoneText.Length != 10)
            {
                var error = new Error("Invalid phone number.  Please enter a 10 digit phone number.", ErrorType.Warning);
                error.Display();
                return;
            }

            Search(phoneText);
        }
                
        /// <summary>
        /// Expects a stripped ten-character number; its first three characters are used as the area
        /// code for the FTC list age lookup.
        /// </summary>
        private void Search(string phoneText)
        {
            try
            {
                var listAge = Dncl.GetListAge(phoneText.Substring(0, 3), ListType.Ftc);
                var noAreaCodeList = false;

                // Each listed status sets text and colour; a status not listed here leaves the
                // previous text and colour in place, and the day suffix below is still appended.
                switch (Dncl.GetPhoneNumberStatus(PhoneNumber.PhoneNumberCharacterStrip(phoneText)))
                {
                    // Listing on either source, or on an expired FTC list, all count as Do Not
                    // Call in red.
                    case Status.DoNotCallFtc:
                    case Status.DoNotCallCompany:
                    case Status.DoNotCallFtcListExpired:
                        SinglePhoneSearchStatusTextBlock.Text = "Do Not Call";
                        SinglePhoneSearchStatusTextBlock.Background = new SolidColorBrush
                        {
                            Color = Colors.IndianRed
                        };
                        break;

                    // Only this case shows the explanation row; every other outcome hides it
                    // below.
                    case Status.ListNotFound:
                        SinglePhoneSearchStatusTextBlock.Text = "Area Code List Not Found";
                        SinglePhoneSearchStatusTextBlock.Background = new SolidColorBrush
                        {
                            Color = Colors.IndianRed
                        };
                        noAreaCodeList = true;
                        break;

                    case Status.Ok:
                        SinglePhoneSearchStatusTextBlock.Text = "OK";
                        SinglePhoneSearchStatusTextBlock.Background = new SolidColorBrush
                        {
                            Color = Colors.ForestGreen
                        };
                        break;

                    case Status.OkFtcListExpired:
                        SinglePhoneSearchStatusTextBlock.Text = "OK (Expired List)";
                        SinglePhoneSearchStatusTextBlock.Background = new SolidColorBrush
                        {
                            Color = Colors.Yellow
                        };
                        break;
                }

                if (noAreaCodeList)
                {
                    ShowNoAreaCodeExplanation();
                }
                else
                {
                    HideNoAreaCodeExplanation();
                }

                // An age of int.MaxValue gets no suffix; any smaller age is appended, for example
                // "OK [12 days]".
                if (listAge < int.MaxValue)
                {
                    SinglePhoneSearchStatusTextBlock.Text += $" [{listAge} days]";
                }
            }
            catch (Exception generalException)
            {
                // Lookup failures are sent to HockeyApp and shown as a severe error; the status
                // block is not reset here.
                HockeyClient.Current.TrackException(generalException);
                var error = new Error(generalException.Message, ErrorType.Severe);
                error.Display();
            }
        }

        /// <summary>
        /// Collapses the explanation row to zero height and puts the rectangle's top margin back to
        /// 0.
        /// </summary>
        private void HideNoAreaCodeExplanation()
        {
            NoAreaCodeExplanationRowDefinition.Height = new GridLength(0, GridUnitType.Pixel);
            NoAreaCodeExplanationRowDefinitionRectangle.Margin = new Thickness(0, 0, 0.2, 0);
        }

        private void ShowNoAreaCodeExplanation()
        {
            // The row is 15 pixels tall and the rectangle moves up by 2 while the explanation is
            // visible.
            NoAreaCodeExplanationRowDefinition.Height = new GridLength(15, GridUnitType.Pixel);
            NoAreaCodeExplanationRowDefinitionRectangle.Margin = new Thickness(0, -2, 0.2, 0);
        }

        private void GovtMaintenanceClicked(object sender, RoutedEventArgs e)
        {
            new GovtMaintenance
            {
                Owner = this
            }.ShowDialog();
        }

        /// <summary>
        /// Searches as soon as the stripped input is exactly ten characters, so typing or pasting a
        /// full number needs no button press; any other length clears the status and hides the
        /// explanation.
        /// </summary>
        private void SinglePhoneNumberSearchInputTextChanged(object sender, TextChangedEventArgs e)
        {
            var phoneText = SinglePhoneNumberSearchInput.Text;
            phoneText = PhoneNumber.PhoneNumberCharacterStrip(phoneText);

            if (phoneText.Length == 10)
            {
                Search(phoneText);
            }
            else if (SinglePhoneSearchStatusTextBlock != null)
            {
                // The null check covers the event firing before the status block has been assigned
                // during initialisation.
                SinglePhoneSearchStatusTextBlock.Background = _defaultStatusBrush;
                SinglePhoneSearchStatusTextBlock.Text = "";
                HideNoAreaCodeExplanation();
            }
        }

        private void CustomImportClicked(object sender, RoutedEventArgs e)
        {
            new CompanyMaintenance
            {
                Owner = this
            }.ShowDialog();
        }

        private void AboutMenuItemClicked(object sender, RoutedEventArgs e)
        {
            new About
            {
                Owner = this
            }.ShowDialog();
        }

        private void SettingsMenuItemClicked(object sender, RoutedEventArgs e)
        {
            new Settings
            {
                Owner = this
            }.ShowDialog();
        }

        private void PurchaseMenuItemClicked(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://software-vendor.example/do-not-call-list-registry-check/purchase");
        }

        private void ReportBugMenuItemClicked(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start($"https://software-vendor.example/contact-us?Subject=BUG REPORT [DNCLRC][{AppSettings.Version}]");
        }

        private void EnterRegistrationMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // Unlike the other dialogs here, Registration is shown without an Owner.
            new Registration().ShowDialog();
        }

        private void ImportReportMenuItemClicked(object sender, RoutedEventArgs e)
        {
            new ImportReport
            {
                Owner = this
            }.ShowDialog();
        }

        private void ScrubButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only the Lite licence is blocked; it gets the registration request dialog instead of
            // a scrub.
            if (ApplicationStatus.Default.RegistrationStatus == LicenseType.Lite)
            {
                new RegistrationRequest(RegistrationRequest.MessageToDisplay.ExpiredFeatureMessage)
                {
                    Owner = this
                }.ShowDialog();
                return;
            }

            // With no file chosen yet the file dialog opens first; if it is cancelled the text
            // stays empty and the next check skips the scrub.
            if (FileToScrubTextBox.Text.Length == 0)
                OpenFileToScrubButtonClicked(this, null);

            // Scrub opens modeless, so the main window stays usable while it is open.
            if (FileToScrubTextBox.Text.Length > 0)
                new Scrub(FileToScrubTextBox.Text).Show();
        }

        private void OpenFileToScrubButtonClicked(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog
                {
                    Filter = AppSettings.SupportedInportFileFormats,
                    CheckPathExists = true,
                    Multiselect = false,
                    FileName = ""
                };

            // ShowDialog returns false or null on cancel; only true updates the chosen file.
            var result = fileDialog.ShowDialog(this);

            if (result.HasValue && result.Value)
            {
                FileToScrubTextBox.Text = fileDialog.FileName;
            }
        }

        private void ScrubReportClicked(object sender, RoutedEventArgs e)
        {
            new ScrubReport
            {
                Owner = this
            }.ShowDialog();
        }

        private void NoAreaCodeListFoundExplanationLinkOnMouseEnter(object sender, MouseEventArgs e)
        {
            var helpBalloon = NoAreaCodeListExplanationHelpBalloon;
            // A new balloon is built only when none exists or the last one is no longer loaded, so
            // repeated mouse-overs do not stack balloons.
            if (_balloon == null || !_balloon.IsLoaded)
            {
                _balloon = new Balloon(helpBalloon, helpBalloon.Caption, helpBalloon.BalloonType, helpBalloon.MaxHeight, helpBalloon.MaxWidth, helpBalloon.AutoWidth, true, true, helpBalloon.Title);
                _balloon.Show();
            }
        }

        private void ManualClicked(object sender, RoutedEventArgs e)
        {
            // The help path is built from the current working directory, not from the executable's
            // folder.
            System.Diagnostics.Process.Start(Path.Combine(Directory.GetCurrentDirectory(), "Help\\index.html"));
        }

        /// <summary>
        /// An available update is passed to UpdateFoundClicked for confirmation; as that handler is
        /// async void, failures inside it are handled there and never reach this catch.
        /// </summary>
        private async void CheckForUpdatesClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!await Code.Updater.IsUpdateable())
                {
                    var info = new Info("You have the latest version");
                    info.Display();
                }
                else
                {
                    UpdateFoundClicked(sender,e);
                }
            }
            catch (Exception generalException)
            {
                HockeyClient.Current.TrackException(generalException);
                var error = new Error("We could not determine the latest version at this time.  Please try again later.", ErrorType.Severe);
                error.Display();
            }
        }

        /// <summary>
        /// The startup check only reveals the update menu item; failures are tracked without
        /// telling the user.
        /// </summary>
        private async void MainWindowOnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (await Code.Updater.IsUpdateable())
                {
                    UpdateFoundMenuItem.Visibility = Visibility.Visible;
                }
            }
            catch (Exception generalException)
            {
                HockeyClient.Current.TrackException(generalException);
            }
        }

        private async void UpdateFoundClicked(object sender, RoutedEventArgs e)
        {
            var update = MessageBox.Show(this, "A newer version of this software has been found.  Would you like to install it now?", "Update Found", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (update == MessageBoxResult.Yes)
            {
                try
                {
                    var client = new HttpClient();
                    var stream = await client.GetStreamAsync("https://software-vendor.example/install-dnclrc5.exe");
                    var pathResults = await AppSettings.Default.GetDatabasePathAsync();

                    // Without a resolved settings path the update stops here with an error before
                    // anything is written.
                    if (!pathResults.ok)
                    {
                        new Error("Could not save installation file", ErrorType.Severe).Display();
                        return;
                    }

                    // The temporary file only supplies a unique name; it is deleted and the
                    // installer is written under a name derived from it with .tmp replaced by
                    // .exe.
                    var tempFile = Path.GetTempFileName();
                    var tempPath = Path.Combine(pathResults.path, tempFile).Replace(".tmp",".exe");
                    File.Delete(tempFile);

                    using (client)
                    using (stream)
                    using (var fileStream = File.Create(tempPath))
                    {
                        await stream.CopyToAsync(fileStream);
                    }

                    // The installed product is uninstalled through wmic, and WaitForExit blocks
                    // until that finishes before the new installer starts.
                    System.Diagnostics.Process.Start("wmic","product where name=\"Do Not Call List Registry Check 5\" call uninstall").WaitForExit();

                    try
                    {
                        // The window closes only if the installer process started without
                        // throwing.
                        System.Diagnostics.Process.Start(tempPath);
                        Close();
                    }
                    catch (Exception generalException)
                    {
                        HockeyClient.Current.TrackException(generalException);
                        new Error("The new version could not be started.  Please download and install it again.", ErrorType.Severe).Display();
                    }
                    finally
                    {
                        try
                        {
                            // The downloaded installer is deleted whether or not it started; a
                            // failed delete is only tracked.
                            File.Delete(tempPath);
                        }
                        catch (Exception generalException)
                        {
                            HockeyClient.Current.TrackException(generalException);
                        }
                    }
                }
                catch (Exception generalException)
                {
                    // A failed download or save reaches the user instead of ending the program.
                    HockeyClient.Current.TrackException(generalException);
                    new Error("The update could not be installed.  Please try again later.", ErrorType.Severe).Display();
                }
            }
        }
    }
}
