namespace GalbeLix.DNC.UI.Controls
{
    /// <summary>
    /// The default area code and the file's area code and phone number columns, for a scrub or an
    /// import.
    /// </summary>
    public partial class ContactSettings
    {
        public ContactSettings()
        {
            InitializeComponent();
        }
    }
}
