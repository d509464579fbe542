using System.Windows;

namespace GalbeLix.DNC.UI
{
    public class Info
    {
        private readonly string _message;

        public Info(string message)
        {
            _message = message;
        }

        public void Display()
        {
            Show(_message, "Information", MessageBoxImage.Information);
        }

        /// <summary>
        /// Shows the message box on the UI thread, since callers display from pool threads too.
        /// </summary>
        internal static void Show(string message, string caption, MessageBoxImage image)
        {
            Application.Current.Dispatcher.Invoke(() => MessageBox.Show(message, caption, MessageBoxButton.OK, image));
        }
    }
}
