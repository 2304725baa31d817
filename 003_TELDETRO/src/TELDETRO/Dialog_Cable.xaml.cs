/*
 * Modal WPF window that shows an image loaded from a URI above a message, returning true for OK
 * and false for cancel, with the caller choosing whether cancel is enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TELDETRO
{
    public sealed partial class DialogCable : Window
    {

        private BitmapImage   myBitmapImage;
        private Uri            myUriSource;

        public DialogCable(string uri, string message, string title, bool actif)
        {
            InitializeComponent();


            //Setting the source, which returns an image
            myUriSource = new Uri(uri);
            myBitmapImage = new BitmapImage();
            // UriSource only takes effect between BeginInit and EndInit; new Uri above throws on a
            // relative or malformed string.
            myBitmapImage.BeginInit();
            myBitmapImage.UriSource = myUriSource;
            myBitmapImage.EndInit();
            PreviewImage.Source = myBitmapImage;

            MessageText.Text = message;
            CancelButton.IsEnabled = actif;
            
            this.Title = title;

        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, and ShowDialog returns this value.
            this.DialogResult = true;
        }

        private void Annuler_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
