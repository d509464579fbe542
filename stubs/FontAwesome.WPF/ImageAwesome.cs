// Stand-in for FontAwesome.WPF's ImageAwesome, which no registry serves: it keeps the icon the
// XAML names and whether it spins, and draws nothing.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        Spinner,
        ThList,
        Remove,
        Upload,
        Phone,
        PlusCircle
    }

    public class ImageAwesome : Control
    {
        public FontAwesomeIcon Icon { get; set; }
        public bool Spin { get; set; }
    }
}
