/*
 * Update notice: the hyperlink opens a download web page in the default browser, and the button
 * closes the dialog with a true result.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using WpfAnimatedGif;

namespace TELDETRO {
    /// <summary>
    /// Logique d'interaction pour DialogMpmComUpdate.xaml
    /// </summary>
    public sealed partial class DialogMpmComUpdate : Window {
        #region Membres

        #endregion
        #region Constructeur
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public DialogMpmComUpdate() {
            InitializeComponent();
        }
        #endregion
        #region Accesseurs

        #endregion
        #region Events

        #endregion
        #region Methodes
        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            // Passes the page to Process.Start, which opens it through the shell's default handler
            // for web addresses.
            Process.Start("http://www.download-site.example/index.html#!/c1fwv");
        }

        private void button1_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }
        #endregion
    }
}
