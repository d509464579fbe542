/*
 * Holds a message and its severity until Display shows it through Info.Show, which runs on the UI
 * thread.
 */
using System.Windows;

namespace GalbeLix.DNC.UI
{
    public class Error
    {
        private readonly string _message;
        private readonly ErrorType _errorType;

        public Error(string message, ErrorType errorType)
        {
            _message = message;
            _errorType = errorType;
        }

        public void Display()
        {
            // Every type other than Severe is shown as a warning.
            if (_errorType == ErrorType.Severe)
                Info.Show(_message, "Error", MessageBoxImage.Error);
            else
                Info.Show(_message, "Warning", MessageBoxImage.Warning);
        }
    }
}
