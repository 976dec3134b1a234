/*
 * Lets the user choose an MP3, play it through a media element to check it, and insert it with a
 * caption through the add-in.
 */
using MahApps.Metro.Controls;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BestiaireAddin
{
    /// <summary>
    /// Interaction logic for SoundWindow.xaml
    /// </summary>
    public partial class SoundWindow : MetroWindow
    {
        private BestiaireAddin _addin;

        public SoundWindow(BestiaireAddin addin)
        {
            InitializeComponent();
            _addin = addin;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "MP3 (*.mp3*)|*.mp3*";

            if (dialog.ShowDialog() == true)
            {
                SourceTextBox.Text = dialog.FileName;
                SourceTextBox.Focus();
                SourceTextBox.CaretIndex = SourceTextBox.Text.Length - 1;

                // Test stays disabled until a file has been chosen through the dialog.
                TestButton.IsEnabled = true;
            }
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            SourceAudio.SetValue(MediaElement.SourceProperty, new Uri(SourceTextBox.Text));
        }

        private void InsertSoundButton_Click(object sender, RoutedEventArgs e)
        {
            // The path is sent as typed, so a missing file only gets the add-in's error box, and
            // the window closes either way.
            _addin.InsertSound(SourceTextBox.Text, CaptionTextBox.Text);
            this.Close();
        }
    }
}
