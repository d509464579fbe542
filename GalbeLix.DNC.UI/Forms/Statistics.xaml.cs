/*
 * Shows the totals of a finished run, formatting each count with thousand separators and the
 * elapsed time as whole seconds.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace GalbeLix.DNC.UI.Forms
{
	public partial class Statistics
	{
		public Statistics(TimeSpan completedIn, int statsErrors, int statsFound, int statsNotFound, int statsInvalidPhoneNumbers, int statsNoList)
		{
			InitializeComponent();
			// Math.Round rounds halves to even, so 2.5 seconds shows as 2 and 3.5 as 4.
			CompletedInLabel.Text = $"{Math.Round(completedIn.TotalSeconds):N0} second(s)";
			DoNotCallContactsLabel.Text = $"{statsFound:N0}";
			CallableContactsLabel.Text = $"{statsNotFound:N0}";
			UnlistedInvalidPhoneNumbersLabel.Text = $"{statsInvalidPhoneNumbers:N0}";
			UnavailableAreaCodeListsLabel.Text = $"{statsNoList:N0}";
			ErrorsLabel.Text = $"{statsErrors:N0}";
		}

		private void ExitButtonClicked(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void HyperlinkRequestNavigated(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(e.Uri.ToString());
		}
	}
}
