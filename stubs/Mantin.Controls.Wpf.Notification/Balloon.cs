// Stand-in for Mantin.Controls.Wpf.Notification, which no registry serves: the members MainWindow
// uses. A Balloon is a small window beside its owner that shows its title and caption.
using System.Windows;
using System.Windows.Controls;

namespace Mantin.Controls.Wpf.Notification
{
    public enum BalloonType
    {
        Help
    }

    public class HelpBalloon : Control
    {
        public string Title { get; set; }
        public string Caption { get; set; }
        public bool AutoWidth { get; set; }
        public BalloonType BalloonType { get; set; }
    }

    public class Balloon : Window
    {
        public Balloon(Control control, string caption, BalloonType balloonType, double maxHeight, double maxWidth,
            bool autoWidth, bool showCloseButton, bool showHeader, string title)
        {
            Owner = GetWindow(control);
            Title = title;
            WindowStyle = WindowStyle.ToolWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            MaxHeight = maxHeight;
            MaxWidth = maxWidth;
            SizeToContent = autoWidth ? SizeToContent.WidthAndHeight : SizeToContent.Height;
            Content = new TextBlock { Text = caption, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10) };
        }
    }
}
