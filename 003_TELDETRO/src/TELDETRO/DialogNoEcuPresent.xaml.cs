/*
 * Informational dialog whose only handler, OK, closes the window with a true dialog result;
 * closing it any other way makes ShowDialog return false.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELDETRO {
    /// <summary>
    /// Logique d'interaction pour DialogNoEcuPresent.xaml
    /// </summary>
    public sealed partial class DialogNoEcuPresent : Window {
        #region Membres

        #endregion

        #region Constructeur
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public DialogNoEcuPresent() {
            InitializeComponent();
        }
        #endregion
        #region Accesseurs

        #endregion
        #region Events

        #endregion
        #region Methodes
        private void Ok_Click(object sender, RoutedEventArgs e) {
            // ShowDialog returns true to the caller on this path.
            DialogResult = true;
        }
        #endregion
    }
}
