/*
 * Records CableState.Installation in AppState.WizardCableStep when the button is clicked, before
 * building and navigating to UsbEtape3, so the stored step is already set when that page starts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour UsbEtape2.xaml
    /// </summary>
    public sealed partial class UsbEtape2 : Page
    {
        public UsbEtape2()
        {
            InitializeComponent();
        }
        #region //////////////////////////////////Programmation evenements boutons//////////////////////
        private void Cliquer(object sender, RoutedEventArgs e)
        {
            AppState.WizardCableStep = CableState.Installation;
            UsbEtape3 nextPage = new UsbEtape3();
            NavigationService.Navigate(nextPage);
        }
        #endregion ////////////////////////////////////FIN////////////////////////////////////////
    }
}
