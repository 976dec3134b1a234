/*
 * Shows deployment progress. The STEP numbers arrive from the add-in's reader thread, which is why
 * every UI change goes through the Dispatcher.
 */
using FontAwesome.WPF;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace BestiaireAddin
{
    /// <summary>
    /// Interaction logic for DeployProgressWindow.xaml
    /// </summary>
    public partial class DeployProgressWindow : MetroWindow
    {
        private BestiaireAddin _bestiaireAddin;

        public int FinalStep { get; set; }

        public DeployProgressWindow(BestiaireAddin addin)
        {
            InitializeComponent();
            _bestiaireAddin = addin;
            this.DataContext = this;
        }

        /// <summary>
        /// When stepCount equals FinalStep, the cancel button is disabled, a completion box is
        /// shown and the window closes. That message box runs on the calling reader thread and
        /// holds further output until it is dismissed.
        /// </summary>
        public void UpdateProgress(int stepCount)
        {
            this.Dispatcher.Invoke(() =>
            {
                DeployProgressBar.Value = stepCount;
            });

            if (stepCount == FinalStep)
            {
                this.Dispatcher.Invoke(() =>
                {
                    CancelButton.IsEnabled = false;
                });

                MessageBox.Show("Déploiment terminé!", "Déploiment", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Dispatcher.Invoke(() =>
                {
                    Close();
                });
            }
        }

        /// <summary>
        /// Cancels through the add-in, which kills the script tree, then confirms and closes the
        /// window.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _bestiaireAddin.CancelDeployment();
            MessageBox.Show("Déploiment annulé!", "Déploiment", MessageBoxButton.OK, MessageBoxImage.Warning);
            Close();
        }
    }
}
