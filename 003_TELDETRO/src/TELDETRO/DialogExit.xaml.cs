/*
 * Exit confirmation: OK returns true and, if the don't-ask box is ticked, saves that choice under
 * HKCU Software\TELDETRO; No returns false and writes nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour DialogExit.xaml
    /// </summary>
    public sealed partial class DialogExit : Window {
        #region Constructeur
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public DialogExit() {
            InitializeComponent();
        }
        #endregion
        #region Accesseurs


        #endregion
        #region Events

        #endregion
        #region Methodes
        private void bOk_Click(object sender, RoutedEventArgs e) {
            // IsChecked is a nullable bool, so this comparison treats an indeterminate box as
            // unchecked.
            if (DontAskAgainCheckBox.IsChecked == true) {
                RegistryKey parametersKey = Registry.CurrentUser;
                RegistryKey softwareKey = parametersKey.OpenSubKey("Software\\TELDETRO", true);
                // OpenSubKey gives null when the key is missing; it is then created, the returned
                // handle closed, and the key reopened writable.
                if (softwareKey == null) {
                    parametersKey.CreateSubKey("Software\\TELDETRO").Close();
                    softwareKey = parametersKey.OpenSubKey("Software\\TELDETRO", true);
                }
                // Stored as the string "True" rather than a numeric registry value.
                softwareKey.SetValue("S_DONTASKEXIT", "True");
                softwareKey.Close();
            }
            DialogResult = true;
        }
        private void bNo_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }
        #endregion
    }
}
