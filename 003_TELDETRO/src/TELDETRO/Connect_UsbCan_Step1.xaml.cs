using System.Windows;
using System.Windows.Controls;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour Connect_UsbCan_Step1.xaml : premier pas des interfaces
    /// USBCAN-2A (ControlCAN.dll) et GODIAG J2534 (Connect_GoDiag_Setp1), ouvertes à 500 kbit/s
    /// par AppState.OpenInterface; l'interface est nommée par le titre de la page.
    /// </summary>
    public partial class Connect_UsbCan_Step1 : Page
    {
        public Connect_UsbCan_Step1()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Vrai quand le pilote de l'interface est là (ControlCAN.dll est livré avec le programme).
        /// </summary>
        protected virtual bool PiloteInstalle()
        {
            return true;
        }
        #region //////////////////////////////////Programmation evenements boutons//////////////////////
        private void Cliquer(object sender, RoutedEventArgs e)
        {
            string nom = (string)headerLabel.Content;
            if (!PiloteInstalle())
                return;
            bool ouverte = false;
            try
            {
                ouverte = AppState.OpenInterface();
            }
            catch (System.Exception ex)
            {
                AppState.AppendLog(ex.ToString(), false);
            }
            if (!ouverte)
            {
                AppState.AppendLog(nom + " non trouvée", false);
                MessageBox.Show("Interface " + nom + " non trouvée.", "Interface.", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            AppState.AppendLog(nom + " ouverte", false);
            // Same licence gate as the end of UsbEtape4.
            if (AppState.IsLogging)
            {
                AppState.MustConnectInterface = false;
                NavigationService.Navigate(AppState.PendingPage);
                return;
            }
            MessageBox.Show("Car Check Non Present.", "Interface.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Registration registration = new Registration();
            registration.Show();
            registration.Activate();
            Selection_ECU nextpage_selection_ECU_DTC_ON = new Selection_ECU(true);
            NavigationService.Navigate(nextpage_selection_ECU_DTC_ON);
        }
        #endregion ////////////////////////////////////FIN////////////////////////////////////////
    }
}
