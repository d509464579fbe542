/*
 * Shows an animated "Processing" label while the bound DataContext is true and clears it when
 * false. The DataContext may be a bool or a string that bool.Parse accepts, such as "True". The
 * timer and dot counter are locals captured by the handlers, so each DataContext change sees the
 * state left by the last one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GalbeLix.DNC.UI.Controls
{
    /// <summary>
    ///     Interaction logic for ProcessingIndicator.xaml
    /// </summary>
    public partial class ProcessingIndicator : UserControl
    {
        public ProcessingIndicator()
        {
            DispatcherTimer timer = null;
            var dotCount = 0;

            // Subscribed before InitializeComponent, but it only runs on later DataContext
            // changes, after Text and ProcessingIcon are assigned.
            DataContextChanged += (o, e) =>
            {
                var isProcessing = e.NewValue is string
                    ? bool.Parse(e.NewValue.ToString())
                    : (bool)e.NewValue;

                if (isProcessing)
                {
                    Text.Text = "Processing";
                    ProcessingIcon.Visibility = Visibility.Visible;

                    timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromSeconds(1);

                    timer.Tick += (obj, evnt) =>
                    {
                        Text.Text = "Processing";
                        // dotCount runs 0, 1, 2, 3 and then back to 0, so the label cycles from
                        // "Processing" to "Processing..." at one step per second.
                        for (var i = 0; i < dotCount; i++)
                        {
                            Text.Text += ".";
                        }

                        dotCount++;
                        if (dotCount > 3)
                        {
                            dotCount = 0;
                        }
                    };

                    timer.Start();
                }
                else
                {
                    // dotCount is not reset here, so the next run resumes the dot cycle where this
                    // one stopped.
                    timer?.Stop();
                    Text.Text = "";
                    ProcessingIcon.Visibility = Visibility.Hidden;
                }
            };

            InitializeComponent();
        }
    }
}
