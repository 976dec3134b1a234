/*
 * Collects a quote and its credit and passes them to the add-in, which builds the blockquote HTML
 * and inserts it at the editor selection before this window closes.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace BestiaireAddin
{
    /// <summary>
    /// Interaction logic for QuoteWindow.xaml
    /// </summary>
    public partial class QuoteWindow : MetroWindow
    {
        private BestiaireAddin _addin;
        public QuoteWindow(BestiaireAddin addin)
        {
            InitializeComponent();
            _addin = addin;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void InsertButton_Click(object sender, RoutedEventArgs e)
        {
            _addin.InsertQuote(CitationTextBox.Text, CreditTextBox.Text);
            this.Close();
        }
    }
}
