/*
 * Shows the program's version, taken from the executing assembly, in a text block.
 */
namespace GalbeLix.DNC.UI.Forms
{
    public partial class About
    {
        public About()
        {
            InitializeComponent();
            VersionTextBlock.Text = $"Version {AppSettings.Version}";
        }
    }
}
