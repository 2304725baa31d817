using System.Windows;
using System.Windows.Controls;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour UsbEtape2MPMCOM.xaml : second pas des câbles MPM COM, à la place
    /// de UsbEtape2, avec la mise à jour du câble.
    /// </summary>
    public sealed partial class UsbEtape2MPMCOM : Page
    {
        public UsbEtape2MPMCOM()
        {
            InitializeComponent();
        }
        #region //////////////////////////////////Programmation evenements boutons//////////////////////
        private void MiseAJour(object sender, RoutedEventArgs e)
        {
            DialogMpmComUpdate dialog = new DialogMpmComUpdate();
            dialog.ShowDialog();
        }

        private void Cliquer(object sender, RoutedEventArgs e)
        {
            AppState.WizardCableStep = CableState.Installation;
            UsbEtape3 nextPage = new UsbEtape3();
            NavigationService.Navigate(nextPage);
        }
        #endregion ////////////////////////////////////FIN////////////////////////////////////////
    }
}
