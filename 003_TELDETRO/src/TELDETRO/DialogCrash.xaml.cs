/*
 * Crash dialog whose three buttons each store a code in ResultCode and close the window via
 * DialogResult; callers read ResultCode after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELDETRO {
    /// <summary>
    /// Logique d'interaction pour DialogCrash.xaml
    /// </summary>
    public sealed partial class DialogCrash : Window {
        #region Membres
        /// <summary>
        /// 0 continue, 1 restart, 2 quit; it stays 0 if the window is closed without a button.
        /// </summary>
        public int ResultCode;
        #endregion

        #region Constructeur
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public DialogCrash() {
            InitializeComponent();
        }
        #endregion

        #region Methodes
        private void ContinueButton_Click(object sender, RoutedEventArgs e) {
            ResultCode = 0;
            DialogResult = true;
        }
        private void RestartButton_Click(object sender, RoutedEventArgs e) {
            ResultCode = 1;
            // Restart and quit both return false, so only ResultCode tells them apart.
            DialogResult = false;
        }
        private void QuitButton_Click(object sender, RoutedEventArgs e) {
            ResultCode = 2;
            DialogResult = false;
        }
        #endregion
    }
}
