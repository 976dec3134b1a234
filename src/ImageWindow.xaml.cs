/*
 * Lets the user pick an image, preview it, and set the caption, link and float direction. It then
 * awaits the add-in's insert before closing.
 */
using ImageMagick;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using MahApps.Metro.Controls;

namespace BestiaireAddin
{
    /// <summary>
    /// Interaction logic for ImageWindow.xaml
    /// </summary>
    public partial class ImageWindow : MetroWindow
    {
        private BestiaireAddin _addin;

        public ImageWindow(BestiaireAddin addin)
        {
            InitializeComponent();
            _addin = addin;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "GIF (*.gif*)|*.gif*|PNG (*.png*)|*.png*|JPEG (*.jpg;*.jpeg*)|*.jpg;*.jpeg*|BMP (*.bmp*)|*.bmp*";

            if (dialog.ShowDialog() == true)
            {
                SourceTextBox.Text = dialog.FileName;
                SourceImage.Source = new BitmapImage(new Uri(dialog.FileName));
            }
        }

        private async void InsertImageButton_Click(object sender, RoutedEventArgs e)
        {
            // The float direction is the text of the selected combo-box item, which the add-in
            // maps from "Gauche". The window closes only after the insert finishes, including when
            // the file was missing.
            await _addin.InsertImage(
                SourceTextBox.Text, 
                CaptionTextBox.Text, 
                IncludeLinkCheckBox.IsChecked.Value, 
                (DirectionComboBox.SelectedItem as ComboBoxItem).Content.ToString());
            this.Close();
        }
    }
}
