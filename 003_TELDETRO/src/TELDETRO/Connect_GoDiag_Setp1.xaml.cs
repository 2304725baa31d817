using System.Windows;
using System.Windows.Controls;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour Connect_GoDiag_Setp1.xaml : premier pas de l'interface GODIAG
    /// J2534, dont AppState.OpenInterface ouvre l'appareil (DeviceId) et un canal CAN à 500 kbit/s.
    /// </summary>
    public sealed partial class Connect_GoDiag_Setp1 : Page
    {
        public Connect_GoDiag_Setp1()
        {
            InitializeComponent();
        }
        #region //////////////////////////////////Programmation evenements boutons//////////////////////
        private void Cliquer(object sender, RoutedEventArgs e)
        {
            if (!EcuCommunication.WrapperGodiagJ2534.IsDriverInstalled())
            {
                AppState.AppendLog("Godiag J2534API not Found !", false);
                MessageBox.Show("Pilote GODIAG J2534 non installé.", "Interface.", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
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
                AppState.AppendLog("GODIAG J2534 non trouvée", false);
                MessageBox.Show("Interface GODIAG J2534 non trouvée.", "Interface.", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            AppState.AppendLog("GODIAG J2534 ouverte, DeviceId " + AppState.DeviceId, false);
            // Same licence gate as the end of UsbEtape4.
            if (AppState.IsLogging)
            {
                AppState.IsAutoDetect = false;
                NavigationService.Navigate(AppState.LastResult);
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
