/*
 * Lists the tables of an Access database file so the user can pick one; the caller reads Tables
 * after the dialog returns true. Connect loads the tables off the UI thread with the typed
 * password and enables Next only when at least one table came back.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using GalbeLix.Data.FileDatabases.Access;
using Microsoft.HockeyApp;

namespace GalbeLix.DNC.UI.Forms
{
	public partial class MdbWizard : Window
	{
		public MdbWizard(string filePath)
		{
			FilePath = filePath;
			InitializeComponent();
		}

		private string FilePath { get; }
		public string[] Tables { get; set; }

		private void ExitClicked(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private async void ConnectClicked(object sender, RoutedEventArgs e)
		{
			var mdb = new MdbLoader();
			bool result;

			try
			{
				// The password is read on the UI thread before Task.Run, because WPF controls
				// can't be touched from the worker thread.
				var pw = PasswordTextBox.Password;
				await Task.Run(() => Tables = mdb.GetMdbTables(FilePath, pw));
				result = true;
			}
			catch (InvalidOperationException ex) when (ex.Message.Contains("Microsoft.ACE.OLEDB.12.0"))
			{
				// A missing ACE OLE DB provider is logged as an event and offers the download page
				// instead of the generic error dialog.
				HockeyClient.Current.TrackEvent("Missing  Microsoft.ACE.OLEDB.12.0");
				if (MessageBox.Show("Your computer is missing a necessary Microsoft Office component required to open this type of file.  Click 'Yes' to be taken to Microsoft's website so that you can install it.", "Required Component Missing", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
				{
					Process.Start("https://www.microsoft.com/en-us/download/details.aspx?id=13255");
				}
				result = false;
			}
			catch (Exception ex)
			{
				HockeyClient.Current.TrackException(ex);
				var error = new Error(ex.Message, ErrorType.Severe);
				error.Display();
				result = false;
			}
			if (result)
			{
				// A null or empty Tables counts as zero tables; the combo box is still filled, but
				// Next stays disabled.
				if ((Tables?.Length ?? 0) < 1)
				{
					var error = new Error("This database doesn't contain any tables.", ErrorType.Warning);
					error.Display();
					result = false;
				}
				TableCombobox.ItemsSource = Tables;
				TableCombobox.SelectedIndex = 0;
			}
			NextButton.IsEnabled = result;
		}

		private void NextButtonClicked(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}
	}
}
