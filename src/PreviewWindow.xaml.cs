/*
 * Status window for the preview server. ShowLoaded is called from the server's output thread and
 * marshals to the UI to show the ready text; a double-click reopens the browser even if it was
 * opened before.
 */
using MahApps.Metro.Controls;
using System.Windows.Input;

namespace BestiaireAddin
{
    /// <summary>
    /// Interaction logic for PreviewWindow.xaml
    /// </summary>
    public partial class PreviewWindow : MetroWindow
    {
        private BestiaireAddin _addin;

        public PreviewWindow(BestiaireAddin addin)
        {
            InitializeComponent();
            _addin = addin;
        }

        public void ShowLoaded()
        {
            this.Dispatcher.Invoke(() =>
            {
                ReadyTextBlock.Text = "Pret";
            });
        }
        private void PreviewWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _addin.StartBrowserForPreview(true);
        }
    }
}
