// Stand-in for the MahApps.Metro package, which is not served here: a MetroWindow that is a
// plain Window and a Badged that is a plain ContentControl.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public class Badged : ContentControl
    {
    }
}
