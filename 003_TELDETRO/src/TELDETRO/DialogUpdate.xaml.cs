/*
 * Update-preference dialog: on OK it maps the two radio buttons and the remember checkbox to one
 * of four strings in S_UPDATE_TYPE under HKCU Software\TELDETRO, then closes with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace TELDETRO {
    /// <summary>
    /// Logique d'interaction pour DialogUpdate.xaml
    /// </summary>
    public sealed partial class DialogUpdate : Window {
        #region Constructeur
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public DialogUpdate() {
            InitializeComponent();
        }
        #endregion
        #region Accesseurs


        #endregion
        #region Events

        #endregion
        #region Methodes
        /// <summary>
        /// Writes S_UPDATE_TYPE under HKCU Software\TELDETRO on every OK, creating the key on first
        /// use.
        /// </summary>
        private void bOk_Click(object sender, RoutedEventArgs e) {
            RegistryKey parametersKey = Registry.CurrentUser;
            // Opened before the radio checks so one handle serves both branches; null while the
            // key does not exist yet.
            RegistryKey softwareKey = parametersKey.OpenSubKey("Software\\TELDETRO", true);
            if (UpdateRadio.IsChecked == true) {
                // The key is created only when a value will be written, then reopened writable
                // because the handle from CreateSubKey is closed at once.
                if (softwareKey == null) {
                    parametersKey.CreateSubKey("Software\\TELDETRO").Close();
                    softwareKey = parametersKey.OpenSubKey("Software\\TELDETRO", true);
                }
                // Update with remember gives "Update"; without it, "UpdateAsk".
                if (RememberChoiceCheckBox.IsChecked == true) {
                    softwareKey.SetValue("S_UPDATE_TYPE", "Update");
                } else {
                    softwareKey.SetValue("S_UPDATE_TYPE", "UpdateAsk");
                }
            }
            if (NoUpdateRadio.IsChecked == true) {
                if (softwareKey == null) {
                    parametersKey.CreateSubKey("Software\\TELDETRO").Close();
                    softwareKey = parametersKey.OpenSubKey("Software\\TELDETRO", true);
                }

                // No update with remember gives "None"; without it, "NoUpdate".
                if (RememberChoiceCheckBox.IsChecked == true) {
                    softwareKey.SetValue("S_UPDATE_TYPE", "None");
                } else {
                    softwareKey.SetValue("S_UPDATE_TYPE", "NoUpdate");
                }
            }
            // With neither radio checked nothing is written and the key may still be null, hence
            // the guard.
            if (softwareKey != null)
                softwareKey.Close();
            DialogResult = true;
        }
        #endregion
    }
}
