// Stand-in for Xceed.Wpf.Toolkit's MaskedTextBox, which no registry serves: a plain TextBox that
// keeps its Mask and PromptChar and does not apply them.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class MaskedTextBox : TextBox
    {
        public string Mask { get; set; }
        public char PromptChar { get; set; }
    }
}
