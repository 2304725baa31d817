using System.Windows;
using System.Windows.Controls;
using EcuCommunication;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour UsbEtape3.xaml : l'interface est branchée sur le véhicule,
    /// UsbEtape4 la recherche.
    /// </summary>
    public sealed partial class UsbEtape3 : Page
    {
        public UsbEtape3()
        {
            InitializeComponent();
        }
        #region //////////////////////////////////Programmation evenements boutons//////////////////////
        private void Cliquer(object sender, RoutedEventArgs e)
        {
            UsbEtape4 nextPage = new UsbEtape4();
            NavigationService.Navigate(nextPage);
        }
        #endregion ////////////////////////////////////FIN////////////////////////////////////////
    }
}
