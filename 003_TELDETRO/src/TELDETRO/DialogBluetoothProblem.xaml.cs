/*
 * Modal Bluetooth-problem notice: OK closes it with a true dialog result, and the hyperlink opens
 * a help web page.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace TELDETRO {
    /// <summary>
    /// Logique d'interaction pour DialogBluetoothProblem.xaml
    /// </summary>
    public sealed partial class DialogBluetoothProblem : Window {
        #region Constructeur
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public DialogBluetoothProblem() {
            InitializeComponent();
        }
        #endregion
        #region Accesseurs


        #endregion
        #region Events

        #endregion
        #region Methodes
        private void b_ok_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes a window shown with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            Process.Start("https://support.mp3car.com/viewtopic.php?f=10&t=1252");
            // Marks the click as handled so the routed event does not travel further up the
            // element tree.
            e.Handled = true;
        }
        #endregion
    }
}
