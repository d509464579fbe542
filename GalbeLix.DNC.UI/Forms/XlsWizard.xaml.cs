/*
 * Lets the user pick a worksheet from the given names, with the first preselected; SelectedIndex
 * is copied only on Next, so after Exit it stays 0.
 */
using System.Windows;

namespace GalbeLix.DNC.UI.Forms
{
	public partial class XlsWizard
	{
		public XlsWizard(string[] sheets)
		{
			InitializeComponent();
			WorksheetCombobox.ItemsSource = sheets;
			WorksheetCombobox.SelectedIndex = 0;
		}

		public int SelectedIndex { get; private set; }

		private void ExitButtonClicked(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void NextButtonClicked(object sender, RoutedEventArgs e)
		{
			SelectedIndex = WorksheetCombobox.SelectedIndex;
			DialogResult = true;
			Close();
		}
	}
}
