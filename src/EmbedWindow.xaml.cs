/*
 * Collects a piece of embed code and hands it to the add-in, which wraps it and inserts it at the
 * editor selection; Cancel only closes the window.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace BestiaireAddin
{
    /// <summary>
    /// Interaction logic for EmbedWindow.xaml
    /// </summary>
    public partial class EmbedWindow : MetroWindow
    {
        private BestiaireAddin _addin;
        public EmbedWindow(BestiaireAddin addin)
        {
            InitializeComponent();
            _addin = addin;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void InsertButton_Click(object sender, RoutedEventArgs e)
        {
            _addin.InsertEmbededContent(CodeTextBox.Text);
            this.Close();
        }
    }
}
