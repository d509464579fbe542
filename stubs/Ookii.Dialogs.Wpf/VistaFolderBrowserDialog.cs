// Stand-in for Ookii.Dialogs.Wpf's VistaFolderBrowserDialog, which no registry serves: it hands on
// to Windows Forms' FolderBrowserDialog, which takes the active window as its owner.
using System.Windows;
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public bool ShowNewFolderButton { get; set; }
        public string Description { get; set; }
        public bool UseDescriptionForTitle { get; set; }
        public string SelectedPath { get; private set; }

        public bool? ShowDialog(Window owner)
        {
            using (var dialog = new FolderBrowserDialog { ShowNewFolderButton = ShowNewFolderButton, Description = Description })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
