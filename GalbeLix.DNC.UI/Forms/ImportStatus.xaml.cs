/*
 * Shows how long an import took and lists each status line from the shared default engine, then
 * clears those lines.
 */
using System;
using System.Windows;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;

namespace GalbeLix.DNC.UI.Forms {
    public partial class ImportStatus : Window {
        public ImportStatus(TimeSpan duration) {
            InitializeComponent();
            // Hours, minutes and seconds with literal unit letters, so 1:05:09 shows as "1h 5m
            // 9s"; whole days are not shown.
            TotalExecutionTimeLabel.Text = duration.ToString(@"h\h\ m\m\ s\s");

            foreach(var status in PelvoLinDncEngine.Default.GetStatusData()) {
                ImportStatusTextBlock.Text += $@"{status}{Environment.NewLine}";
            }
            // Cleared after reading so these lines do not show up again in the next window.
            PelvoLinDncEngine.Default.ClearStatusData();
        }

        private void OkClicked(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
