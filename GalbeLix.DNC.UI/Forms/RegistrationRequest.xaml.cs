/*
 * Shows a purchase prompt whose text is chosen on Loaded from the MessageToDisplay value given to
 * the constructor; the hyperlink opens its target with the system's default handler, and Exit just
 * closes the window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace GalbeLix.DNC.UI.Forms
{
	public partial class RegistrationRequest
	{
		private const string AvailableInFullOnlyMessage = "This feature is only available in the Full version of Do Not Call List Registry Check.  Please click below to purchase a license for the full version to unlock all scrubbing features.";
		private const string ExpiredFeatureMessage = "The trial period for this feature has expired.  Please click below to purchase a license for the full version to unlock all scrubbing features.";

		private readonly MessageToDisplay _messageToDisplay;

		public RegistrationRequest(MessageToDisplay messageToDisplay)
		{
			_messageToDisplay = messageToDisplay;
			InitializeComponent();
		}

		private void HyperlinkRequestNavigated(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(e.Uri.ToString());
		}

		/// <summary>
		/// Each member shares its name with the message constant it selects in
		/// RegistrationRequestOnLoaded.
		/// </summary>
		public enum MessageToDisplay { AvailableInFullOnlyMessage, ExpiredFeatureMessage }

		private void ExitButtonClicked(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void RegistrationRequestOnLoaded(object sender, RoutedEventArgs e)
		{
			switch (_messageToDisplay)
			{
				case MessageToDisplay.AvailableInFullOnlyMessage:
					MessageTextBox.Text = AvailableInFullOnlyMessage;
					break;
				case MessageToDisplay.ExpiredFeatureMessage:
					MessageTextBox.Text = ExpiredFeatureMessage;
					break;
				default:
					// Reached only for a value outside the enum, such as a cast integer; the
					// exception is thrown from inside the Loaded handler.
					throw new ArgumentOutOfRangeException(nameof(_messageToDisplay), _messageToDisplay, null);
			}
		}
	}
}
