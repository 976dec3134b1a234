// Stand-in for the MahApps.Metro library, which is not served here: only the window base class
// that the add-in's views derive from, as a plain WPF window.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
